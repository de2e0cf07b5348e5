using System;
using System.Globalization;
using System.Linq;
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

	/// <summary>
	/// Runs one command line; a line it can't read prints what it expects.
	/// </summary>
	public static void Execute (string line) {
		string[] words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return;
		}
		float[] numbers = new float[words.Length - 1];
		bool read = Enumerable.Range (1, numbers.Length).All (i => float.TryParse (words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i - 1]));
		switch (words[0]) {
		case "show":
			Show ();
			break;
		case "tap":
			if (read && numbers.Length == 2) {
				Engine.Tap (new Vector2 (numbers[0], numbers[1]));
			} else {
				Console.WriteLine ("tap takes a world point: tap X Y");
			}
			break;
		case "wait":
			if (read && numbers.Length == 1) {
				Engine.Run (numbers[0]);
			} else {
				Console.WriteLine ("wait takes seconds: wait S");
			}
			break;
		case "back":
			Engine.Press (KeyCode.Escape);
			break;
		default:
			Click (string.Join (" ", words));
			break;
		}
	}

	/// <summary>
	/// Clicks a shown button whose OnClick runs that command, then runs a frame.
	/// </summary>
	static void Click (string command) {
		Scenes.OnClick click = Scenes.OnClicks.FirstOrDefault (c => c.command == command && c.Shown);
		if (click != null) {
			click.Click ();
			Engine.Step ();
		} else if (Scenes.OnClicks.Any (c => c.command == command)) {
			Console.WriteLine ("No shown button does " + command);
		} else {
			Console.WriteLine ("Commands: show, tap X Y, wait S, back, or a shown button: " + ShownCommands ());
		}
	}

	static string ShownCommands () {
		return string.Join (", ", Scenes.OnClicks.Where (c => c.Shown).Select (c => c.command).Distinct ());
	}

	static void Show () {
		Console.WriteLine ("scene: " + Engine.SceneName);
		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text> ()) {
			Console.WriteLine ("  " + text.name + ": " + text.text);
		}
		foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button> ()) {
			Console.WriteLine ("  " + button.name + (button.interactable ? " (interactable)" : " (not interactable)"));
		}
		Console.WriteLine ("  buttons: " + ShownCommands ());
		foreach (VehicleController vehicle in UnityEngine.Object.FindObjectsOfType<VehicleController> ()) {
			Console.WriteLine ("  vehicle " + vehicle.name + " (sprite " + vehicle.GetComponent<SpriteRenderer> ().sprite.name + ") at " + (Vector2)vehicle.transform.position);
		}
		foreach (PedestrianController pedestrian in UnityEngine.Object.FindObjectsOfType<PedestrianController> ()) {
			Console.WriteLine ("  pedestrian " + pedestrian.name + " at " + (Vector2)pedestrian.transform.position);
		}
	}
}
