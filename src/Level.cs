/*
 * Runs a round. It loads a scene prefab and a hurdle list, resets the camera and skybox, and
 * manages the AI bikers and the police chaser. Race mode reads a numbered level file and caches
 * start and finish x. Outrun mode picks a random segment, and when SpawnAI is set, a repeating
 * SpawnChecker adds AI ahead of the camera and removes stray ones. Other components reach it
 * through the static mInstance set in Start and read or write Mode, nLevel and mGameMode; Editor
 * switches Mode and calls Quit, Restart and LoadLevel.
 */
using System;
using System.IO;
using UnityEngine;

public class Level : MonoBehaviour
{
	public enum eMode
	{
		Play,
		Edit
	}

	/// <summary>
	/// Extra margin on both sides of the camera window within which unplaced AI bikers are kept
	/// alive.
	/// </summary>
	private const float				AI_MAX_DIST = 25;
	public const int				NUM_LEVELS = 8;

	public static Level				mInstance;
	public Camera					MainCamera;
	public Biker					UserBiker;
	public Transform				BikerRoot;
	public Transform				HurdlesRoot;
	public Transform[]				Lanes;
	public Transform				LaneFall;
	public Transform[]				SpawnPts;
	public Transform				SpawnPolice;
	public Material					AttractSkybox;
	public Material[]				Skyboxes;
	public Color[]					Pipes;
	public TextAsset[]				SegmentsEasy;

	[HideInInspector]
	public eMode					Mode = eMode.Play;
	public bool						SpawnAI = false;
	[HideInInspector]
	public int						nLevel;
	[HideInInspector]
	public eGameMode				mGameMode;
	[HideInInspector]
	public Biker					PoliceBiker;
	
	private GameObject				mSceneRoot;
	/// <summary>
	/// Color given to the next created biker. CreateBiker steps it through Red, Green, Yellow,
	/// Purple and back to Red.
	/// </summary>
	private Biker.eColor			mNextColor = Biker.eColor.Red;
	/// <summary>
	/// Cached only by LoadLevel. LoadSegment leaves the values from the previous race.
	/// </summary>
	private Vector3					mPosStart;
	private Vector3					mPosFinish;
	private Vector3					mCamInitPos;
	private Quaternion				mCamInitRot;


	/// <summary>
	/// The camera pose captured here is what ResetCam restores.
	/// </summary>
	private void Start()
	{
		mInstance = this;
		mCamInitPos = MainCamera.transform.position;
		mCamInitRot = MainCamera.transform.rotation;
		Application.targetFrameRate = 60;
	}

	public float GetStartX()
	{
		return mPosStart.x;
	}

	public float GetFinishX()
	{
		return mPosFinish.x;
	}

	public Color GetPipesColor()
	{
		// Wraps the level index: with 3 colors, level 4 uses index 1.
		return Pipes[nLevel % Pipes.Length];
	}

	public void Reset()
	{
		nLevel = 0;
	}

	/// <summary>
	/// Performs the same teardown as the start of Restart, but does not stop coroutines or spawn
	/// opponents.
	/// </summary>
	public void Quit()
	{
		if (PoliceBiker)
		{
			GameObject.Destroy(PoliceBiker.gameObject);
			PoliceBiker = null;
		}
		UserBiker.Reset(Level.eMode.Play);

		Biker[]		bikers = BikerRoot.GetComponentsInChildren<Biker>();
		for (int i = 0; i < bikers.Length; i++)
		{
			if (bikers[i].BikerInput == Biker.eInput.AI)
				Destroy(bikers[i].gameObject);
		}
	}

