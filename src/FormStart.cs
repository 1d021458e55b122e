using UnityEngine;

/// <summary>
/// Start screen: Return races from level 0, O starts an Outrun run, E enters the editor.
/// </summary>
public class FormStart : MonoBehaviour
{
	public static FormStart		mInstance;
	public TextMesh				TitleText;

	private void Start()
	{
		mInstance = this;
		TitleText.text = "Return: race   O: outrun   E: editor";
		Show();
	}

	public static void Show()
	{
		if (!mInstance)
			return;
		// Showing a visible form changes nothing, so its hint objects keep their state.
		if (!mInstance.gameObject.active)
			mInstance.gameObject.SetActiveRecursively(true);
		FormGameHud.Hide();
		FormPostgameOutrun.Hide();
		Graph.Hide();
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Return))
		{
			StartGame(eGameMode.Race);
		}
		else if (Input.GetKeyDown(KeyCode.O))
		{
			StartGame(eGameMode.Outrun);
		}
		else if (Input.GetKeyDown(KeyCode.E))
		{
			gameObject.SetActiveRecursively(false);
			Editor.mInstance.ChangeMode(Level.eMode.Edit);
		}
	}

	private void StartGame(eGameMode inMode)
	{
		gameObject.SetActiveRecursively(false);
		Level.mInstance.Reset();
		Level.mInstance.mGameMode = inMode;
		Level.mInstance.DoRetry();
	}
}
