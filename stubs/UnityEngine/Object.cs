// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform, as the game's scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		/// <summary>
		/// As in Unity, the object goes at the end of the frame, and a destroyed object equals null.
		/// </summary>
		public static void Destroy (Object obj) {
			if (obj != null) {
				Engine.destroyQueue.Add (obj);
			}
		}

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			// The cast makes any original that is not a GameObject throw here, while Unity also
			// clones a single component and returns that clone.
			GameObject copy = Engine.Copy ((GameObject)original, null);
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Engine.AwakeAll ();
			return copy;
		}

		/// <summary>
		/// The components of that type on active objects of the loaded scene.
		/// </summary>
		public static T[] FindObjectsOfType<T> () where T : Component {
			return Engine.Live (false).OfType<T> ().ToArray ();
		}

		public static bool operator == (Object a, Object b) {
			bool aNull = ReferenceEquals (a, null) || a.destroyed, bNull = ReferenceEquals (b, null) || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b) { return !(a == b); }

		public override bool Equals (object other) { return base.Equals (other); }

		public override int GetHashCode () { return base.GetHashCode (); }
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component> ();
		internal bool active = true;
		public int layer;

		public Transform transform { get; private set; }

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform> ();
			Engine.objects.Add (this);
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// This only sets the flag. Unlike Unity, no OnEnable or OnDisable reaches the object's
		/// scripts.
		/// </summary>
		public void SetActive (bool value) { active = value; }

		public T AddComponent<T> () where T : Component, new() {
			T component = new T ();
			component.gameObject = this;
			components.Add (component);
			return component;
		}

		public T GetComponent<T> () where T : class { return GetComponent (typeof (T)) as T; }

		public Component GetComponent (Type type) { return components.FirstOrDefault (type.IsInstanceOfType); }

		public Component GetComponentInParent (Type type) {
			for (Transform t = transform; t != null; t = t.parent) {
				Component found = t.gameObject.GetComponent (type);
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Calls the method of that name on every script of this object, as Unity does.
		/// </summary>
		public void SendMessage (string methodName) { Engine.Send (this, methodName); }

		/// <summary>
		/// Only active objects of the loaded scene are found.
		/// </summary>
		public static GameObject Find (string name) {
			// This compares the whole name, so a "/" path matches only an object with that exact
			// name, while Unity's Find walks the hierarchy by path.
			return Engine.objects.FirstOrDefault (o => !o.destroyed && o.name == name && o.activeInHierarchy);
		}
	}

	public class Component : Object {
		internal bool awoken, started;

		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T> () where T : class { return gameObject.GetComponent<T> (); }
		public Component GetComponent (Type type) { return gameObject.GetComponent (type); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {

		public static void print (object message) { Debug.Log (message); }

		public Coroutine StartCoroutine (string methodName) {
			MethodInfo method = GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return StartCoroutine ((IEnumerator)method.Invoke (this, null));
		}

		/// <summary>
		/// Runs the routine at once up to its first yield, then on later frames after Update.
		/// </summary>
		public Coroutine StartCoroutine (IEnumerator routine) {
			Coroutine coroutine = new Coroutine { owner = this, routine = routine };
			if (coroutine.Advance ()) {
				Engine.coroutines.Add (coroutine);
			}
			return coroutine;
		}
	}

	public class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		float resumeTime;
		int resumeFrame;

		internal bool Ready { get { return Engine.frameCount >= resumeFrame && Time.time >= resumeTime - 1e-4f; } }

		internal bool Advance () {
			if (!routine.MoveNext ()) {
				return false;
			}
			WaitForSeconds wait = routine.Current as WaitForSeconds;
			resumeTime = wait != null ? Time.time + wait.seconds : 0;
			resumeFrame = Engine.frameCount + 1;
			return true;
		}
	}

	public class WaitForSeconds {
		internal readonly float seconds;

		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class Transform : Component {
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform> ();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3 (1, 1, 1);

		public Transform parent {
			get { return parentTransform; }
			// localPosition and localRotation are kept, so the world placement shifts to follow
			// the new parent; Unity's parent setter keeps the world placement instead.
			set {
				if (parentTransform != null) {
					parentTransform.children.Remove (this);
				}
				parentTransform = value;
				if (value != null) {
					value.children.Add (this);
				}
			}
		}

		public Transform GetChild (int index) { return children[index]; }

		public Transform FindChild (string name) { return children.FirstOrDefault (c => c.name == name); }

		public Vector3 position {
			get { return parent == null ? localPosition : parent.TransformPoint (localPosition); }
			set { localPosition = parent == null ? value : parent.InverseTransformPoint (value); }
		}

		public Quaternion rotation {
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse (parent.rotation) * value; }
		}

		/// <summary>
		/// Both euler setters keep only z and drop x and y, which Unity keeps.
		/// </summary>
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler (0, 0, value.z); } }

		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler (0, 0, value.z); } }

		public Vector3 TransformPoint (Vector3 point) {
			Vector3 scaled = new Vector3 (point.x * localScale.x, point.y * localScale.y, point.z * localScale.z);
			Vector3 inParent = localRotation * scaled + localPosition;
			return parent == null ? inParent : parent.TransformPoint (inParent);
		}

		public Vector3 InverseTransformPoint (Vector3 point) {
			Vector3 inParent = parent == null ? point : parent.InverseTransformPoint (point);
			Vector3 local = Quaternion.Inverse (localRotation) * (inParent - localPosition);
			return new Vector3 (local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
		}
	}
}