	/// <summary>
	/// Race load. Replaces the scene and clears hurdles, then reads the file written by
	/// Editor.SaveLevel: an int count followed by that many pairs of int type and float x. With
	/// inRestart false, the bikers are left as they are.
	/// </summary>
	public void LoadLevel(int inLevel, bool inRestart = true)
	{
		mGameMode = eGameMode.Race;

		string		sceneName = "Scenes/Scene" + inLevel.ToString();
		string		levelName = "TestLevels/default" + inLevel.ToString();

		if (mSceneRoot)
			Destroy(mSceneRoot);
		mSceneRoot = (GameObject)Instantiate(Resources.Load(sceneName), Vector3.zero, Quaternion.identity);

		ClearHurdles();

		TextAsset textAsset = (TextAsset) Resources.Load(levelName);

		MemoryStream ms = new MemoryStream(textAsset.bytes);
		BinaryReader	reader = new BinaryReader(ms);
		int				hurdlesNum = reader.ReadInt32();
		for (int i = 0; i < hurdlesNum; i++)
			Hurdle.Load(reader, HurdlesRoot);
		if (inRestart)
			Restart();
		ResetCam();
		// A negative level gets the attract skybox. The scene and file names then contain the
		// negative number, e.g. Scene-1.
		if (inLevel >= 0)
			RenderSettings.skybox = Skyboxes[inLevel];
		else
			RenderSettings.skybox = AttractSkybox;

		// cache level distance
		Vector3			levelPosStart = UserBiker.transform.position;
		// Finish defaults to the start x when no finish exists. With several finishes the largest
		// wins, so finishes at 200 and 400 give 400. The start x is read after Restart, when
		// Restart ran.
		Vector3			levelPosFinish = levelPosStart;
		Hurdle[]		hurdles = HurdlesRoot.GetComponentsInChildren<Hurdle>();
		for (int i = 0; i < hurdles.Length; i++)
		{
			if (hurdles[i].Type == Hurdle.eType.HurdleFinish)
				levelPosFinish.x = Mathf.Max(hurdles[i].transform.position.x, levelPosFinish.x);
		}
		mPosStart = levelPosStart;
		mPosFinish = levelPosFinish;
	}

	/// <summary>
	/// Outrun load. Works like LoadLevel, but the hurdle list is a random entry of SegmentsEasy,
	/// opponents are not spawned, and the camera resets only on restart. Start and finish x are not
	/// cached.
	/// </summary>
	public void LoadSegment(int inLevel, bool inRestart = true)
	{
		mGameMode = eGameMode.Outrun;

		// The scene wraps by skybox count: 8 skyboxes and level 10 give scene 2. C# % keeps the
		// sign, so only a negative level reaches the attract skybox below.
		int		sceneIndex = inLevel % Skyboxes.Length;
		string	sceneName = "Scenes/Scene" + sceneIndex.ToString();

		if (mSceneRoot)
			Destroy(mSceneRoot);
		mSceneRoot = (GameObject)Instantiate(Resources.Load(sceneName), Vector3.zero, Quaternion.identity);

		ClearHurdles();

		int segmentIndex = UnityEngine.Random.Range( 0, SegmentsEasy.Length );

		TextAsset	textAsset = SegmentsEasy[segmentIndex];

		MemoryStream ms = new MemoryStream(textAsset.bytes);
		BinaryReader	reader = new BinaryReader(ms);
		int				hurdlesNum = reader.ReadInt32();
		for (int i = 0; i < hurdlesNum; i++)
			Hurdle.Load(reader, HurdlesRoot);
		if (inRestart)
		{
			Restart(false);
			ResetCam();
		}

		if (sceneIndex >= 0)
			RenderSettings.skybox = Skyboxes[sceneIndex];
		else
			RenderSettings.skybox = AttractSkybox;
	}

	public void LoadPolice()
	{
		Vector3			spawnPos = SpawnPolice.position;
		// Keeps the configured gap between SpawnPolice and the first spawn point, measured from
		// the user's x. Example: SpawnPolice at -10, SpawnPts[0] at 0 and the user at 500 give
		// 490. y and z come from SpawnPolice.
		spawnPos.x = UserBiker.Pos.x + (SpawnPolice.position.x - SpawnPts[0].position.x);
		GameObject		obj = (GameObject)Instantiate(Resources.Load("Prefabs/Game/BikerAI-Police"), spawnPos, Quaternion.identity);
		PoliceBiker = obj.GetComponent<Biker>();
		PoliceBiker.Chase(UserBiker);
		FormGameHud.mInstance.SetBikerAtPlace(PoliceBiker, 3);
	}

	public void ResetCam()
	{
		MainCamera.transform.position = mCamInitPos;
		MainCamera.transform.rotation = mCamInitRot;
	}

