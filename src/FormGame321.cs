using UnityEngine;

/// <summary>
/// The 3-2-1 countdown: one number a second, then the race starts.
/// </summary>
public class FormGame321 : MonoBehaviour
{
	private const int			COUNT_FROM = 3;
	private const float			TIME_EPSILON = 1e-4f;

	public static FormGame321	mInstance;
	public TextMesh				CountText;

	private float				mTime;
	private int					mShowFrame;

	private void Start()
	{
		mInstance = this;
		gameObject.SetActiveRecursively(false);
	}

	public static void Show()
	{
		if (!mInstance)
			return;
		mInstance.gameObject.SetActiveRecursively(true);
		mInstance.mTime = 0;
		mInstance.mShowFrame = Time.frameCount;
		mInstance.CountText.text = COUNT_FROM.ToString();
	}

	private void Update()
	{
		// The frame that showed it does not count, so each number stays a full second.
		if (Time.frameCount == mShowFrame)
			return;
		mTime += Time.deltaTime;
		int		count = COUNT_FROM - (int)(mTime + TIME_EPSILON);
		if (count > 0)
		{
			CountText.text = count.ToString();
		}
		else
		{
			gameObject.SetActiveRecursively(false);
			Level.mInstance.RaceStart();
		}
	}
}
