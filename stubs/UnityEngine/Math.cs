// Stand-in for the Unity engine's math types (Vector2, Vector3, Quaternion, Bounds, Mathf, Random,
// Color): a 2D game, so a Quaternion holds only its angle about z.
using System;

namespace UnityEngine {

	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y) { this.x = x; this.y = y; }

		public float magnitude { get { return Mathf.Sqrt (x * x + y * y); } }
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? new Vector2 (x / m, y / m) : new Vector2 (0, 0); } }

		public static float Distance (Vector2 a, Vector2 b) { return (a - b).magnitude; }
		public static float Dot (Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }

		public static Vector2 operator + (Vector2 a, Vector2 b) { return new Vector2 (a.x + b.x, a.y + b.y); }
		public static Vector2 operator - (Vector2 a, Vector2 b) { return new Vector2 (a.x - b.x, a.y - b.y); }
		public static Vector2 operator * (Vector2 a, float d) { return new Vector2 (a.x * d, a.y * d); }
		public static implicit operator Vector3 (Vector2 v) { return new Vector3 (v.x, v.y, 0); }
		public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }

		public override string ToString () { return string.Format ("({0:F1}, {1:F1})", x, y); }
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3 (float x, float y) : this (x, y, 0) { }

		public float magnitude { get { return Mathf.Sqrt (x * x + y * y + z * z); } }

		public void Normalize () {
			float m = magnitude;
			this = m > 1e-5f ? new Vector3 (x / m, y / m, z / m) : new Vector3 (0, 0, 0);
		}

		public static float Distance (Vector3 a, Vector3 b) { return (a - b).magnitude; }

		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) {
			t = Mathf.Clamp01 (t);
			return a + (b - a) * t;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }

		public override string ToString () { return string.Format ("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Quaternion {
		float angle;

		public static Quaternion identity { get { return new Quaternion (); } }

		public Vector3 eulerAngles { get { return new Vector3 (0, 0, Mathf.Repeat (angle, 360)); } }

		/// <summary>
		/// Only z is kept, and x and y are ignored in this stub, unlike Unity, whose Euler turns
		/// about all three axes.
		/// </summary>
		public static Quaternion Euler (float x, float y, float z) { return new Quaternion { angle = Mathf.Repeat (z, 360) }; }

		/// <summary>
		/// Turns from a toward b the short way round, by the fraction t.
		/// </summary>
		public static Quaternion Slerp (Quaternion a, Quaternion b, float t) {
			float delta = Mathf.Repeat (b.angle - a.angle + 180, 360) - 180;
			return Euler (0, 0, a.angle + delta * Mathf.Clamp01 (t));
		}

		public static Quaternion operator * (Quaternion a, Quaternion b) { return Euler (0, 0, a.angle + b.angle); }

		public static Vector3 operator * (Quaternion q, Vector3 v) {
			float rad = q.angle * Mathf.Deg2Rad, cos = (float)Math.Cos (rad), sin = (float)Math.Sin (rad);
			return new Vector3 (v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
		}

		public static Quaternion Inverse (Quaternion q) { return Euler (0, 0, -q.angle); }
	}

	public struct Bounds {
		public Vector3 center, extents;

		public Bounds (Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		/// <summary>
		/// Only x and y are compared in this stub. Unity's Intersects also needs the boxes to
		/// overlap in z.
		/// </summary>
		public bool Intersects (Bounds other) {
			return min.x <= other.max.x && max.x >= other.min.x && min.y <= other.max.y && max.y >= other.min.y;
		}
	}

	public struct Color {
		/// <summary>
		/// This stub has no alpha channel. Unity's Color also has a, which its three-argument
		/// constructor sets to 1.
		/// </summary>
		public float r, g, b;

		public Color (float r, float g, float b) { this.r = r; this.g = g; this.b = b; }
	}

	public static class Mathf {
		public const float Rad2Deg = (float)(180 / Math.PI);
		public const float Deg2Rad = (float)(Math.PI / 180);

		public static float Abs (float f) { return Math.Abs (f); }
		public static float Max (float a, float b) { return Math.Max (a, b); }
		public static float Sqrt (float f) { return (float)Math.Sqrt (f); }
		public static float Atan2 (float y, float x) { return (float)Math.Atan2 (y, x); }
		public static float Round (float f) { return (float)Math.Round (f, MidpointRounding.ToEven); }
		public static int FloorToInt (float f) { return (int)Math.Floor (f); }
		public static float Clamp01 (float f) { return f < 0 ? 0 : f > 1 ? 1 : f; }
		public static float Repeat (float t, float length) { return t - (float)Math.Floor (t / length) * length; }
	}

	public static class Random {
		static System.Random random = new System.Random ();

		public static void InitState (int seed) { random = new System.Random (seed); }

		/// <summary>
		/// As Unity's: the int form leaves out max.
		/// </summary>
		public static int Range (int min, int max) { return max <= min ? min : random.Next (min, max); }
	}
}