	/// <summary>
	/// Clears the police and every AI biker and resets the user. When allowed, it then creates one
	/// opponent per spawn point, using that index as its race place and a random top speed between
	/// 20 and 24. AI spawning starts only when SpawnAI is set.
	/// </summary>
	public void Restart(bool inAllowOpponents = true)
	{
		if (PoliceBiker)
		{
			GameObject.Destroy(PoliceBiker.gameObject);
			PoliceBiker = null;
		}
		UserBiker.StopAllCoroutines();
		UserBiker.Reset(Level.eMode.Play);

		Biker[]		bikers = BikerRoot.GetComponentsInChildren<Biker>();
		for (int i = 0; i < bikers.Length; i++)
		{
			if (bikers[i].BikerInput == Biker.eInput.AI)
				Destroy(bikers[i].gameObject);
		}
		if (inAllowOpponents)
		{
			for (int i = 0; i < SpawnPts.Length; i++)
			{
				Biker	biker = CreateBiker(SpawnPts[i].position, i);
				biker.NormalMaxSpeed = UnityEngine.Random.Range(20f, 24f);
				FormGameHud.mInstance.SetBikerAtPlace(biker, i);
			}
		}

		if ( SpawnAI )
			PlaySpawning();
	}

	public void PlaySpawning()
	{
		// Cancelling first keeps repeated calls from stacking schedules. The first check runs
		// after 10 seconds, then every half second.
		CancelInvoke("SpawnChecker");
		InvokeRepeating("SpawnChecker", 10f, 0.5f);
	}

	public void StopSpawning()
	{
		CancelInvoke("SpawnChecker");
	}

	public void RaceStart()
	{
		Biker[]		bikers = BikerRoot.GetComponentsInChildren<Biker>();
		for (int i = 0; i < bikers.Length; i++)
			bikers[i].ChangeState(Biker.eState.Normal);
	}

	public void ClearHurdles()
	{
		Hurdle[]		hurdles = HurdlesRoot.GetComponentsInChildren<Hurdle>();
		for (int i = 0; i < hurdles.Length; i++)
			Destroy(hurdles[i].gameObject);
	}

	/// <summary>
	/// The window runs from camera x -5 to camera x +35. AI inside it are counted; an AI outside it
	/// with race place -1 is destroyed once it is also beyond AI_MAX_DIST of the window. Example:
	/// camera at 100 gives a window of 95 to 135 and a kept band of 70 to 160, so an unplaced AI at
	/// 60 is destroyed. When none is inside and a spawn succeeds, checks restart after 3 seconds.
	/// </summary>
	private void SpawnChecker()
	{
		if (Mode != Level.eMode.Play)
			return;
		float		cameraPosX = MainCamera.transform.position.x;
		float		cameraBackMin = cameraPosX - 5;
		float		cameraFrontMax = cameraPosX + 35;
		int			numAIInSpawn = 0;
		Biker[]		bikers = BikerRoot.GetComponentsInChildren<Biker>();
		for (int i = 0; i < bikers.Length; i++)
		{
			if (bikers[i].BikerInput == Biker.eInput.AI)
			{
				if (bikers[i].Pos.x >= cameraBackMin && bikers[i].Pos.x <= cameraFrontMax)
				{
					numAIInSpawn++;
					continue;
				}
				// Placed opponents (race place not -1) are never removed here.
				if (bikers[i] == UserBiker || bikers[i].RacePlace != -1)
					continue;
				if (bikers[i].Pos.x > cameraBackMin - AI_MAX_DIST && bikers[i].Pos.x < cameraFrontMax + AI_MAX_DIST)
					continue;
				Destroy(bikers[i].gameObject);
			}
		}

		if (numAIInSpawn == 0 && SpawnBiker(30))
		{
			CancelInvoke("SpawnChecker");
			InvokeRepeating("SpawnChecker", 3, 0.5f);
		}
	}

