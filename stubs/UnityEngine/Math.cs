// Stand-in for the Unity engine (3.x API): the math types that the scripts use.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float inX, float inY) { x = inX; y = inY; }

		public static implicit operator Vector2(Vector3 inV) { return new Vector2(inV.x, inV.y); }
		public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ")"; }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float inX, float inY, float inZ) { x = inX; y = inY; z = inZ; }
		public Vector3(float inX, float inY) { x = inX; y = inY; z = 0; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
		public Vector3 normalized
		{
			get
			{
				float	mag = magnitude;
				return mag > 1e-5f ? this / mag : zero;
			}
		}

		public float this[int inIndex]
		{
			// Any index other than 0 or 1 reads and writes z here; Unity throws
			// IndexOutOfRangeException for an index outside 0 to 2.
			get { return inIndex == 0 ? x : (inIndex == 1 ? y : z); }
			set { if (inIndex == 0) x = value; else if (inIndex == 1) y = value; else z = value; }
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals(object inOther) { return inOther is Vector3 && this == (Vector3)inOther; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return a + (b - a) * t;
		}

		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ")"; }
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float inX, float inY, float inZ, float inW) { x = inX; y = inY; z = inZ; w = inW; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		private static Quaternion AxisAngle(Vector3 inAxis, float inDegrees)
		{
			float	half = inDegrees * Mathf.Deg2Rad * 0.5f;
			float	s = (float)Math.Sin(half);
			return new Quaternion(inAxis.x * s, inAxis.y * s, inAxis.z * s, (float)Math.Cos(half));
		}

		/// <summary>
		/// Rotates z degrees around z, then x around x, then y around y, as the engine does.
		/// </summary>
		public static Quaternion Euler(float inX, float inY, float inZ)
		{
			return AxisAngle(Vector3.up, inY) * AxisAngle(Vector3.right, inX) * AxisAngle(Vector3.forward, inZ);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3		u = new Vector3(q.x, q.y, q.z);
			Vector3		t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}

		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float	cos = Dot(a, b);
			if (cos < 0)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				cos = -cos;
			}
			float	wa = 1 - t, wb = t;
			if (cos < 0.9995f)
			{
				double	angle = Math.Acos(cos);
				double	sin = Math.Sin(angle);
				wa = (float)(Math.Sin((1 - t) * angle) / sin);
				wb = (float)(Math.Sin(t * angle) / sin);
			}
			Quaternion	r = new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
			float		len = (float)Math.Sqrt(Dot(r, r));
			return new Quaternion(r.x / len, r.y / len, r.z / len, r.w / len);
		}

		/// <summary>
		/// The rotation whose forward (z) is inForward and whose up lies in the plane of inUp.
		/// </summary>
		public static Quaternion LookRotation(Vector3 inForward, Vector3 inUp)
		{
			Vector3		f = inForward.normalized;
			Vector3		r = Vector3.Cross(inUp, f).normalized;
			if (r.sqrMagnitude < 1e-6f)
				return identity;
			Vector3		u = Vector3.Cross(f, r);
			float		trace = r.x + u.y + f.z;
			Quaternion	q;
			if (trace > 0)
			{
				float	s = (float)Math.Sqrt(trace + 1) * 2;
				q = new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4);
			}
			else if (r.x > u.y && r.x > f.z)
			{
				float	s = (float)Math.Sqrt(1 + r.x - u.y - f.z) * 2;
				q = new Quaternion(s / 4, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			}
			else if (u.y > f.z)
			{
				float	s = (float)Math.Sqrt(1 + u.y - r.x - f.z) * 2;
				q = new Quaternion((u.x + r.y) / s, s / 4, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			else
			{
				float	s = (float)Math.Sqrt(1 + f.z - r.x - u.y) * 2;
				q = new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, s / 4, (r.y - u.x) / s);
			}
			return q;
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float inR, float inG, float inB, float inA) { r = inR; g = inG; b = inB; a = inA; }
		public Color(float inR, float inG, float inB) : this(inR, inG, inB, 1) { }

		public static Color white { get { return new Color(1, 1, 1, 1); } }

		public static bool operator ==(Color a, Color b) { return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a; }
		public static bool operator !=(Color a, Color b) { return !(a == b); }
		public override bool Equals(object inOther) { return inOther is Color && this == (Color)inOther; }
		public override int GetHashCode() { return r.GetHashCode() ^ g.GetHashCode() ^ b.GetHashCode() ^ a.GetHashCode(); }
		/// <summary>
		/// Components are printed with default float formatting here; Unity's Color.ToString
		/// formats each one with three decimals.
		/// </summary>
		public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 inCenter, Vector3 inSize) { center = inCenter; size = inSize; }

		public Vector3 extents { get { return size * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
		public static float Clamp01(float f) { return Clamp(f, 0, 1); }

		public static float Clamp(float f, float inMin, float inMax)
		{
			return f < inMin ? inMin : (f > inMax ? inMax : f);
		}
	}

	/// <summary>
	/// Seeded through seed, so that runs and tests repeat.
	/// </summary>
	public static class Random
	{
		/// <summary>
		/// The generator starts from seed 0, so every run gives the same sequence unless seed is
		/// set; Unity seeds its generator differently on each run.
		/// </summary>
		private static System.Random	sRandom = new System.Random(0);

		public static int seed { set { sRandom = new System.Random(value); } }

		public static float Range(float inMin, float inMax)
		{
			// The result is in [inMin, inMax) here, since NextDouble never returns 1; Unity's
			// float Range can also return inMax.
			return inMin + (float)sRandom.NextDouble() * (inMax - inMin);
		}

		public static int Range(int inMin, int inMax)
		{
			return inMax <= inMin ? inMin : sRandom.Next(inMin, inMax);
		}
	}
}
