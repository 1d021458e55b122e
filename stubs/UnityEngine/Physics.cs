// Stand-in for the Unity engine (3.x API): a plain box physics with no rotation. Rigidbodies fall,
// take forces and drag, are pushed out of still solid colliders and get collision and trigger
// messages; Linecast hits the nearest solid collider.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		internal Vector3	mPosition;
		internal Vector3	mForce;
		internal bool		mSleeping;
		public Vector3		velocity;
		public float		mass = 1;
		public float		drag;
		public bool			useGravity = true;

		public Vector3 position { get { return mPosition; } set { mPosition = value; } }

		public void AddForce(Vector3 inForce)
		{
			mForce += inForce;
			mSleeping = false;
		}

		public void AddForce(float inX, float inY, float inZ)
		{
			AddForce(new Vector3(inX, inY, inZ));
		}

		public void Sleep() { mSleeping = true; }
		public void WakeUp() { mSleeping = false; }

		internal override void OnAdded()
		{
			mPosition = transform.position;
		}
	}

	public class Collider : Component
	{
		public bool		enabled = true;
		public bool		isTrigger;

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3	center;
		public Vector3	size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3		scale = transform.lossyScale;
				Vector3		extent = Vector3.Scale(scale, size);
				// Only scale and position shape this box; the center offset is scaled but not
				// rotated, unlike Unity, whose collider bounds enclose the rotated box.
				return new Bounds(transform.position + Vector3.Scale(scale, center), new Vector3(Mathf.Abs(extent.x), Mathf.Abs(extent.y), Mathf.Abs(extent.z)));
			}
		}
	}

	public struct ContactPoint
	{
		public Vector3	point;
		public Vector3	normal;
	}

	public class Collision
	{
		public GameObject		gameObject;
		public Vector3			relativeVelocity;
		public ContactPoint[]	contacts;

		public Transform transform { get { return gameObject.transform; } }
	}

	public struct RaycastHit
	{
		public Vector3		point;
		public Vector3		normal;
	}

	public static class Physics
	{
		/// <summary>
		/// Gravity here is this fixed value on y alone, unlike Unity, whose Physics.gravity is a
		/// settable vector.
		/// </summary>
		public const float GRAVITY = -9.81f;

		// Pairs of (rigidbody, collider) touching or overlapping after the last step.
		internal static HashSet<KeyValuePair<Rigidbody, Collider>>	sBodyContacts = new HashSet<KeyValuePair<Rigidbody, Collider>>();

		private static Rigidbody Owner(Collider inCollider)
		{
			for (Transform t = inCollider.transform; t != null; t = t.mParent)
			{
				Rigidbody	body = t.gameObject.GetComponent<Rigidbody>();
				if (body != null)
					return body;
			}
			return null;
		}

		/// <summary>
		/// A collider's box where its rigidbody now is (the transform follows after the step).
		/// </summary>
		private static Bounds BoxOf(Collider inCollider, Rigidbody inBody)
		{
			Bounds	bounds = inCollider.bounds;
			if (inBody != null)
				bounds.center += inBody.mPosition - inBody.transform.position;
			return bounds;
		}

		private static Vector3 Overlap(Bounds a, Bounds b)
		{
			return new Vector3(
				Mathf.Min(a.max.x, b.max.x) - Mathf.Max(a.min.x, b.min.x),
				Mathf.Min(a.max.y, b.max.y) - Mathf.Max(a.min.y, b.min.y),
				Mathf.Min(a.max.z, b.max.z) - Mathf.Max(a.min.z, b.min.z));
		}

		private static int LeastAxis(Vector3 inOverlap)
		{
			if (inOverlap.x <= inOverlap.y && inOverlap.x <= inOverlap.z)
				return 0;
			return inOverlap.y <= inOverlap.z ? 1 : 2;
		}

		private static Collision MakeCollision(Collider inOther, Rigidbody inOtherBody, Vector3 inRelativeVelocity, Vector3 inNormal, Vector3 inPoint)
		{
			ContactPoint	contact = new ContactPoint { point = inPoint, normal = inNormal };
			return new Collision
			{
				gameObject = inOtherBody != null ? inOtherBody.gameObject : inOther.gameObject,
				relativeVelocity = inRelativeVelocity,
				contacts = new ContactPoint[] { contact }
			};
		}

		internal static void Simulate(float inStep)
		{
			List<Rigidbody>		bodies = new List<Rigidbody>();
			List<Collider>		colliders = new List<Collider>();
			Dictionary<Collider, Rigidbody>	owners = new Dictionary<Collider, Rigidbody>();
			foreach (GameObject obj in Engine.sObjects)
			{
				if (!obj.mActive || obj.mDestroyed)
					continue;
				foreach (Component c in obj.mComponents)
				{
					if (c is Rigidbody)
						bodies.Add((Rigidbody)c);
					else if (c is Collider && ((Collider)c).enabled)
					{
						colliders.Add((Collider)c);
						owners[(Collider)c] = Owner((Collider)c);
					}
				}
			}

			foreach (Rigidbody body in bodies)
			{
				if (!body.mSleeping)
				{
					if (body.useGravity)
						body.velocity.y += GRAVITY * inStep;
					body.velocity += body.mForce / body.mass * inStep;
					body.velocity *= Mathf.Clamp01(1 - body.drag * inStep);
					body.mPosition += body.velocity * inStep;
				}
				body.mForce = Vector3.zero;
			}

			// Push-out from still solid colliders, then the messages, body by body.
			HashSet<KeyValuePair<Rigidbody, Collider>>	contacts = new HashSet<KeyValuePair<Rigidbody, Collider>>();
			List<KeyValuePair<Rigidbody, KeyValuePair<string, object>>>	messages = new List<KeyValuePair<Rigidbody, KeyValuePair<string, object>>>();
			foreach (Rigidbody body in bodies)
			{
				foreach (Collider own in colliders)
				{
					if (owners[own] != body || own.isTrigger)
						continue;
					foreach (Collider other in colliders)
					{
						Rigidbody	otherBody = owners[other];
						if (otherBody == body)
							continue;
						Bounds		a = BoxOf(own, body);
						Bounds		b = BoxOf(other, otherBody);
						Vector3		overlap = Overlap(a, b);
						if (overlap.x <= 0 || overlap.y <= 0 || overlap.z <= 0)
							continue;
						KeyValuePair<Rigidbody, Collider>	pair = new KeyValuePair<Rigidbody, Collider>(body, other);
						contacts.Add(pair);
						bool		isNew = !sBodyContacts.Contains(pair);
						if (other.isTrigger)
						{
							if (isNew)
								messages.Add(Message(body, "OnTriggerEnter", other));
							continue;
						}
						int			axis = LeastAxis(overlap);
						Vector3		normal = Vector3.zero;
						normal[axis] = a.center[axis] < b.center[axis] ? -1 : 1;
						Vector3		relative = (otherBody != null ? otherBody.velocity : Vector3.zero) - body.velocity;
						// Only colliders without a rigidbody push the body out. Two rigidbodies
						// pass through each other and send a message only on first touch, unlike
						// Unity, which separates them and sends OnCollisionStay while they touch.
						if (otherBody == null)
						{
							body.mPosition[axis] += normal[axis] * overlap[axis];
							if (body.velocity[axis] * normal[axis] < 0)
								body.velocity[axis] = 0;
						}
						else if (!isNew)
							continue;
						Collision	collision = MakeCollision(other, otherBody, relative, normal, a.center - normal * a.extents[axis]);
						messages.Add(Message(body, isNew ? "OnCollisionEnter" : "OnCollisionStay", collision));
					}
				}
			}
			// No OnCollisionExit or OnTriggerStay is ever sent, and only the rigidbody's object
			// gets messages, unlike Unity, which sends these too and also tells the other
			// collider's object.
			foreach (KeyValuePair<Rigidbody, Collider> old in sBodyContacts)
			{
				if (old.Value.isTrigger && !contacts.Contains(old) && !old.Value.mDestroyed && !old.Key.mDestroyed)
					messages.Add(Message(old.Key, "OnTriggerExit", old.Value));
			}
			sBodyContacts = contacts;

			foreach (Rigidbody body in bodies)
				body.transform.SetPosition(body.mPosition);
			foreach (KeyValuePair<Rigidbody, KeyValuePair<string, object>> m in messages)
			{
				if (!m.Key.mDestroyed)
					m.Key.gameObject.SendMessage(m.Value.Key, m.Value.Value);
			}
		}

		private static KeyValuePair<Rigidbody, KeyValuePair<string, object>> Message(Rigidbody inBody, string inName, object inArgument)
		{
			return new KeyValuePair<Rigidbody, KeyValuePair<string, object>>(inBody, new KeyValuePair<string, object>(inName, inArgument));
		}

		/// <summary>
		/// The nearest solid collider on the mask's layers that the segment enters.
		/// </summary>
		public static bool Linecast(Vector3 inStart, Vector3 inEnd, out RaycastHit outHit, int inLayerMask)
		{
			outHit = new RaycastHit();
			float		best = float.MaxValue;
			Vector3		dir = inEnd - inStart;
			foreach (GameObject obj in Engine.sObjects)
			{
				if (!obj.mActive || ((1 << obj.layer) & inLayerMask) == 0)
					continue;
				foreach (Component c in obj.mComponents)
				{
					Collider	col = c as Collider;
					if (col == null || !col.enabled || col.isTrigger)
						continue;
					Bounds		b = col.bounds;
					float		tMin = 0, tMax = 1;
					int			hitAxis = -1;
					bool		miss = false;
					for (int axis = 0; axis < 3 && !miss; axis++)
					{
						if (Mathf.Abs(dir[axis]) < 1e-7f)
						{
							miss = inStart[axis] < b.min[axis] || inStart[axis] > b.max[axis];
							continue;
						}
						float	t1 = (b.min[axis] - inStart[axis]) / dir[axis];
						float	t2 = (b.max[axis] - inStart[axis]) / dir[axis];
						if (t1 > t2)
						{
							float	swap = t1;
							t1 = t2;
							t2 = swap;
						}
						if (t1 > tMin)
						{
							tMin = t1;
							hitAxis = axis;
						}
						tMax = Mathf.Min(tMax, t2);
						miss = tMin > tMax;
					}
					// A segment that starts inside a box does not hit it.
					if (miss || hitAxis < 0 || tMin >= best)
						continue;
					best = tMin;
					Vector3		normal = Vector3.zero;
					normal[hitAxis] = dir[hitAxis] > 0 ? -1 : 1;
					outHit = new RaycastHit { point = inStart + dir * tMin, normal = normal };
				}
			}
			return best < float.MaxValue;
		}
	}
}