	/// <summary>
	/// Tries one spawn at inOffsetX ahead of the camera in a random lane. It fails when that x lies
	/// within 0.5 of the renderer bounds of any track hurdle, and a later check then tries again.
	/// </summary>
	private bool SpawnBiker(float inOffsetX)
	{
		float			cameraPosX = MainCamera.transform.position.x;
		Vector3			spawnPos = Lanes[ UnityEngine.Random.Range(0, Lanes.Length) ].position;
		spawnPos.x = cameraPosX + inOffsetX;
		bool			canSpawn = true;
		Hurdle[]		hurdles = HurdlesRoot.GetComponentsInChildren<Hurdle>();
		for (int i = 0; canSpawn && i < hurdles.Length; i++)
		{
			if (hurdles[i].Type < Hurdle.eType.HurdleSegmentEnd)
			{
				Renderer[]		hurdleRens = hurdles[i].GetComponentsInChildren<Renderer>();
				for (int j = 0; j < hurdleRens.Length; j++)
				{
					Bounds		bounds = hurdleRens[j].bounds;
					if (spawnPos.x >= bounds.min.x - 0.5f && spawnPos.x < bounds.max.x + 0.5f)
					{
						canSpawn = false;
						break;
					}
				}
			}
		}
		if (canSpawn)
		{
			Biker	biker = CreateBiker(spawnPos, -1);
			biker.NormalMaxSpeed = UnityEngine.Random.Range(20f, 24f);
			// Starts at top speed along x and already in Normal state, so it does not wait for
			// RaceStart.
			biker.rigidbody.velocity = new Vector3(biker.NormalMaxSpeed, 0, 0);
			biker.ChangeState(Biker.eState.Normal);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The color advances on every call, even when the black prefab is used. Placed racers
	/// (inRacePlace &gt;= 0) load a prefab named by the color's integer value and get that color;
	/// unplaced ones keep the black prefab's own BikeColor. Parenting under BikerRoot includes the
	/// biker in the AI sweeps.
	/// </summary>
	public Biker CreateBiker(Vector3 inPos, int inRacePlace)
	{
		Biker.eColor	spawnColor = mNextColor;
		switch (mNextColor)
		{
		case Biker.eColor.Red:		mNextColor = Biker.eColor.Green;	break;
		case Biker.eColor.Green:	mNextColor = Biker.eColor.Yellow;	break;
		case Biker.eColor.Yellow:	mNextColor = Biker.eColor.Purple;	break;
		case Biker.eColor.Purple:	mNextColor = Biker.eColor.Red;		break;
		}
		string		prefabName = (inRacePlace >= 0) ?
									("Prefabs/Game/BikerAI-" + (int)spawnColor) :
									("Prefabs/Game/BikerAI-Black");
		GameObject	obj = (GameObject)Instantiate(Resources.Load(prefabName), inPos, Quaternion.identity);
		Biker		biker = obj.GetComponent<Biker>();
		biker.RacePlace = inRacePlace;
		obj.transform.parent = BikerRoot;
		biker.SetColor((inRacePlace >= 0) ? spawnColor : biker.BikeColor);
		return biker;
	}

	/// <summary>
	/// Tears down the AI like Quit, without touching the police, then shows FormStart.
	/// </summary>
	private void ResetToStart()
	{
		UserBiker.Reset(Level.eMode.Play);
		Biker[]		bikers = BikerRoot.GetComponentsInChildren<Biker>();
		for (int i = 0; i < bikers.Length; i++)
		{
			if (bikers[i].BikerInput == Biker.eInput.AI)
				Destroy(bikers[i].gameObject);
		}
	  	FormStart.Show();
	}

	/// <summary>
	/// Race reloads the current level. Outrun starts over at level 0 with a new random segment and
	/// a police chaser.
	/// </summary>
	public void DoRetry()
	{
		if (mGameMode == eGameMode.Race)
		{
			LoadLevel(nLevel, true);
			FormGameHud.Show(mGameMode, true);
			FormGame321.Show();
		}
		else if (mGameMode == eGameMode.Outrun)
		{
			nLevel = 0;
			LoadSegment(nLevel, true);
			mInstance.LoadPolice();
			FormGameHud.Show(mGameMode, true);
			FormGame321.Show();
		}
	}

	public void DoNextLevel()
	{
		// LoadLevel sets mGameMode to Race, so the HUD below is always shown for Race.
		nLevel++;
		LoadLevel(nLevel, true);
		FormGameHud.Show(mGameMode, true);
		FormGame321.Show();
	}
}
