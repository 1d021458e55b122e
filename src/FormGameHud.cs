using System.Globalization;
using UnityEngine;

/// <summary>
/// In-race HUD: race time, lap and finish times, and the player's place among the rivals. After
/// the finish, Return goes to the next level, R retries and Escape returns to the start screen.
/// </summary>
public class FormGameHud : MonoBehaviour
{
	private const int			NUM_PLACES = 4;
	private const int			NUM_RIVALS = 3;

	public static FormGameHud	mInstance;
	public TextMesh				TimeText;
	public TextMesh				LapText;
	public TextMesh				FinishText;
	public TextMesh				PlaceText;

	private Biker[]				mBikers = new Biker[NUM_PLACES];
	private eGameMode			mGameMode;
	private float				mTime;
	private bool				mFinished;

	private void Start()
	{
		mInstance = this;
		Hide();
	}

	public static void Show(eGameMode inMode, bool inReset)
	{
		if (!mInstance)
			return;
		// Showing a visible form changes nothing, so its hint objects keep their state.
		if (!mInstance.gameObject.active)
			mInstance.gameObject.SetActiveRecursively(true);
		mInstance.mGameMode = inMode;
		mInstance.PlaceText.text = "";
		if (inReset)
		{
			mInstance.mTime = 0;
			mInstance.mFinished = false;
			mInstance.TimeText.text = "Time " + FormatTime(0);
			mInstance.LapText.text = "";
			mInstance.FinishText.text = "";
			if (AttractCam.mInstance && AttractCam.mInstance.IsPlaying)
				AttractCam.mInstance.Stop();
			Graph.Hide();
		}
	}

	public static void Hide()
	{
		if (mInstance)
			mInstance.gameObject.SetActiveRecursively(false);
	}

	/// <summary>
	/// Places 0 to 2 are the rivals, 3 the police.
	/// </summary>
	public void SetBikerAtPlace(Biker inBiker, int inPlace)
	{
		mBikers[inPlace] = inBiker;
	}

	public void ShowLapTime()
	{
		LapText.text = "Lap " + FormatTime(mTime);
	}

	public float GetTime()
	{
		return mTime;
	}

	public void ShowFinishTime()
	{
		FinishText.text = "Finish " + FormatTime(mTime);
		mFinished = true;
	}

	/// <summary>
	/// The race time in whole milliseconds.
	/// </summary>
	public int GetLeaderboardTime()
	{
		return Mathf.RoundToInt(mTime * 1000);
	}

	private static string FormatTime(float inTime)
	{
		return inTime.ToString("0.00", CultureInfo.InvariantCulture);
	}

	private void Update()
	{
		Biker		user = Level.mInstance.UserBiker;
		if (user.State == Biker.eState.Normal)
			mTime += Time.deltaTime;
		TimeText.text = "Time " + FormatTime(mTime);

		if (mGameMode == eGameMode.Race)
		{
			int		place = 1;
			int		total = 1;
			for (int i = 0; i < NUM_RIVALS; i++)
			{
				if (mBikers[i])
				{
					total++;
					if (mBikers[i].Pos.x > user.Pos.x)
						place++;
				}
			}
			PlaceText.text = "Place " + place + "/" + total;
		}

		if (!mFinished)
			return;
		if (Input.GetKeyDown(KeyCode.Return))
		{
			mFinished = false;
			Level.mInstance.DoNextLevel();
		}
		else if (Input.GetKeyDown(KeyCode.R))
		{
			mFinished = false;
			Level.mInstance.DoRetry();
		}
		else if (Input.GetKeyDown(KeyCode.Escape))
		{
			mFinished = false;
			Level.mInstance.SendMessage("ResetToStart");
		}
	}
}
