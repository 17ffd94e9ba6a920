// A stand-in for the Unity engine: its objects, scripts, frames and input, only as the game's scripts use them.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public string name;
		bool destroyed;

		// false when null or destroyed
		public static implicit operator bool (Object o) {
			return o != null && !o.destroyed;
		}

		// copies the object and its components
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			var source = (GameObject)original;
			// The copy starts active whatever the source's state, unlike Unity, where an instance
			// keeps the original's active state.
			var copy = new GameObject (source.name);
			copy.components.Clear ();
			foreach (var c in source.components) {
				// MemberwiseClone is shallow, so a cloned MonoBehaviour shares the original's
				// coroutine list and keeps its started flag. A clone of a started script therefore
				// never gets Start here, while Unity gives each new instance its own Start.
				var clone = (Component)c.MemberwiseClone ();
				clone.gameObject = copy;
				copy.components.Add (clone);
			}
			copy.transform = copy.GetComponent<Transform> ();
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		public static void Destroy (Object o) {
			// The object is removed at once here, while Unity delays destruction until after the
			// current frame's update loop.
			o.destroyed = true;
			GameObject.scene.Remove (o as GameObject);
		}
	}

	public class GameObject : Object {
		// the scene: every object made and not destroyed
		public static readonly List<GameObject> scene = new List<GameObject> ();
		internal readonly List<Component> components = new List<Component> ();
		public Transform transform;
		public bool activeSelf { get; private set; }

		public GameObject (string name) {
			this.name = name;
			activeSelf = true;
			transform = AddComponent<Transform> ();
			scene.Add (this);
		}

		public T AddComponent<T> () where T : Component, new () {
			var c = new T ();
			c.gameObject = this;
			components.Add (c);
			return c;
		}

		public T GetComponent<T> () {
			foreach (var c in components) {
				if (c is T) {
					return (T)(object)c;
				}
			}
			return default (T);
		}

		public void SetActive (bool value) {
			// This only sets a flag and sends no OnEnable or OnDisable, unlike Unity.
			activeSelf = value;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public T GetComponent<T> () {
			return gameObject.GetComponent<T> ();
		}
	}

	// no hierarchy: local and world are the same
	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3 (1f, 1f, 1f);

		public Vector3 localPosition {
			get { return position; }
			set { position = value; }
		}

		public Quaternion localRotation {
			get { return rotation; }
			set { rotation = value; }
		}
	}

	public class MonoBehaviour : Component {
		class Routine {
			public IEnumerator body;
			public int frame;
			public float time;
			public bool invoked;
		}

		readonly List<Routine> routines = new List<Routine> ();
		internal bool started;

		public static void print (object message) {
			System.Console.WriteLine (message);
		}

		public void StartCoroutine (IEnumerator routine) {
			Resume (new Routine { body = routine });
		}

		public void StopAllCoroutines () {
			routines.RemoveAll (r => !r.invoked);
		}

		public void Invoke (string methodName, float time) {
			routines.Add (new Routine { body = Call (methodName), frame = Engine.frame, time = Time.time + time, invoked = true });
		}

		IEnumerator Call (string methodName) {
			Engine.Call (this, methodName);
			yield break;
		}

		// runs the routine to its next yield
		void Resume (Routine r) {
			if (!r.body.MoveNext ()) {
				return;
			}
			var wait = r.body.Current as WaitForSeconds;
			r.frame = Engine.frame;
			r.time = Time.time + (wait == null ? 0f : wait.seconds);
			routines.Add (r);
		}

		// the engine resumes, once a frame, the routines whose wait is over
		internal void RunRoutines () {
			foreach (var r in routines.ToArray ()) {
				if (r.frame < Engine.frame && r.time <= Time.time) {
					routines.Remove (r);
					Resume (r);
				}
			}
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	public class WaitForEndOfFrame {
	}

	// the player loop: the host steps it once a frame
	public static class Engine {
		internal const float fixedStep = 0.02f;
		internal static int frame;
		static float fixedTime;

		public static void Step (float seconds) {
			frame++;
			Time.deltaTime = seconds;
			Time.time += seconds;
			Input.NextFrame ();
			for (fixedTime += seconds; fixedTime >= fixedStep; fixedTime -= fixedStep) {
				Send ("FixedUpdate");
			}
			Send ("Update");
			Send ("RunRoutines");
		}

		// calls the method on every component of the active objects, Start first
		static void Send (string message) {
			foreach (var o in GameObject.scene.ToArray ()) {
				if (!o.activeSelf) {
					continue;
				}
				foreach (var c in o.components.ToArray ()) {
					var b = c as MonoBehaviour;
					if (b != null && !b.started) {
						b.started = true;
						// Start is the only setup message this stub sends, and Awake and OnEnable
						// are never called, unlike Unity.
						Call (b, "Start");
					}
					Call (c, message);
				}
			}
		}

		internal static void Call (object target, string method) {
			var m = target.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null) {
				m.Invoke (target, null);
			}
		}
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
		internal static float time;
	}

	public enum KeyCode {
		Escape = 27
	}

	public static class Input {
		static HashSet<object> pressed = new HashSet<object> (), down = new HashSet<object> ();
		// in screen cells
		public static Vector3 mousePosition;

		// the host presses a key or a mouse button: it reads as down for the next frame
		public static void Press (object keyOrButton) {
			pressed.Add (keyOrButton);
		}

		internal static void NextFrame () {
			down = pressed;
			pressed = new HashSet<object> ();
		}

		public static bool GetKeyDown (KeyCode key) {
			return down.Contains (key);
		}

		public static bool GetMouseButtonDown (int button) {
			return down.Contains (button);
		}
	}
}
