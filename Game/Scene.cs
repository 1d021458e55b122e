// The scene and the prefabs that the engine would load (not in the first commit), built in code.
// Art is a blank placeholder: renderers keep a named blank material, sounds a silent clip.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Scene
{
	/// <summary>
	/// Count of easy segment assets that Build loads into Level.SegmentsEasy, from Segments/easy0
	/// up to Segments/easy2.
	/// </summary>
	public const int NUM_SEGMENTS = 3;

	/// <summary>
	/// Every TextMesh of the scene, for the status line.
	/// </summary>
	public static List<TextMesh> Texts = new List<TextMesh>();

	/// <summary>
	/// The parent is set before the local position, so inPosition is taken relative to inParent; a
	/// null parent leaves the object at the root, where the local position is also its world
	/// position.
	/// </summary>
	private static GameObject Make(string inName, Transform inParent, Vector3 inPosition)
	{
		GameObject	obj = new GameObject(inName);
		obj.transform.parent = inParent;
		obj.transform.localPosition = inPosition;
		return obj;
	}

	/// <summary>
	/// Builds the object at its parent's origin and returns only the added component, so callers
	/// reach the object through its gameObject or transform.
	/// </summary>
	private static T Make<T>(string inName, Transform inParent) where T : Component, new()
	{
		return Make(inName, inParent, Vector3.zero).AddComponent<T>();
	}

	/// <summary>
	/// Every TextMesh made through this helper is also recorded in Texts. A TextMesh added any
	/// other way is not in that list.
	/// </summary>
	private static TextMesh Text(string inName, Transform inParent)
	{
		TextMesh	text = Make<TextMesh>(inName, inParent);
		Texts.Add(text);
		return text;
	}

	/// <summary>
	/// Hands the object to Resources under the given path; BuildPrefabs registers every effect,
	/// biker, hurdle, sound and level scene this way.
	/// </summary>
	private static void Prefab(string inPath, Object inObject)
	{
		Resources.Register(inPath, inObject);
	}

	/// <summary>
	/// The centre and size are in the object's local space. inTrigger makes a trigger volume (the
	/// finish and wrap boxes) instead of a solid box (the biker body and the ground).
	/// </summary>
	private static BoxCollider Box(GameObject inObject, Vector3 inCenter, Vector3 inSize, bool inTrigger)
	{
		BoxCollider		box = inObject.AddComponent<BoxCollider>();
		box.center = inCenter;
		box.size = inSize;
		box.isTrigger = inTrigger;
		return box;
	}

	/// <summary>
	/// The biker build shared by the user biker and the AI prefabs.
	/// </summary>
	private static Biker MakeBiker(string inName, Biker.eColor inColor, Biker.eInput inInput, Camera inCamera)
	{
		// The root carries the Biker tag, a Rigidbody and a solid box 1.6 wide, 1 high and 0.8
		// deep. Its centre is raised 0.5, so the box runs from y 0 to y 1 and its bottom sits at
		// the root's origin.
		GameObject	root = new GameObject(inName);
		root.tag = "Biker";
		root.AddComponent<Rigidbody>();
		Box(root, new Vector3(0, 0.5f, 0), new Vector3(1.6f, 1, 0.8f), false);
		Biker		biker = root.AddComponent<Biker>();
		biker.BikeColor = inColor;
		biker.BikerInput = inInput;
		// The AI prefabs pass a null camera; only the user biker built in Build gets the main
		// camera.
		biker.MainCamera = inCamera;
		biker.SoundIdle = root.AddComponent<AudioSource>();
		// LaneAnim goes on the Sprite child rather than on the root that carries the Rigidbody and
		// the box.
		biker.Sprite = Make<MeshRenderer>("Sprite", root.transform).transform;
		biker.LaneAnim = biker.Sprite.gameObject.AddComponent<Animation>();
		// FxAccel is stored as its GameObject, while the other effects are stored as their
		// ParticleSystem.
		biker.FxAccel = Make<ParticleSystem>("FxAccel", root.transform).gameObject;
		biker.FxBoost = Make<ParticleSystem>("FxBoost", root.transform);
		biker.FxExplode = Make<ParticleSystem>("FxExplode", root.transform);
		biker.FxIntensity2 = Make<ParticleSystem>("FxIntensity2", root.transform);
		biker.FxIntensity3 = Make<ParticleSystem>("FxIntensity3", root.transform);
		biker.HoverSpotRenderer = Make<MeshRenderer>("HoverSpot", root.transform);
		biker.HoverSpot = biker.HoverSpotRenderer.transform;
		// The hover ray is made under the hover spot's transform rather than the root, so it moves
		// with the spot.
		biker.HoverRayRenderer = Make<MeshRenderer>("HoverRay", biker.HoverSpot);
		return biker;
	}

	private static void BuildPrefabs()
	{
		// One shared hit-sparks prefab, then a boost-trail and a collide-sparks prefab for each
		// colour index below eColor.MAX. For index 0 the paths are Prefabs/Game/FxBoostTrail0 and
		// Prefabs/Game/FxCollideSparks0.
		GameObject	sparks = new GameObject("FxHitSparks");
		sparks.AddComponent<ParticleSystem>();
		Prefab("Prefabs/Game/FxHitSparks", sparks);
		for (int i = 0; i < (int)Biker.eColor.MAX; i++)
		{
			foreach (string fx in new string[] { "FxBoostTrail", "FxCollideSparks" })
			{
				GameObject	obj = new GameObject(fx + i);
				obj.AddComponent<ParticleSystem>();
				// Each per-colour effect carries DestroyMe; the shared hit-sparks prefab does not.
				obj.AddComponent<DestroyMe>();
				Prefab("Prefabs/Game/" + fx + i, obj);
			}
		}
		// These five AI paths use the colour's integer value, not its name. The Black and Police
		// prefabs are named in words instead, and the police biker reuses the Blue colour.
		foreach (Biker.eColor color in new Biker.eColor[] { Biker.eColor.Red, Biker.eColor.Green, Biker.eColor.Blue, Biker.eColor.Yellow, Biker.eColor.Purple })
			Prefab("Prefabs/Game/BikerAI-" + (int)color, MakeBiker("BikerAI-" + (int)color, color, Biker.eInput.AI, null).gameObject);
		Prefab("Prefabs/Game/BikerAI-Black", MakeBiker("BikerAI-Black", Biker.eColor.Black, Biker.eInput.AI, null).gameObject);
		Prefab("Prefabs/Game/BikerAI-Police", MakeBiker("BikerAI-Police", Biker.eColor.Blue, Biker.eInput.AI, null).gameObject);

		// One hurdle prefab per eType value whose name does not contain Unused, stored under
		// Prefabs/Hurdles/ with the enum name.
		foreach (Hurdle.eType type in Enum.GetValues(typeof(Hurdle.eType)))
		{
			if (type.ToString().Contains("Unused"))
				continue;
			GameObject	obj = new GameObject(type.ToString());
			obj.AddComponent<Hurdle>().Type = type;
			// Only types ordered before HurdleSegmentEnd get a renderer, with 2 by 2 by 6 bounds;
			// the segment end and every type after it have none.
			if (type < Hurdle.eType.HurdleSegmentEnd)
				obj.AddComponent<MeshRenderer>().boundsSize = new Vector3(2, 2, 6);
			// The finish and the segment end each get a trigger child, named Finish or Wrap. Its
			// box is 1 thick, 10 high and 10 wide with its centre raised 5, so it spans from y 0
			// to y 10.
			if (type == Hurdle.eType.HurdleFinish || type == Hurdle.eType.HurdleSegmentEnd)
				Box(Make(type == Hurdle.eType.HurdleFinish ? "Finish" : "Wrap", obj.transform, Vector3.zero), new Vector3(0, 5, 0), new Vector3(1, 10, 10), true);
			Prefab("Prefabs/Hurdles/" + type, obj);
		}

		// Every sound ID gets a silent clip 0.5 seconds long, named after the ID.
		foreach (Sound.eSoundID sound in Enum.GetValues(typeof(Sound.eSoundID)))
			Prefab("Sounds/" + sound, new AudioClip { name = sound.ToString(), length = 0.5f });

		// One scene prefab per level. The ground box is 3200 long, 10 thick and 12 wide, centred
		// at x 1300 and y -5, so its top is at y 0 and it runs from x -300 to x 2900. Each scene
		// also gets a pipe renderer with a Pipe material.
		for (int i = 0; i < Level.NUM_LEVELS; i++)
		{
			GameObject	scene = new GameObject("Scene" + i);
			GameObject	ground = Make("Ground", scene.transform, new Vector3(1300, -5, 0));
			Box(ground, Vector3.zero, new Vector3(3200, 10, 12), false);
			PipeColor	pipe = Make<PipeColor>("Pipes", scene.transform);
			pipe.Pipes = pipe.gameObject.AddComponent<MeshRenderer>();
			pipe.Pipes.sharedMaterial = new Material("Pipe");
			Prefab("Scenes/Scene" + i, scene);
		}
	}

	/// <summary>
	/// Builds the scene; Application.dataPath must point at the folder that holds Resources/.
	/// </summary>
	public static void Build()
	{
		// Texts is emptied before anything is built, so a second call to Build does not keep
		// TextMeshes from an earlier build.
		Texts.Clear();
		BuildPrefabs();

		// Level first: its Start runs before the bikers' Start.
		Level		level = new GameObject("Level").AddComponent<Level>();
		// The camera sits at (6, 6.5, -10), tilted 22 degrees about x, so it looks down and
		// forward along +z toward the lanes and spawn points.
		Camera		camera = Make<Camera>("MainCamera", null);
		camera.transform.position = new Vector3(6, 6.5f, -10);
		camera.transform.rotation = Quaternion.Euler(22, 0, 0);
		level.MainCamera = camera;
		level.BikerRoot = Make("BikerRoot", null, Vector3.zero).transform;
		level.HurdlesRoot = Make("HurdlesRoot", null, Vector3.zero).transform;
		// Three lanes at z -2, 0 and 2, named Lane0 to Lane2; LaneFall sits 10 below the origin.
		level.Lanes = new Transform[3];
		for (int i = 0; i < 3; i++)
			level.Lanes[i] = Make("Lane" + i, null, new Vector3(0, 0, -2 + 2 * i)).transform;
		level.LaneFall = Make("LaneFall", null, new Vector3(0, -10, 0)).transform;
		// Spawn points step 5 along x and take their z from the inline table: SpawnPt0 at (5, 0,
		// -2), SpawnPt1 at (10, 0, 2) and SpawnPt2 at (15, 0, 0). The police spawn is 10 behind
		// the origin on the z -2 lane.
		level.SpawnPts = new Transform[3];
		for (int i = 0; i < 3; i++)
			level.SpawnPts[i] = Make("SpawnPt" + i, null, new Vector3(5 + 5 * i, 0, new float[] { -2, 2, 0 }[i])).transform;
		level.SpawnPolice = Make("SpawnPolice", null, new Vector3(-10, 0, -2)).transform;
		level.AttractSkybox = new Material("AttractSkybox");
		// One skybox material per level, named Skybox0 upward, alongside the Scene0 and later
		// scene prefabs built in BuildPrefabs.
		level.Skyboxes = new Material[Level.NUM_LEVELS];
		for (int i = 0; i < Level.NUM_LEVELS; i++)
			level.Skyboxes[i] = new Material("Skybox" + i);
		level.Pipes = new Color[]
		{
			new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1), new Color(1, 1, 0),
			new Color(1, 0, 1), new Color(0, 1, 1), new Color(1, 0.5f, 0), new Color(1, 1, 1)
		};
		// Segments are the only assets here that are read back from Resources by path. A result of
		// another type makes the TextAsset cast throw, while a null result stays null.
		level.SegmentsEasy = new TextAsset[NUM_SEGMENTS];
		for (int i = 0; i < NUM_SEGMENTS; i++)
			level.SegmentsEasy[i] = (TextAsset)Resources.Load("Segments/easy" + i);
		// The user biker is built with the same MakeBiker as the AI prefabs. It is then moved
		// under BikerRoot, which sits at the origin like the biker.
		level.UserBiker = MakeBiker("UserBiker", Biker.eColor.Blue, Biker.eInput.User, camera);
		level.UserBiker.transform.parent = level.BikerRoot;

		new GameObject("Leaderboard").AddComponent<Leaderboard>();
		Graph		graph = new GameObject("Graph").AddComponent<Graph>();
		graph.theLineForTheGraph = Make<LineRenderer>("LineGraph", graph.transform);
		graph.theLineYou = Make<LineRenderer>("LineYou", graph.transform);
		graph.theLineLow = Make<LineRenderer>("LineLow", graph.transform);
		graph.theLineHigh = Make<LineRenderer>("LineHigh", graph.transform);
		graph.theLineAvg = Make<LineRenderer>("LineAvg", graph.transform);
		graph.theCamera = Make<Camera>("GraphCamera", graph.transform);
		graph.theLow = Text("Low", graph.transform);
		graph.theHigh = Text("High", graph.transform);
		graph.theMean = Text("Mean", graph.transform);
		graph.theYou = Text("You", graph.transform);

		PlatformHelper	helper = new GameObject("PlatformHelper").AddComponent<PlatformHelper>();
		// The map's MaterialName matches the ControllerHint material given to the start form's
		// controller hint below. There is one texture per version.
		PlatformHelper.ControlMap	map = new PlatformHelper.ControlMap();
		map.MaterialName = "ControllerHint";
		map.V1Texture = new Texture { name = "ControllerHintV1" };
		map.V2Texture = new Texture { name = "ControllerHintV2" };
		helper.PlatformVersionControlMap = new PlatformHelper.ControlMap[] { map };

		// The controller and keyboard hints come before their PlatformVis, so that showing a form
		// activates them first and PlatformVis's OnEnable then sets them right.
		FormStart	start = new GameObject("FormStart").AddComponent<FormStart>();
		start.TitleText = Text("Title", start.transform);
		TextMesh	controllerHint = Text("ControllerHint", start.transform);
		controllerHint.text = "Controller: 1/2 lane, 3 boost, 4 dive";
		controllerHint.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material("ControllerHint");
		TextMesh	keyboardHint = Text("KeyboardHint", start.transform);
		keyboardHint.text = "Keys: Up boost, Down dive, A/Z lane";
		PlatformVis	vis = Make<PlatformVis>("PlatformVis", start.transform);
		vis.GojiRoot = controllerHint.gameObject;
		vis.OtherRoot = keyboardHint.gameObject;

		FormGameHud	hud = new GameObject("FormGameHud").AddComponent<FormGameHud>();
		hud.TimeText = Text("Time", hud.transform);
		hud.LapText = Text("Lap", hud.transform);
		hud.FinishText = Text("Finish", hud.transform);
		hud.PlaceText = Text("Place", hud.transform);
		TextMesh	controllerIcon = Text("ControllerIcon", hud.transform);
		controllerIcon.text = "[controller]";
		TextMesh	keyboardIcon = Text("KeyboardIcon", hud.transform);
		keyboardIcon.text = "[keyboard]";
		PlatformVisList	visList = Make<PlatformVisList>("PlatformVisList", hud.transform);
		visList.BGObj.Add(controllerIcon.gameObject);
		visList.NonBGObj.Add(keyboardIcon.gameObject);

		FormGame321	countdown = new GameObject("FormGame321").AddComponent<FormGame321>();
		countdown.CountText = Text("Count", countdown.transform);
		FormPostgameOutrun	postgame = new GameObject("FormPostgameOutrun").AddComponent<FormPostgameOutrun>();
		postgame.ResultText = Text("Result", postgame.transform);

		// AttractCam and Editor use objects made earlier in Build: the camera's transform, the
		// user biker, and the biker and hurdle roots.
		AttractCam	attract = new GameObject("AttractCam").AddComponent<AttractCam>();
		attract.MainCamera = camera.transform;
		attract.PlayerBiker = level.UserBiker;
		Editor		editor = new GameObject("Editor").AddComponent<Editor>();
		editor.Biker = level.UserBiker;
		editor.BikersRoot = level.BikerRoot;
		editor.HurdlesRoot = level.HurdlesRoot;
	}
}
