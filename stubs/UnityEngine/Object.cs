// Stand-in for the Unity engine (3.x API): objects, game objects, components and the transform
// hierarchy. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool		mDestroyed;
		private string		mName = "";

		public virtual string name { get { return mName; } set { mName = value; } }

		/// <summary>
		/// False in a condition when null or destroyed, as in the engine.
		/// </summary>
		public static implicit operator bool(Object inObject)
		{
			return !ReferenceEquals(inObject, null) && !inObject.mDestroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool	aNull = !a;
			bool	bNull = !b;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

		public static Object Instantiate(Object inOriginal)
		{
			// The original is cast to GameObject, so instantiating a component throws here, while
			// Unity accepts any Object and copies the component's game object.
			return Engine.Clone((GameObject)inOriginal);
		}

		public static Object Instantiate(Object inOriginal, Vector3 inPosition, Quaternion inRotation)
		{
			GameObject	clone = Engine.Clone((GameObject)inOriginal, false);
			clone.transform.position = inPosition;
			clone.transform.rotation = inRotation;
			Engine.AddToScene(clone);
			return clone;
		}

		/// <summary>
		/// Takes effect at the end of the frame (or inDelay seconds later).
		/// </summary>
		public static void Destroy(Object inObject, float inDelay = 0)
		{
			if (inObject)
				Engine.sDestroys.Add(new KeyValuePair<Object, float>(inObject, Time.time + inDelay));
		}

		/// <summary>
		/// Does nothing here; Unity keeps the object alive across a level load. Engine.Reset clears
		/// it along with everything else.
		/// </summary>
		public static void DontDestroyOnLoad(Object inObject)
		{
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component>	mComponents = new List<Component>();
		internal bool				mActive = true;
		internal bool				mInScene;
		/// <summary>
		/// Any string can be assigned here; Unity throws when a tag is set that is not defined in
		/// the project.
		/// </summary>
		public string				tag = "Untagged";
		public int					layer;

		public GameObject(string inName)
		{
			name = inName;
			AddComponent<Transform>();
			Engine.AddToScene(this);
		}

		internal GameObject()
		{
		}

		public Transform transform { get { return (Transform)mComponents[0]; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		/// <summary>
		/// Sets this object's own flag only: children keep theirs (no hierarchy rule in Unity 3).
		/// </summary>
		public bool active
		{
			get { return mActive; }
			set
			{
				if (mActive == value)
					return;
				mActive = value;
				if (!mInScene || !Engine.sRunning)
					return;
				foreach (MonoBehaviour b in Behaviours())
				{
					if (value && !b.mAwake)
						Engine.Awaken(b);
					else if (b.enabled && b.mAwake)
						Engine.Send(b, value ? "OnEnable" : "OnDisable");
				}
			}
		}

		public void SetActiveRecursively(bool inState)
		{
			active = inState;
			foreach (Transform child in transform.mChildren.ToArray())
				child.gameObject.SetActiveRecursively(inState);
		}

		internal List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour>		list = new List<MonoBehaviour>();
			foreach (Component c in mComponents)
			{
				if (c is MonoBehaviour)
					list.Add((MonoBehaviour)c);
			}
			return list;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T	component = new T();
			component.mGameObject = this;
			mComponents.Add(component);
			component.OnAdded();
			MonoBehaviour	behaviour = component as MonoBehaviour;
			if (behaviour != null && mInScene && mActive && Engine.sRunning)
				Engine.Awaken(behaviour);
			return component;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in mComponents)
			{
				if (c is T && !c.mDestroyed)
					return (T)c;
			}
			return null;
		}

		/// <summary>
		/// This object and its descendants, skipping objects whose own active flag is off.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T>		list = new List<T>();
			Collect(list);
			return list.ToArray();
		}

		private void Collect<T>(List<T> inList) where T : Component
		{
			if (mActive)
			{
				foreach (Component c in mComponents)
				{
					if (c is T)
						inList.Add((T)c);
				}
			}
			foreach (Transform child in transform.mChildren)
				child.gameObject.Collect(inList);
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[]		all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}

		public void SendMessage(string inMethodName, object inValue = null)
		{
			foreach (MonoBehaviour b in Behaviours())
				Engine.Send(b, inMethodName, inValue);
		}
	}

	public class Component : Object
	{
		internal GameObject		mGameObject;

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject.transform; } }
		public string tag { get { return mGameObject.tag; } }
		public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
		public Renderer renderer { get { return mGameObject.renderer; } }
		public Rigidbody rigidbody { get { return mGameObject.rigidbody; } }
		public Collider collider { get { return mGameObject.collider; } }
		public Camera camera { get { return mGameObject.camera; } }

		public T GetComponent<T>() where T : Component { return mGameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return mGameObject.GetComponentsInChildren<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return mGameObject.GetComponentInChildren<T>(); }
		public void SendMessage(string inMethodName, object inValue = null) { mGameObject.SendMessage(inMethodName, inValue); }

		internal virtual void OnAdded()
		{
		}

		/// <summary>
		/// Called on a fresh copy by Instantiate, so that the copy owns its collections.
		/// </summary>
		internal virtual void OnCloned()
		{
		}
	}

	public class Behaviour : Component
	{
		private bool	mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value)
					return;
				mEnabled = value;
				MonoBehaviour	b = this as MonoBehaviour;
				if (b != null && b.mAwake && mGameObject.mActive)
					Engine.Send(b, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool	mAwake;
		internal bool	mStarted;

		public void Invoke(string inMethodName, float inTime)
		{
			InvokeRepeating(inMethodName, inTime, 0);
		}

		public void InvokeRepeating(string inMethodName, float inTime, float inRepeatRate)
		{
			Engine.sInvokes.Add(new Engine.Invocation { mBehaviour = this, mName = inMethodName, mTime = Time.time + inTime, mRepeat = inRepeatRate });
		}

		public void CancelInvoke()
		{
			Engine.sInvokes.RemoveAll(i => i.mBehaviour == this);
		}

		public void CancelInvoke(string inMethodName)
		{
			Engine.sInvokes.RemoveAll(i => i.mBehaviour == this && i.mName == inMethodName);
		}

		public bool IsInvoking(string inMethodName)
		{
			return Engine.sInvokes.Exists(i => i.mBehaviour == this && i.mName == inMethodName);
		}

		/// <summary>
		/// Runs to the first yield at once; the rest runs after the frame's Update.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator inRoutine)
		{
			// The routine starts even when the game object is inactive; Unity refuses to start a
			// coroutine on an inactive game object and logs an error.
			Coroutine	routine = new Coroutine { mBehaviour = this, mRoutine = inRoutine };
			Engine.sCoroutines.Add(routine);
			Engine.Advance(routine);
			return routine;
		}

		public void StopAllCoroutines()
		{
			Engine.sCoroutines.RemoveAll(c => c.mBehaviour == this);
		}
	}

	public class Transform : Component
	{
		internal Transform			mParent;
		internal List<Transform>	mChildren = new List<Transform>();
		private Vector3				mLocalPosition;
		private Quaternion			mLocalRotation = Quaternion.identity;
		private Vector3				mLocalScale = Vector3.one;

		public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; SyncBody(); } }
		public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
		public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

		public Vector3 lossyScale
		{
			get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
		}

		public Vector3 position
		{
			get
			{
				if (mParent == null)
					return mLocalPosition;
				return mParent.position + mParent.rotation * Vector3.Scale(mParent.lossyScale, mLocalPosition);
			}
			set
			{
				SetPosition(value);
				SyncBody();
			}
		}

		internal void SetPosition(Vector3 inPosition)
		{
			if (mParent == null)
			{
				mLocalPosition = inPosition;
				return;
			}
			Vector3		local = Quaternion.Inverse(mParent.rotation) * (inPosition - mParent.position);
			Vector3		scale = mParent.lossyScale;
			mLocalPosition = new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
		}

		private void SyncBody()
		{
			Rigidbody	body = mGameObject.GetComponent<Rigidbody>();
			if (body != null)
				body.mPosition = position;
		}

		public Quaternion rotation
		{
			get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		/// <summary>
		/// Setting the parent keeps the world position and rotation.
		/// </summary>
		public Transform parent
		{
			get { return mParent; }
			set
			{
				Vector3		pos = position;
				Quaternion	rot = rotation;
				if (mParent != null)
					mParent.mChildren.Remove(this);
				mParent = value;
				if (value != null)
					value.mChildren.Add(this);
				// World scale is not kept: localScale stays as it was, while Unity also adjusts
				// localScale when the parent changes.
				SetPosition(pos);
				rotation = rot;
			}
		}

		public void LookAt(Vector3 inWorldPosition, Vector3 inWorldUp)
		{
			rotation = Quaternion.LookRotation(inWorldPosition - position, inWorldUp);
		}

		internal override void OnCloned()
		{
			mParent = null;
			mChildren = new List<Transform>();
		}
	}

	public class ScriptableObject : Object
	{
	}

	public class HideInInspector : Attribute
	{
	}
}
