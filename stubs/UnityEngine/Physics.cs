// A stand-in for the Unity engine: renderers, camera, raycasts and rigid bodies. No renderer and no physics engine.
namespace UnityEngine {

	public class Renderer : Component {
		// the box centred on the object, its scale as size
		public Bounds bounds {
			get { return new Bounds (transform.position, transform.localScale); }
		}
	}

	public struct Bounds {
		public Vector3 center;
		public Vector3 size;

		public Bounds (Vector3 center, Vector3 size) {
			this.center = center;
			this.size = size;
		}

		public Vector3 min {
			get { return center - size * 0.5f; }
		}
	}

	// moved by gravity and its velocity; no rotation, no collisions
	public class Rigidbody : Component {
		public bool isKinematic;
		public float mass = 1f;
		Vector3 velocity;

		public Vector3 position {
			get { return transform.position; }
		}

		/// <summary>
		/// The position is ignored: no torque, unlike Unity.
		/// </summary>
		public void AddForceAtPosition (Vector3 force, Vector3 position) {
			velocity = velocity + force * (Engine.fixedStep / mass);
		}

		void FixedUpdate () {
			if (!isKinematic) {
				velocity = velocity + new Vector3 (0f, -9.81f, 0f) * Engine.fixedStep;
				transform.position = transform.position + velocity * Engine.fixedStep;
			}
		}
	}

	// orthographic: a screen of width × height cells, one world unit a cell
	public class Camera : Component {
		public static Camera main;
		public int width;
		public int height;

		public Ray ScreenPointToRay (Vector3 position) {
			Quaternion r = transform.rotation;
			Vector3 offset = new Vector3 (position.x - width / 2f, position.y - height / 2f, 0f);
			return new Ray (transform.position + r * offset, r * new Vector3 (0f, 0f, 1f));
		}
	}

	public struct Ray {
		public Vector3 origin;
		public Vector3 direction;

		public Ray (Vector3 origin, Vector3 direction) {
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit {
		public Vector3 point;
		public Transform transform;
	}

	public static class Physics {
		// the nearest hit with the bounds of the active objects that have a Renderer
		public static bool Raycast (Ray ray, out RaycastHit hit, float maxDistance) {
			hit = new RaycastHit ();
			foreach (var o in GameObject.scene) {
				var r = o.GetComponent<Renderer> ();
				if (!o.activeSelf || r == null) {
					continue;
				}
				Bounds b = r.bounds;
				Vector3 min = b.min, max = min + b.size;
				float near = 0f, far = maxDistance;
				if (Slab (ray.origin.x, ray.direction.x, min.x, max.x, ref near, ref far)
				    && Slab (ray.origin.y, ray.direction.y, min.y, max.y, ref near, ref far)
				    && Slab (ray.origin.z, ray.direction.z, min.z, max.z, ref near, ref far)) {
					maxDistance = near;
					hit.point = ray.origin + ray.direction * near;
					hit.transform = o.transform;
				}
			}
			return hit.transform != null;
		}

		// narrows [near, far] to where the ray is between min and max on one axis
		static bool Slab (float origin, float direction, float min, float max, ref float near, ref float far) {
			float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
			near = System.Math.Max (near, System.Math.Min (t1, t2));
			far = System.Math.Min (far, System.Math.Max (t1, t2));
			return near <= far;
		}
	}
}
