// A stand-in for the Unity engine: vectors, rotations and random numbers.
using N = System.Numerics;

namespace UnityEngine {

	public struct Vector2 {
		public float x;
		public float y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3 {
		public static readonly Vector3 right = new Vector3 (1f, 0f, 0f);
		public float x;
		public float y;
		public float z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) {
			return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator - (Vector3 a, Vector3 b) {
			return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator * (Vector3 a, float d) {
			return new Vector3 (a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) {
			return a + (b - a) * Mathf.Clamp01 (t);
		}
	}

	public struct Quaternion {
		N.Quaternion q;

		Quaternion (N.Quaternion q) {
			this.q = q;
		}

		public static Quaternion identity {
			get { return new Quaternion (N.Quaternion.Identity); }
		}

		public static Quaternion AngleAxis (float angle, Vector3 axis) {
			return new Quaternion (N.Quaternion.CreateFromAxisAngle (new N.Vector3 (axis.x, axis.y, axis.z), angle * Mathf.PI / 180f));
		}

		public static Quaternion Slerp (Quaternion a, Quaternion b, float t) {
			return new Quaternion (N.Quaternion.Slerp (a.q, b.q, Mathf.Clamp01 (t)));
		}

		public static Vector3 operator * (Quaternion rotation, Vector3 point) {
			var v = N.Vector3.Transform (new N.Vector3 (point.x, point.y, point.z), rotation.q);
			return new Vector3 (v.X, v.Y, v.Z);
		}
	}

	public static class Mathf {
		public const float PI = (float)System.Math.PI;

		public static float Sin (float f) {
			return (float)System.Math.Sin (f);
		}

		/// <summary>
		/// Unlike Unity, where Mathf.Clamp01 is public, this stub makes it internal, so only this
		/// assembly can call it.
		/// </summary>
		internal static float Clamp01 (float t) {
			return System.Math.Min (System.Math.Max (t, 0f), 1f);
		}
	}

	public static class Random {
		static readonly System.Random random = new System.Random ();

		public static int Range (int min, int max) {
			return random.Next (min, max);
		}

		public static Vector2 insideUnitCircle {
			get {
				double angle = random.NextDouble () * 2 * System.Math.PI, radius = System.Math.Sqrt (random.NextDouble ());
				return new Vector2 ((float)(radius * System.Math.Cos (angle)), (float)(radius * System.Math.Sin (angle)));
			}
		}
	}

	public class SerializeField : System.Attribute {
	}
}
