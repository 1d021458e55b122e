// The start program: does the host's part. It builds the scene, runs the frame loop at about 60
// frames a second, feeds the terminal's keys to Input and prints a status line twice a second.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
	private static readonly Dictionary<ConsoleKey, KeyCode>	sKeys = new Dictionary<ConsoleKey, KeyCode>
	{
		{ ConsoleKey.Enter, KeyCode.Return }, { ConsoleKey.Escape, KeyCode.Escape }, { ConsoleKey.Tab, KeyCode.Tab },
		{ ConsoleKey.Insert, KeyCode.Insert }, { ConsoleKey.Delete, KeyCode.Delete }, { ConsoleKey.Home, KeyCode.Home },
		{ ConsoleKey.End, KeyCode.End }, { ConsoleKey.PageUp, KeyCode.PageUp }, { ConsoleKey.PageDown, KeyCode.PageDown },
		{ ConsoleKey.UpArrow, KeyCode.UpArrow }, { ConsoleKey.DownArrow, KeyCode.DownArrow },
		{ ConsoleKey.LeftArrow, KeyCode.LeftArrow }, { ConsoleKey.RightArrow, KeyCode.RightArrow },
		{ ConsoleKey.A, KeyCode.A }, { ConsoleKey.C, KeyCode.C }, { ConsoleKey.E, KeyCode.E }, { ConsoleKey.L, KeyCode.L },
		{ ConsoleKey.O, KeyCode.O }, { ConsoleKey.R, KeyCode.R }, { ConsoleKey.S, KeyCode.S }, { ConsoleKey.Z, KeyCode.Z }
	};

	/// <summary>
	/// The folder that holds the shipped Resources/ (src/ of the checkout), as the editor's data
	/// path would.
	/// </summary>
	public static string FindDataPath()
	{
		string		dir = AppContext.BaseDirectory;
		while (dir != null && !Directory.Exists(Path.Combine(dir, "src", "Resources")))
			dir = Path.GetDirectoryName(dir.TrimEnd('/'));
		return dir == null ? "." : Path.Combine(dir, "src");
	}

	public static void Main()
	{
		Application.dataPath = FindDataPath();
		Scene.Build();
		Stopwatch		clock = Stopwatch.StartNew();
		double			last = 0, nextStatus = 0;
		List<KeyCode>	pressed = new List<KeyCode>();
		while (true)
		{
			while (!Console.IsInputRedirected && Console.KeyAvailable)
			{
				ConsoleKeyInfo	info = Console.ReadKey(true);
				KeyCode			key;
				if (!sKeys.TryGetValue(info.Key, out key))
					continue;
				if ((info.Modifiers & ConsoleModifiers.Shift) != 0)
					pressed.Add(KeyCode.LeftShift);
				pressed.Add(key);
			}
			foreach (KeyCode key in pressed)
				Input.SetKey(key, true);

			double		now = clock.Elapsed.TotalSeconds;
			Engine.Step((float)Math.Min(now - last, 0.1));
			last = now;

			// A terminal sends no key-up: each key is down for one frame.
			foreach (KeyCode key in pressed)
				Input.SetKey(key, false);
			pressed.Clear();

			if (now >= nextStatus && Level.mInstance)
			{
				nextStatus = now + 0.5;
				Biker		user = Level.mInstance.UserBiker;
				string		line = "x " + user.Pos.x.ToString("F1") + "  speed " + user.rigidbody.velocity.magnitude.ToString("F1") + "  " + user.State;
				foreach (TextMesh text in Scene.Texts)
				{
					if (text.gameObject.active && text.text.Length > 0)
						line += "  | " + text.text.Replace("\n", " ");
				}
				Console.WriteLine(line);
			}
			Thread.Sleep(Math.Max(0, (int)((last + 1.0 / 60 - clock.Elapsed.TotalSeconds) * 1000)));
		}
	}
}
