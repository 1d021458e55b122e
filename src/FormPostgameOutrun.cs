/*
 * Builds the Outrun result line from Level's segment count and FormGameHud's race time, with
 * invariant two-decimal formatting, and while shown turns R into a retry and Escape into a return
 * to the start screen, hiding itself first.
 */
using System.Globalization;
using UnityEngine;

/// <summary>
/// Shown when the police catch the player in Outrun: R retries, Escape returns to the start screen.
/// </summary>
public class FormPostgameOutrun : MonoBehaviour
{
	public static FormPostgameOutrun	mInstance;
	public TextMesh						ResultText;

	private void Start()
	{
		// Start stores the instance before hiding the form, so later static calls still reach it
		// while it is inactive; before Start runs, Show and Hide do nothing and GetVisible reports
		// false.
		mInstance = this;
		Hide();
	}

	public static void Show()
	{
		if (!mInstance)
			return;
		mInstance.gameObject.SetActiveRecursively(true);
		mInstance.ResultText.text = "Busted! " + Level.mInstance.nLevel + " segments in " +
			FormGameHud.mInstance.GetTime().ToString("0.00", CultureInfo.InvariantCulture) + " s";
	}

	public static void Hide()
	{
		if (mInstance)
			mInstance.gameObject.SetActiveRecursively(false);
	}

	public static bool GetVisible()
	{
		return mInstance && mInstance.gameObject.active;
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.R))
		{
			Hide();
			Level.mInstance.DoRetry();
		}
		else if (Input.GetKeyDown(KeyCode.Escape))
		{
			Hide();
			Level.mInstance.SendMessage("ResetToStart");
		}
	}
}
