// Stand-in for the Unity engine (3.x API): the frame loop that the host program drives. Messages
// go by name through reflection; Invoke, coroutines and Destroy follow the engine's frame order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal MonoBehaviour	mBehaviour;
		internal IEnumerator	mRoutine;
		internal object			mWait;
		internal float			mUntil;
		internal int			mFrame;
		internal bool			mDone;
	}

	public sealed class WaitForSeconds
	{
		internal float	mSeconds;

		public WaitForSeconds(float inSeconds) { mSeconds = inSeconds; }
	}

	/// <summary>
	/// The host's part: Reset empties the scene, Step runs one frame of the given length.
	/// </summary>
	public static class Engine
	{
		public const float FIXED_STEP = 0.02f;

		internal class Invocation
		{
			public MonoBehaviour	mBehaviour;
			public string			mName;
			public float			mTime;
			public float			mRepeat;
		}

		internal static bool								sRunning;
		internal static List<GameObject>					sObjects = new List<GameObject>();
		internal static List<MonoBehaviour>					sBehaviours = new List<MonoBehaviour>();
		internal static List<Invocation>					sInvokes = new List<Invocation>();
		internal static List<Coroutine>						sCoroutines = new List<Coroutine>();
		internal static List<KeyValuePair<Object, float>>	sDestroys = new List<KeyValuePair<Object, float>>();
		private static float								sFixedTime;
		private static Dictionary<string, MethodInfo[]>	sMethods = new Dictionary<string, MethodInfo[]>();

		public static void Reset()
		{
			sRunning = false;
			sObjects.Clear();
			sBehaviours.Clear();
			sInvokes.Clear();
			sCoroutines.Clear();
			sDestroys.Clear();
			sFixedTime = 0;
			Time.time = 0;
			Time.frameCount = 0;
			Time.timeScale = 1;
			Resources.sAssets.Clear();
			Input.Clear();
			Physics.sBodyContacts.Clear();
		}

		/// <summary>
		/// Awake and OnEnable for what is new, Start, fixed steps (FixedUpdate, physics and its
		/// messages), Update, due Invokes and coroutines, then the frame's Destroys.
		/// </summary>
		public static void Step(float inDeltaTime)
		{
			sRunning = true;
			Time.frameCount++;
			foreach (GameObject obj in sObjects.ToArray())
			{
				if (!obj.mDestroyed)
					AwakenNew(obj);
			}

			foreach (MonoBehaviour b in sBehaviours.ToArray())
			{
				if (Live(b) && !b.mStarted)
				{
					b.mStarted = true;
					Send(b, "Start");
				}
			}

			sFixedTime += inDeltaTime;
			Time.deltaTime = FIXED_STEP;
			while (sFixedTime >= FIXED_STEP - 1e-5f)
			{
				sFixedTime -= FIXED_STEP;
				Broadcast("FixedUpdate");
				Physics.Simulate(FIXED_STEP);
			}

			Time.deltaTime = inDeltaTime;
			Time.time += inDeltaTime;
			Broadcast("Update");

			foreach (Invocation i in sInvokes.ToArray())
			{
				if (i.mTime > Time.time + 1e-5f || !sInvokes.Contains(i))
					continue;
				if (i.mBehaviour.mDestroyed)
				{
					sInvokes.Remove(i);
					continue;
				}
				if (i.mRepeat > 0)
					i.mTime += i.mRepeat;
				else
					sInvokes.Remove(i);
				Send(i.mBehaviour, i.mName);
			}

			// Any yielded value other than WaitForSeconds or WWW, a yielded Coroutine included,
			// resumes on the next frame here; Unity waits for a yielded Coroutine to finish.
			foreach (Coroutine c in sCoroutines.ToArray())
			{
				// Only destruction of the behaviour ends a coroutine here; Unity also stops the
				// coroutines of a behaviour whose game object is deactivated.
				if (c.mBehaviour.mDestroyed)
					c.mDone = true;
				else if (c.mWait is WaitForSeconds ? Time.time >= c.mUntil - 1e-5f :
						c.mWait is WWW ? ((WWW)c.mWait).isDone :
						c.mFrame < Time.frameCount)
					Advance(c);
				if (c.mDone)
					sCoroutines.Remove(c);
			}

			foreach (KeyValuePair<Object, float> d in sDestroys.ToArray())
			{
				if (d.Value <= Time.time + 1e-5f)
				{
					sDestroys.Remove(d);
					DestroyNow(d.Key);
				}
			}
			sBehaviours.RemoveAll(b => b.mDestroyed);
			Input.EndFrame();
		}

		private static bool Live(MonoBehaviour b)
		{
			return !b.mDestroyed && b.enabled && b.gameObject.mActive && b.mAwake;
		}

		private static void Broadcast(string inMethodName)
		{
			foreach (MonoBehaviour b in sBehaviours.ToArray())
			{
				if (Live(b) && b.mStarted)
					Send(b, inMethodName);
			}
		}

		internal static void Awaken(MonoBehaviour b)
		{
			b.mAwake = true;
			sBehaviours.Add(b);
			Send(b, "Awake");
			if (b.enabled && b.gameObject.mActive)
				Send(b, "OnEnable");
		}

		internal static void Advance(Coroutine c)
		{
			try
			{
				if (!c.mRoutine.MoveNext())
				{
					c.mDone = true;
					return;
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				c.mDone = true;
				return;
			}
			c.mWait = c.mRoutine.Current;
			c.mFrame = Time.frameCount;
			if (c.mWait is WaitForSeconds)
				c.mUntil = Time.time + ((WaitForSeconds)c.mWait).mSeconds;
		}

		/// <summary>
		/// Calls the named method, private ones too, with the argument when it takes one.
		/// </summary>
		internal static void Send(MonoBehaviour b, string inMethodName, object inValue = null)
		{
			Type			type = b.GetType();
			string			key = type.FullName + ":" + inMethodName;
			MethodInfo[]	methods;
			if (!sMethods.TryGetValue(key, out methods))
			{
				List<MethodInfo>	found = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == inMethodName && m.GetParameters().Length <= 1)
							found.Add(m);
					}
				}
				methods = found.ToArray();
				sMethods[key] = methods;
			}
			MethodInfo		method = null;
			foreach (MethodInfo m in methods)
			{
				if (method == null || (m.GetParameters().Length == 1) == (inValue != null))
					method = m;
			}
			// A method that is not found is skipped silently here, while Unity's SendMessage with
			// its default options logs an error when nothing receives it.
			if (method == null)
				return;
			try
			{
				method.Invoke(b, method.GetParameters().Length == 1 ? new object[] { inValue } : null);
			}
			catch (TargetInvocationException e)
			{
				Console.Error.WriteLine(e.InnerException);
			}
		}

		internal static void AddToScene(GameObject inObject)
		{
			inObject.mInScene = true;
			sObjects.Add(inObject);
			foreach (Transform child in inObject.transform.mChildren)
				AddToScene(child.gameObject);
			// Before the first Step, objects added to the scene get no Awake until that Step,
			// unlike Unity, which calls Awake as soon as an object is created or instantiated.
			if (sRunning)
				AwakenNew(inObject);
		}

		/// <summary>
		/// Awake and OnEnable for the behaviours of an active object that have had none yet.
		/// </summary>
		private static void AwakenNew(GameObject inObject)
		{
			if (!inObject.mActive)
				return;
			foreach (MonoBehaviour b in inObject.Behaviours())
			{
				if (!b.mAwake)
					Awaken(b);
			}
		}

		internal static void MakeTemplate(GameObject inObject)
		{
			inObject.mInScene = false;
			sObjects.Remove(inObject);
			foreach (Transform child in inObject.transform.mChildren)
				MakeTemplate(child.gameObject);
		}

		/// <summary>
		/// Deep copy of the hierarchy; fields of the scripts that point inside it point at the copies.
		/// </summary>
		internal static GameObject Clone(GameObject inOriginal, bool inAddToScene = true)
		{
			Dictionary<Object, Object>	map = new Dictionary<Object, Object>();
			GameObject					clone = CopyTree(inOriginal, map);
			foreach (Object copy in map.Values)
			{
				if (copy is Component)
					Remap(copy, map);
			}
			if (inAddToScene)
				AddToScene(clone);
			return clone;
		}

		private static GameObject CopyTree(GameObject inOriginal, Dictionary<Object, Object> inMap)
		{
			GameObject		copy = new GameObject();
			// A name already ending in (Clone) is kept as it is here, while Unity appends (Clone)
			// again when a clone is instantiated.
			copy.name = inOriginal.name.EndsWith("(Clone)") || inOriginal.transform.mParent != null ? inOriginal.name : inOriginal.name + "(Clone)";
			copy.tag = inOriginal.tag;
			copy.layer = inOriginal.layer;
			copy.mActive = inOriginal.mActive;
			inMap[inOriginal] = copy;
			foreach (Component c in inOriginal.mComponents)
			{
				// Every field is copied here, private and unserialized ones included, and List
				// fields stay shared and are not remapped unless OnCloned replaces them. Unity's
				// Instantiate copies only serialized fields, lists included, into new collections.
				Component	cc = (Component)c.ShallowCopy();
				cc.mGameObject = copy;
				cc.OnCloned();
				MonoBehaviour	b = cc as MonoBehaviour;
				if (b != null)
				{
					b.mAwake = false;
					b.mStarted = false;
				}
				copy.mComponents.Add(cc);
				inMap[c] = cc;
			}
			foreach (Transform child in inOriginal.transform.mChildren)
			{
				GameObject	childCopy = CopyTree(child.gameObject, inMap);
				childCopy.transform.mParent = copy.transform;
				copy.transform.mChildren.Add(childCopy.transform);
			}
			return copy;
		}

		private static void Remap(Object inCopy, Dictionary<Object, Object> inMap)
		{
			for (Type t = inCopy.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object	value = f.GetValue(inCopy);
					Object	target;
					if (value is Object && inMap.TryGetValue((Object)value, out target))
						f.SetValue(inCopy, target);
					else if (value is IList && f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
					{
						Array	array = (Array)((Array)value).Clone();
						for (int i = 0; i < array.Length; i++)
						{
							Object	item = array.GetValue(i) as Object;
							if (item != null && inMap.TryGetValue(item, out target))
								array.SetValue(target, i);
						}
						f.SetValue(inCopy, array);
					}
				}
			}
		}

		private static void DestroyNow(Object inObject)
		{
			if (inObject.mDestroyed)
				return;
			GameObject	obj = inObject as GameObject;
			if (obj == null)
			{
				Component	c = (Component)inObject;
				Retire(c);
				c.gameObject.mComponents.Remove(c);
				return;
			}
			foreach (Transform child in obj.transform.mChildren.ToArray())
				DestroyNow(child.gameObject);
			foreach (Component c in obj.mComponents)
				Retire(c);
			obj.mDestroyed = true;
			obj.mInScene = false;
			sObjects.Remove(obj);
			if (obj.transform.mParent != null)
				obj.transform.mParent.mChildren.Remove(obj.transform);
		}

		private static void Retire(Component c)
		{
			MonoBehaviour	b = c as MonoBehaviour;
			if (b != null && b.mAwake)
			{
				if (b.enabled && b.gameObject.mActive)
					Send(b, "OnDisable");
				Send(b, "OnDestroy");
			}
			c.mDestroyed = true;
		}
	}
}
