/*
 * Checks the level editor. E enters Edit mode, arrow keys (with Shift for long steps) move the
 * cursor, PageUp picks a hurdle type and Insert places it. S saves, Delete removes hurdles, L
 * loads and Tab switches to play. Other tests call Editor.Move, MoveEnd and AddHurdle directly.
 * Hurdles gives sorted "Type@x" strings, so the checks do not depend on the order in which hurdles
 * were created.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class EditorTests
{
	private static float X()
	{
		return World.User.transform.position.x;
	}

	private static string[] Hurdles()
	{
		return Level.mInstance.HurdlesRoot.GetComponentsInChildren<Hurdle>().Select(h => h.Type + "@" + h.transform.position.x).OrderBy(s => s).ToArray();
	}

	[Fact]
	public void EditAddFinishSaveRemoveLoadThenPlayTest()
	{
		// The save test works on a copy of the data's Resources folder in a random temp directory,
		// so pressing S never writes into the real data.
		string		dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		string		res = Path.Combine(Program.FindDataPath(), "Resources");
		foreach (string f in Directory.GetFiles(res, "*", SearchOption.AllDirectories))
		{
			string	to = Path.Combine(dir, "Resources", Path.GetRelativePath(res, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		try
		{
			World.Start(inDataPath: dir);
			World.Press(KeyCode.E);
			Assert.Equal(Level.eMode.Edit, Level.mInstance.Mode);
			float	x0 = X();
			World.Press(KeyCode.RightArrow);
			Input.SetKey(KeyCode.LeftShift, true);
			World.Press(KeyCode.RightArrow);
			Input.SetKey(KeyCode.LeftShift, false);
			// One plain step and one shifted step must together move the cursor 15.
			Assert.Equal(x0 + 15, X());
			World.Press(KeyCode.PageUp);
			// One PageUp from the starting selection must pick HurdleB.
			World.Press(KeyCode.Insert);
			Assert.Equal(new[] { "HurdleB@" + (x0 + 15) }, Hurdles());

			for (int i = 0; i < 16; i++)
				World.Press(KeyCode.PageUp);
			for (int i = 0; i < 5; i++)
				World.Press(KeyCode.RightArrow);
			World.Press(KeyCode.Insert);
			string[]	saved = Hurdles();
			// A single further Insert must yield four hurdles, so placing the finish adds more
			// than the one hurdle under the cursor.
			Assert.Equal(new[] { "HurdleB@" + (x0 + 15), "HurdleB@" + (x0 + 45), "HurdleFinish@" + (x0 + 30), "HurdleFinish@" + (x0 + 60) }, saved);
			World.Press(KeyCode.S);

			World.Press(KeyCode.Delete);
			// Delete must leave only the first HurdleB, and L must bring back exactly the saved
			// set.
			Assert.Equal(new[] { "HurdleB@" + (x0 + 15) }, Hurdles());
			World.Press(KeyCode.L);
			Assert.Equal(saved, Hurdles());

			World.Press(KeyCode.Tab);
			Assert.Equal(Level.eMode.Play, Level.mInstance.Mode);
			Assert.Equal("3", FormGame321.mInstance.CountText.text);
		}
		finally
		{
			// Runs even when an assertion fails, so the temp copy is always removed recursively.
			Directory.Delete(dir, true);
		}
	}

	[Fact]
	public void MoveLeftStopsAtLimitAndMoveEndPicksFinishElseRightmostElseStart()
	{
		World.Start();
		World.Press(KeyCode.E);
		Editor		ed = Editor.mInstance;
		Transform	root = Level.mInstance.HurdlesRoot;
		float		x0 = X();
		// Nine long steps left must stop at the limit, 100 behind the start, rather than going
		// further.
		for (int i = 0; i < 9; i++)
			ed.Move(-1, true);
		Assert.Equal(x0 - 100, X());
		// With no hurdles, MoveEnd returns to the start. With hurdles but no finish it goes to the
		// rightmost one (60, not 20). With finishes it goes to the nearer one (45, not 90).
		ed.MoveEnd();
		Assert.Equal(x0, X());
		Hurdle.Create(Hurdle.eType.HurdleA, x0 + 60, root);
		Hurdle.Create(Hurdle.eType.HurdleC, x0 + 20, root);
		ed.MoveEnd();
		Assert.Equal(x0 + 60, X());
		Hurdle.Create(Hurdle.eType.HurdleFinish, x0 + 90, root);
		Hurdle.Create(Hurdle.eType.HurdleFinish, x0 + 45, root);
		ed.MoveEnd();
		Assert.Equal(x0 + 45, X());
	}

	[Fact]
	public void AddHurdleSkipsOnlySameTypeAtSameX()
	{
		World.Start();
		World.Press(KeyCode.E);
		Editor.mInstance.Move(1, false);
		Editor.mInstance.AddHurdle(Hurdle.eType.HurdleA);
		// A repeat of the same type at the same x is skipped, but another type at that x is added.
		// The same type at a new x is also added, giving 3.
		Editor.mInstance.AddHurdle(Hurdle.eType.HurdleA);
		Editor.mInstance.AddHurdle(Hurdle.eType.HurdleB);
		Assert.Equal(new[] { "HurdleA@" + X(), "HurdleB@" + X() }, Hurdles());
		Editor.mInstance.Move(1, false);
		Editor.mInstance.AddHurdle(Hurdle.eType.HurdleA);
		Assert.Equal(3, Hurdles().Length);
	}
}
