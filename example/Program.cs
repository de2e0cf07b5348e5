using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: starts the game at its first scene and runs the player's commands from
/// standard input, one a line.
/// </summary>
public static class Program {

	public static void Main () {
		Scenes.Register ();
		Engine.LoadScene ("help");
		Engine.Step ();
		string line;
		while (!Engine.QuitCalled && (line = Console.ReadLine ()) != null) {
			Execute (line.Trim ());
		}
	}

	static void Execute (string line) {
		string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return;
		}
		float[] numbers = words.Skip (1).Select (w => float.Parse (w, CultureInfo.InvariantCulture)).ToArray ();
		switch (words[0]) {
		case "show":
			Show ();
			break;
		case "tap":
			Engine.Tap (new Vector2 (numbers[0], numbers[1]));
			break;
		case "wait":
			Engine.Run (numbers[0]);
			break;
		case "back":
			Engine.Press (KeyCode.Escape);
			break;
		default:
			Call (words[0], numbers.Select (n => (object)(int)n).ToArray ());
			break;
		}
	}

	/// <summary>
	/// Calls that public method on the scene's scripts, as a UI button's OnClick does, then runs a
	/// frame.
	/// </summary>
	static void Call (string name, object[] arguments) {
		bool found = false;
		foreach (MonoBehaviour script in UnityEngine.Object.FindObjectsOfType<MonoBehaviour> ()) {
			MethodInfo method = script.GetType ().GetMethod (name, BindingFlags.Instance | BindingFlags.Public);
			if (method != null && method.GetParameters ().Length == arguments.Length) {
				method.Invoke (script, arguments);
				found = true;
			}
		}
		if (!found) {
			Console.WriteLine ("No script in this scene has " + name + " taking " + arguments.Length + " number(s)");
			return;
		}
		Engine.Step ();
	}

	static void Show () {
		Console.WriteLine ("scene: " + Engine.SceneName);
		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text> ()) {
			Console.WriteLine ("  " + text.name + ": " + text.text);
		}
		foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button> ()) {
			Console.WriteLine ("  " + button.name + (button.interactable ? " (interactable)" : " (not interactable)"));
		}
		foreach (VehicleController vehicle in UnityEngine.Object.FindObjectsOfType<VehicleController> ()) {
			Console.WriteLine ("  vehicle " + vehicle.name + " (sprite " + vehicle.GetComponent<SpriteRenderer> ().sprite.name + ") at " + (Vector2)vehicle.transform.position);
		}
		foreach (PedestrianController pedestrian in UnityEngine.Object.FindObjectsOfType<PedestrianController> ()) {
			Console.WriteLine ("  pedestrian " + pedestrian.name + " at " + (Vector2)pedestrian.transform.position);
		}
	}
}
