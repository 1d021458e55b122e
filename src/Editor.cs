/*
 * Drives an in-game level editor. While the level is in Edit mode, keyboard input moves the biker
 * along x, places or removes hurdles at the biker's x, and can save, reload or switch to Play.
 * mInitPos, captured at Start, is the reference for the left limit, for Home and for lap copying.
 * Placing a finish line copies the track hurdles into a second lap, and removing one deletes every
 * track hurdle beyond it. Hurdles are found fresh each time as the Hurdle children of HurdlesRoot.
 */
using System;
using System.IO;
using UnityEngine;

public class Editor : MonoBehaviour
{
	/// <summary>
	/// Step along x for each arrow press. With Shift held it is multiplied by STEP_BIG_MULT, so 3
	/// becomes 12.
	/// </summary>
	private const float		STEP_SIZE = 3.0f;
	private const float		STEP_BIG_MULT = 4;
	/// <summary>
	/// Lowest x the biker may reach, relative to mInitPos. With mInitPos.x at 0 the limit is -100.
	/// Moving right has no limit.
	/// </summary>
	private const float		LEFTMOST_OFFSET = -100;

	public static Editor	mInstance;
	public Biker			Biker;
	public Transform		BikersRoot;
	public Transform		HurdlesRoot;
	/// <summary>
	/// Biker's x at Start. MoveReset returns here, Move clamps against it and LapDuplicate measures
	/// offsets from it.
	/// </summary>
	private Vector3			mInitPos;
	private int				mAmbientIndex;
	/// <summary>
	/// Type that Insert places. PageUp and PageDown step it through the enum.
	/// </summary>
	private Hurdle.eType	mHurdleType;

	private void Start()
	{
		mInstance = this;
		mInitPos = Biker.transform.position;
	}

	/// <summary>
	/// Runs setup only when the mode actually changes, unless inForce is set. Mode is written
	/// before setup, so the setup methods and Update see the new mode.
	/// </summary>
	public void ChangeMode(Level.eMode inMode, bool inForce = false)
	{
		if (inMode != Level.mInstance.Mode || inForce)
		{
			Level.mInstance.Mode = inMode;
			if (Level.mInstance.Mode == Level.eMode.Edit)
				SetupEditMode();
			else if (Level.mInstance.Mode == Level.eMode.Play)
				SetupPlayMode();
		}
	}

	private void SetupEditMode()
	{
		// Quit resets the user biker for Play, so the Edit reset must come after it.
		Level.mInstance.Quit();
		Biker.Reset(Level.eMode.Edit);
		FormGameHud.Hide();
	}

	private void SetupPlayMode()
	{
		Level.mInstance.Restart();
		FormGameHud.Show(Level.mInstance.mGameMode, true);
		FormGame321.Show();
	}

	public void MoveReset()
	{
		Biker.transform.position = mInitPos;
	}

	/// <summary>
	/// Jumps to the nearest finish line if any exists, otherwise to the farthest hurdle. Example:
	/// hurdles at 50 and 120 with finishes at 100 and 200 give 100; without the finishes they give
	/// 120. With no hurdles the biker stays at mInitPos.x. Only x changes.
	/// </summary>
	public void MoveEnd()
	{
		float		posX = mInitPos.x;
		float		posXfinish = Single.PositiveInfinity;
		Hurdle[]	hurdles = HurdlesRoot.GetComponentsInChildren<Hurdle>();
		for (int i = 0; i < hurdles.Length; i++)
		{
			posX = Mathf.Max(posX, hurdles[i].transform.position.x);
			if (hurdles[i].Type == Hurdle.eType.HurdleFinish)
				posXfinish = Mathf.Min(posXfinish, hurdles[i].transform.position.x);
		}
		if (posXfinish != Single.PositiveInfinity)
			posX = posXfinish;
		Vector3		pos = Biker.transform.position;
		pos.x = posX;
		Biker.transform.position = pos;
	}

	public void Move(int inDir, bool inBig)
	{
		// A negative inDir moves left and a positive one moves right. Zero does nothing.
		if (inDir < 0)
		{
			if (inBig)
				Biker.transform.position += Vector3.left * STEP_SIZE * STEP_BIG_MULT;
			else
				Biker.transform.position += Vector3.left * STEP_SIZE;
			// Clamp example: at x -95, a big step lands at -107, which is pulled back to -100 when
			// mInitPos.x is 0.
			if (Biker.transform.position.x < mInitPos.x + LEFTMOST_OFFSET)
			{
				Vector3		pos = Biker.transform.position;
				pos.x = mInitPos.x + LEFTMOST_OFFSET;
				Biker.transform.position = pos;
			}
		}
		else if (inDir > 0)
		{
			if (inBig)
				Biker.transform.position += Vector3.right * STEP_SIZE * STEP_BIG_MULT;
			else
				Biker.transform.position += Vector3.right * STEP_SIZE;
		}
	}

	/// <summary>
	/// Creates nothing when a hurdle of the same type already sits within 0.1 of the biker's x;
	/// hurdles of other types may share that x. Unused types also create nothing, because
	/// Hurdle.Create returns null for them.
	/// </summary>
	public void AddHurdle(Hurdle.eType inHurdle)
	{
		float		posX = Biker.transform.position.x;
		bool		canAdd = true;
		Hurdle[]	hurdles = HurdlesRoot.GetComponentsInChildren<Hurdle>();
		for (int i = 0; i < hurdles.Length; i++)
		{
			if (hurdles[i].Type == inHurdle)
			{
				float	diff = Mathf.Abs(posX - hurdles[i].transform.position.x);
				if (diff < 0.1f)
					canAdd = false;
			}
		}
		if (canAdd)
			Hurdle.Create(inHurdle, posX, HurdlesRoot);
		// Placing a finish line also triggers the lap copy at the biker's x.
		if (inHurdle == Hurdle.eType.HurdleFinish)
			LapDuplicate(Biker.transform.position.x);
	}

