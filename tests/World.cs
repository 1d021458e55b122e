// Test helper: builds the program's own scene in a fresh engine and steps frames.
using System.Net;
using System.Net.Http;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
	public const float FRAME = 0.02f;

	/// <summary>
	/// A fresh scene after its first frame. No test reaches the real host: the proxy points at
	/// this machine (a closed port unless a test starts the server stand-in).
	/// </summary>
	public static void Start(string inProxy = "http://127.0.0.1:9", string inDataPath = null)
	{
		HttpClient.DefaultProxy = new WebProxy(inProxy);
		Engine.Reset();
		DeviceManager.ResetInstance();
		UnityEngine.Random.seed = 1;
		Application.dataPath = inDataPath ?? Program.FindDataPath();
		Scene.Build();
		Engine.Step(FRAME);
	}

	public static void Steps(int inCount)
	{
		for (int i = 0; i < inCount; i++)
			Engine.Step(FRAME);
	}

	/// <summary>
	/// The key is down for one frame, then up for the next.
	/// </summary>
	public static void Press(KeyCode inKey)
	{
		Input.SetKey(inKey, true);
		Engine.Step(FRAME);
		Input.SetKey(inKey, false);
		Engine.Step(FRAME);
	}

	/// <summary>
	/// Steps until the condition holds, at most inSeconds of game time; true when it held.
	/// </summary>
	public static bool RunUntil(Func<bool> inCondition, float inSeconds)
	{
		for (float t = 0; t < inSeconds; t += FRAME)
		{
			if (inCondition())
				return true;
			Engine.Step(FRAME);
		}
		return inCondition();
	}

	public static Biker User { get { return Level.mInstance.UserBiker; } }

	public static Biker[] Rivals()
	{
		return Array.FindAll(Level.mInstance.BikerRoot.GetComponentsInChildren<Biker>(), b => b.RacePlace >= 0);
	}
}
