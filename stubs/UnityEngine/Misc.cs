// Stand-in for the Unity engine (3.x API): renderers, effects, sound, text, assets, time, input
// and the web request. Nothing is drawn or heard: each part keeps the state the scripts set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Material : Object
	{
		public Color	color = Color.white;
		public Texture	mainTexture;

		public Material(string inName) { name = inName; }

		public Material(Material inSource)
		{
			name = inSource.name;
			color = inSource.color;
			mainTexture = inSource.mainTexture;
		}
	}

	public class Renderer : Component
	{
		public bool				enabled = true;
		/// <summary>Stand-in: the placeholder's size, centred on the transform.</summary>
		public Vector3			boundsSize = Vector3.one;
		private Material[]		mMaterials = { new Material("Default") };
		private bool			mInstanced;

		public Material[] sharedMaterials
		{
			get { return (Material[])mMaterials.Clone(); }
			set { mMaterials = (Material[])value.Clone(); mInstanced = false; }
		}

		public Material sharedMaterial { set { sharedMaterials = new Material[] { value }; } }

		/// <summary>
		/// The first use makes this renderer's own copies, named "X (Instance)".
		/// </summary>
		public Material[] materials
		{
			get
			{
				if (!mInstanced)
				{
					for (int i = 0; i < mMaterials.Length; i++)
						mMaterials[i] = new Material(mMaterials[i]) { name = mMaterials[i].name + " (Instance)" };
					mInstanced = true;
				}
				return (Material[])mMaterials.Clone();
			}
		}

		public Material material { get { return materials[0]; } }

		public Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(transform.lossyScale, boundsSize)); } }

		internal override void OnCloned()
		{
			mMaterials = (Material[])mMaterials.Clone();
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		private List<Vector3>	mPositions = new List<Vector3> { Vector3.zero, Vector3.zero };
		public bool				useWorldSpace = true;

		public int positionCount { get { return mPositions.Count; } }

		public void SetVertexCount(int inCount)
		{
			while (mPositions.Count < inCount)
				mPositions.Add(Vector3.zero);
			mPositions.RemoveRange(inCount, mPositions.Count - inCount);
		}

		public void SetPosition(int inIndex, Vector3 inPosition) { mPositions[inIndex] = inPosition; }
		public Vector3 GetPosition(int inIndex) { return mPositions[inIndex]; }

		internal override void OnCloned()
		{
			base.OnCloned();
			mPositions = new List<Vector3>(mPositions);
		}
	}

	public class TextMesh : Component
	{
		public string	text = "";
	}

	public enum TransparencySortMode
	{
		Default,
		Perspective,
		Orthographic
	}

	/// <summary>
	/// Maps the 1024x768 screen linearly onto a view orthographicSize high on each side of the
	/// camera's position.
	/// </summary>
	public class Camera : Component
	{
		public TransparencySortMode		transparencySortMode;
		public float					orthographicSize = 5;

		public float pixelWidth { get { return 1024; } }
		public float pixelHeight { get { return 768; } }

		public Vector3 ScreenToWorldPoint(Vector3 inScreen)
		{
			float	worldPerPixel = orthographicSize * 2 / pixelHeight;
			Vector3	pos = transform.position;
			return new Vector3(pos.x + (inScreen.x - pixelWidth / 2) * worldPerPixel, pos.y + (inScreen.y - pixelHeight / 2) * worldPerPixel, inScreen.z);
		}
	}

	public class ParticleSystem : Component
	{
		public Color	startColor = Color.white;
		public bool		isPlaying;

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Animation : Component
	{
		public string	playing;

		public bool Play(string inAnimation)
		{
			playing = inAnimation;
			return true;
		}
	}

	public class AudioClip : Object
	{
		public float	length;
	}

	public class AudioSource : Component
	{
		public AudioClip	clip;
		public float		pitch = 1;
		public bool			isPlaying;

		public void Play() { isPlaying = true; }
	}

	public class TextAsset : Object
	{
		public byte[]	bytes;
	}

	public static class Resources
	{
		internal static Dictionary<string, Object>	sAssets = new Dictionary<string, Object>();

		/// <summary>
		/// Host's part: an asset under a path. A game object becomes a template, never in the scene.
		/// </summary>
		public static void Register(string inPath, Object inAsset)
		{
			if (inAsset is GameObject)
				Engine.MakeTemplate((GameObject)inAsset);
			sAssets[inPath] = inAsset;
		}

		/// <summary>
		/// A registered asset, else Resources/&lt;path&gt;.bytes under Application.dataPath, else null.
		/// </summary>
		public static Object Load(string inPath)
		{
			Object	asset;
			if (sAssets.TryGetValue(inPath, out asset))
				return asset;
			string	file = Path.Combine(Application.dataPath, "Resources", inPath + ".bytes");
			if (!File.Exists(file))
				return null;
			return new TextAsset { name = Path.GetFileName(inPath), bytes = File.ReadAllBytes(file) };
		}
	}

	public static class Application
	{
		public static int		targetFrameRate;
		public static string	dataPath = ".";
	}

	public static class RenderSettings
	{
		public static Material	skybox;
	}

	public static class Debug
	{
		public static void Log(object inMessage)
		{
			Console.WriteLine(inMessage);
		}
	}

	public static class Time
	{
		public static float		deltaTime;
		public static float		time;
		public static float		timeScale = 1;
		public static int		frameCount;
	}

	public enum KeyCode
	{
		None, A, C, E, L, O, R, S, Z,
		Return, Escape, Tab, Insert, Delete, Home, End, PageUp, PageDown,
		UpArrow, DownArrow, LeftArrow, RightArrow, LeftShift, RightShift
	}

	/// <summary>
	/// Fed by the host or a test through SetKey and SetMouse; down and up last one frame.
	/// </summary>
	public static class Input
	{
		private static HashSet<KeyCode>		sHeld = new HashSet<KeyCode>();
		private static HashSet<KeyCode>		sDown = new HashSet<KeyCode>();
		private static HashSet<KeyCode>		sUp = new HashSet<KeyCode>();
		private static bool					sMouseHeld;
		private static bool					sMouseDown;

		public static Vector3 mousePosition { get; private set; }

		public static bool GetKey(KeyCode inKey) { return sHeld.Contains(inKey); }
		public static bool GetKeyDown(KeyCode inKey) { return sDown.Contains(inKey); }
		public static bool GetKeyUp(KeyCode inKey) { return sUp.Contains(inKey); }
		public static bool GetMouseButton(int inButton) { return inButton == 0 && sMouseHeld; }
		public static bool GetMouseButtonDown(int inButton) { return inButton == 0 && sMouseDown; }

		public static void SetKey(KeyCode inKey, bool inDown)
		{
			if (inDown && sHeld.Add(inKey))
				sDown.Add(inKey);
			else if (!inDown && sHeld.Remove(inKey))
				sUp.Add(inKey);
		}

		public static void SetMouse(Vector3 inPosition, bool inButton)
		{
			mousePosition = inPosition;
			sMouseDown |= inButton && !sMouseHeld;
			sMouseHeld = inButton;
		}

		internal static void EndFrame()
		{
			sDown.Clear();
			sUp.Clear();
			sMouseDown = false;
		}

		internal static void Clear()
		{
			sHeld.Clear();
			EndFrame();
			sMouseHeld = false;
		}
	}

	/// <summary>
	/// An HTTP GET through HttpClient, which follows the machine's proxy setting.
	/// </summary>
	public sealed class WWW
	{
		private Task<string>	mTask;

		/// <summary>
		/// Sent at once, as the engine does, so the request takes the proxy setting of this moment.
		/// </summary>
		public WWW(string inUrl)
		{
			mTask = Fetch(inUrl, HttpClient.DefaultProxy);
		}

		private static async Task<string> Fetch(string inUrl, IWebProxy inProxy)
		{
			using (HttpClient client = new HttpClient(new HttpClientHandler { Proxy = inProxy }))
			{
				client.Timeout = TimeSpan.FromSeconds(10);
				HttpResponseMessage		response = await client.GetAsync(inUrl);
				response.EnsureSuccessStatusCode();
				return await response.Content.ReadAsStringAsync();
			}
		}

		public bool isDone { get { return mTask.IsCompleted; } }
		public string error { get { return mTask.IsCompleted && !mTask.IsCompletedSuccessfully ? mTask.Exception.GetBaseException().Message : null; } }
		public string text { get { return mTask.IsCompletedSuccessfully ? mTask.Result : ""; } }
	}
}