	public void RemoveHurdle()
	{
		RemoveHurdle(Biker.transform.position.x);
	}

	/// <summary>
	/// Destroys every hurdle of any type within 0.1 of inPosX. Destroy takes effect at the end of
	/// the frame, so LapCleanup still sees these objects.
	/// </summary>
	private void RemoveHurdle(float inPosX)
	{
		bool		finishChanged = false;
		Hurdle[]	hurdles = HurdlesRoot.GetComponentsInChildren<Hurdle>();
		for (int i = 0; i < hurdles.Length; i++)
		{
			float	diff = Mathf.Abs(inPosX - hurdles[i].transform.position.x);
			if (diff < 0.1f)
			{
				if (hurdles[i].Type == Hurdle.eType.HurdleFinish)
					finishChanged = true;
				Destroy(hurdles[i].gameObject);
			}
		}
		// Removing a finish line also removes the lap copies that follow it.
		if (finishChanged)
			LapCleanup(inPosX);
	}

	/// <summary>
	/// Copies every track hurdle (types below HurdleSegmentEnd) so the copy's offset from this x
	/// matches the original's offset from the start. Example: start 0, hurdle at 12, finish at 200
	/// gives a copy at 212. The finish line is copied too (at 400): that copy ends the second lap.
	/// Scenery is not copied.
	/// </summary>
	private void LapDuplicate(float inPosX)
	{
		Hurdle[]	hurdles = HurdlesRoot.GetComponentsInChildren<Hurdle>();
		for (int i = 0; i < hurdles.Length; i++)
		{
			if (hurdles[i].Type < Hurdle.eType.HurdleSegmentEnd)
			{
				float	startOffsetX = hurdles[i].transform.position.x - mInitPos.x;
				Hurdle.Create(hurdles[i].Type, inPosX + startOffsetX, HurdlesRoot);
			}
		}
	}

	/// <summary>
	/// Destroys every track hurdle (type below HurdleSegmentEnd) that lies strictly beyond inPosX,
	/// whatever its origin. Scenery stays.
	/// </summary>
	private void LapCleanup(float inPosX)
	{
		Hurdle[]	hurdles = HurdlesRoot.GetComponentsInChildren<Hurdle>();
		for (int i = 0; i < hurdles.Length; i++)
		{
			if (hurdles[i].Type < Hurdle.eType.HurdleSegmentEnd)
			{
				if (hurdles[i].transform.position.x > inPosX)
					Destroy(hurdles[i].gameObject);
			}
		}
	}

	/// <summary>
	/// Writes the hurdles to the current level's file in the format that Level.LoadLevel reads.
	/// </summary>
	public void SaveLevel()
	{
		Hurdle[]		hurdles = HurdlesRoot.GetComponentsInChildren<Hurdle>();
		string			levelPath = Path.Combine(Application.dataPath, "Resources/TestLevels/default" + Level.mInstance.nLevel.ToString() + ".bytes");
		// Layout is an int count, then the int type and float x that Hurdle.Save writes for each
		// hurdle. File.Create overwrites an existing file.
		using (BinaryWriter writer = new BinaryWriter(File.Create(levelPath)))
		{
			writer.Write(hurdles.Length);
			for (int i = 0; i < hurdles.Length; i++)
				hurdles[i].Save(writer);
		}
		Debug.Log("Saved " + levelPath);
	}

	public void LoadLevel()
	{
		// Passes false, so Restart is skipped and the bikers are not reset or respawned while
		// editing.
		Level.mInstance.LoadLevel(Level.mInstance.nLevel, false);
	}

	private void Update()
	{
		if (Level.mInstance.Mode != Level.eMode.Edit)
			return;
		bool		big = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
		// The else-if chain handles at most one key per frame, in this order.
		if (Input.GetKeyDown(KeyCode.LeftArrow))
			Move(-1, big);
		else if (Input.GetKeyDown(KeyCode.RightArrow))
			Move(+1, big);
		else if (Input.GetKeyDown(KeyCode.Home))
			MoveReset();
		else if (Input.GetKeyDown(KeyCode.End))
			MoveEnd();
		else if (Input.GetKeyDown(KeyCode.PageUp) || Input.GetKeyDown(KeyCode.PageDown))
		{
			// Steps the type up or down and clamps it to the enum range. If both keys go down in
			// the same frame, PageUp wins.
			mHurdleType = (Hurdle.eType)Mathf.Clamp((int)mHurdleType + (Input.GetKeyDown(KeyCode.PageUp) ? 1 : -1), 0, (int)Hurdle.eType.AmbBillboardUnused5);
			Debug.Log("Hurdle " + mHurdleType);
		}
		else if (Input.GetKeyDown(KeyCode.Insert))
			AddHurdle(mHurdleType);
		else if (Input.GetKeyDown(KeyCode.Delete))
			RemoveHurdle();
		else if (Input.GetKeyDown(KeyCode.S))
			SaveLevel();
		else if (Input.GetKeyDown(KeyCode.L))
			LoadLevel();
		else if (Input.GetKeyDown(KeyCode.Tab))
			ChangeMode(Level.eMode.Play);
	}
}
