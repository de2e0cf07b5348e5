// Stand-in for the Unity engine's runtime services that the game's scripts call: Time, Input,
// Screen and Camera, Resources, PlayerPrefs, Application, Debug, audio, sprites and the Animator.
// There is no window, renderer or sound device here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {

	public static class Time {
		public static float time;
		public static float deltaTime;
		public static float timeScale = 1;
	}

	public enum KeyCode { Escape }

	public struct Touch {
		public Vector2 position;
	}

	/// <summary>
	/// Set by the host for one frame.
	/// </summary>
	public static class Input {
		public static Vector3 mousePosition;
		internal static bool fire1;
		internal static KeyCode? keyDown;

		public static int touchCount { get { return 0; } }

		public static Touch GetTouch (int index) { return new Touch { position = mousePosition }; }

		public static bool GetButton (string buttonName) { return buttonName == "Fire1" && fire1; }

		public static bool GetKeyDown (KeyCode key) { return keyDown == key; }
	}

	public static class GUIUtility {
		public static int hotControl { get { return 0; } }
	}

	public class Event {
		public static Event current { get { return null; } }

		public void Use () { }
	}

	public static class Screen {
		public static int width { get { return 800; } }
		public static int height { get { return 480; } }
	}

	/// <summary>
	/// An orthographic camera looking at its own x and y.
	/// </summary>
	public class Camera : Behaviour {
		public float orthographicSize = 5;

		public float aspect { get { return Screen.width / (float)Screen.height; } }

		public Vector3 ScreenToWorldPoint (Vector3 position) {
			Vector3 center = transform.position;
			return new Vector3 (center.x + (position.x / Screen.width - 0.5f) * 2 * aspect * orthographicSize,
				center.y + (position.y / Screen.height - 0.5f) * 2 * orthographicSize, center.z + position.z);
		}

		internal Vector3 WorldToScreenPoint (Vector3 position) {
			Vector3 center = transform.position;
			return new Vector3 (((position.x - center.x) / (2 * aspect * orthographicSize) + 0.5f) * Screen.width,
				((position.y - center.y) / (2 * orthographicSize) + 0.5f) * Screen.height, position.z - center.z);
		}
	}

	public class TextAsset : Object {
		public string text { get; internal set; }
	}

	/// <summary>
	/// Art is a blank placeholder: a sprite is only its name.
	/// </summary>
	public class Sprite : Object {
	}

	public class SpriteRenderer : Component {
		public Sprite sprite;
	}

	public class GUIText : Behaviour {
	}

	/// <summary>
	/// Plays one clip of the given length; at its end it sends the clip's end event, where there is
	/// one, to the object's scripts.
	/// </summary>
	public class Animator : Behaviour {
		public float clipLength = 1;
		public string endEvent;
		float played;

		void Update () {
			played += Time.deltaTime;
			if (endEvent != null && played >= clipLength) {
				gameObject.SendMessage (endEvent);
				endEvent = null;
			}
		}
	}

	/// <summary>
	/// No sound device here: playing does nothing.
	/// </summary>
	public class AudioSource : Behaviour {
		public void Play () { }
	}

	public static class AudioListener {
		public static float volume = 1;
	}

	/// <summary>
	/// Text assets from Resources/ beside the assembly (.json or .txt), placeholder sprites where a
	/// .png is there, and the prefabs the host registered.
	/// </summary>
	public static class Resources {
		static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite> ();

		public static Object Load (string path) {
			GameObject prefab;
			if (Engine.prefabs.TryGetValue (path, out prefab)) {
				return prefab;
			}
			string file = Path.Combine (AppContext.BaseDirectory, "Resources", path);
			string name = Path.GetFileName (path);
			foreach (string extension in new[] { ".json", ".txt" }) {
				if (path.Length > 0 && File.Exists (file + extension)) {
					return new TextAsset { name = name, text = File.ReadAllText (file + extension) };
				}
			}
			if (path.Length > 0 && File.Exists (file + ".png")) {
				if (!sprites.ContainsKey (path)) {
					sprites[path] = new Sprite { name = name };
				}
				return sprites[path];
			}
			return null;
		}

		public static T Load<T> (string path) where T : Object { return Load (path) as T; }

		public static Object[] FindObjectsOfTypeAll (Type type) {
			return Engine.objects.SelectMany (o => o.components).Cast<Object> ().Concat (Engine.objects)
				.Concat (sprites.Values).Where (type.IsInstanceOfType).ToArray ();
		}
	}

	/// <summary>
	/// Kept in memory for the run.
	/// </summary>
	public static class PlayerPrefs {
		static readonly Dictionary<string, object> values = new Dictionary<string, object> ();

		public static int GetInt (string key, int defaultValue = 0) {
			object value;
			return values.TryGetValue (key, out value) && value is int ? (int)value : defaultValue;
		}

		public static float GetFloat (string key, float defaultValue = 0) {
			object value;
			return values.TryGetValue (key, out value) && value is float ? (float)value : defaultValue;
		}

		public static void SetInt (string key, int value) { values[key] = value; }

		public static void SetFloat (string key, float value) { values[key] = value; }

		public static void DeleteAll () { values.Clear (); }
	}

	public static class Application {

		/// <summary>
		/// The scene is swapped at the end of the frame.
		/// </summary>
		public static void LoadLevel (string name) { Engine.pendingScene = name; }

		/// <summary>
		/// No browser here: the address is printed.
		/// </summary>
		public static void OpenURL (string url) { Console.WriteLine ("OpenURL " + url); }

		public static void Quit () { Engine.QuitCalled = true; }
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine (message); }
	}
}
