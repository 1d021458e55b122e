// Plain stand-in for the fitness controller's SDK (the device), written from the game's callers;
// the host or a test drives it through the Set methods.
using System;
using System.Collections.Generic;
using UnityEngine;

public class BGDevice : UnityEngine.Object
{
	public event Action<bool>	EvtConnection;

	internal void RaiseConnection(bool inConnected)
	{
		if (EvtConnection != null)
			EvtConnection(inConnected);
	}
}

public class DeviceManager
{
	public enum eButtonState { Up, Down, KeyDownFrame }

	private static DeviceManager	sInstance;

	private BGDevice				mDevice = new BGDevice { name = "BGDevice" };
	private bool					mConnected;
	private int						mVersion = 1;
	private int						mIntensity = 2;
	private HashSet<int>			mHeld = new HashSet<int>();
	private Dictionary<int, int>	mPressFrames = new Dictionary<int, int>();

	public static DeviceManager Instance
	{
		get
		{
			if (sInstance == null)
				sInstance = new DeviceManager();
			return sInstance;
		}
	}

	/// <summary>
	/// Starts over with a fresh, disconnected device (for tests).
	/// </summary>
	public static void ResetInstance() { sInstance = new DeviceManager(); }

	public bool Connected() { return mConnected; }
	public int ControllerVersion() { return mVersion; }
	public BGDevice GetBGDevice() { return mDevice; }
	public bool GetKey(int inButton) { return mHeld.Contains(inButton); }
	public int GetIntensity() { return mIntensity; }

	/// <summary>
	/// KeyDownFrame on the frame of the press (even if released again before it), Down while held
	/// after that, else Up.
	/// </summary>
	public eButtonState GetKeyState(int inButton)
	{
		int		frame;
		if (mPressFrames.TryGetValue(inButton, out frame) && frame == Time.frameCount)
			return eButtonState.KeyDownFrame;
		return mHeld.Contains(inButton) ? eButtonState.Down : eButtonState.Up;
	}

	public void SetConnected(bool inConnected)
	{
		if (mConnected == inConnected)
			return;
		mConnected = inConnected;
		mDevice.RaiseConnection(inConnected);
	}

	public void SetVersion(int inVersion) { mVersion = inVersion; }
	public void SetIntensity(int inIntensity) { mIntensity = inIntensity; }

	/// <summary>
	/// A press between two engine steps belongs to the next frame.
	/// </summary>
	public void SetButton(int inButton, bool inDown)
	{
		if (inDown && mHeld.Add(inButton))
			mPressFrames[inButton] = Time.frameCount + 1;
		else if (!inDown)
			mHeld.Remove(inButton);
	}
}
