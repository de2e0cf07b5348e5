using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// The engine stand-in is static: each test starts from an empty scene and cleared PlayerPrefs.
/// </summary>
public abstract class Fresh {

	protected Fresh () {
		Engine.Scenes["empty"] = () => { };
		Engine.LoadScene ("empty");
		Scenes.Register ();
		PlayerPrefs.DeleteAll ();
		Time.timeScale = 1;
		Engine.QuitCalled = false;
		AudioListener.volume = 1;
		SoomlaStore.MarketPays = false;
		GooglePlayGames.PlayGamesPlatform.RefusesSignIn = false;
		UnityEngine.Random.InitState (7);
	}

	protected static void Load (string scene, System.Action build) {
		Engine.Scenes[scene] = build;
		Engine.LoadScene (scene);
		Engine.Step ();
	}

	protected static T Find<T> (string name) where T : class {
		return GameObject.Find (name).GetComponent<T> ();
	}

	/// <summary>
	/// The text of a label, shown or hidden.
	/// </summary>
	protected static string TextOf (string name) {
		return ((Text)System.Array.Find (Resources.FindObjectsOfTypeAll (typeof (Text)), t => t.name == name)).text;
	}

	/// <summary>
	/// What the action prints to the console.
	/// </summary>
	protected static string Printed (System.Action action) {
		System.IO.StringWriter output = new System.IO.StringWriter ();
		System.IO.TextWriter console = System.Console.Out;
		System.Console.SetOut (output);
		try {
			action ();
		} finally {
			System.Console.SetOut (console);
		}
		return output.ToString ();
	}

	protected static bool IsActive (string name) { return GameObject.Find (name) != null; }

	protected static LoadLevels Menu () {
		Engine.LoadScene ("levelMenu");
		Engine.Step ();
		return Object.FindObjectsOfType<LoadLevels> ()[0];
	}

	/// <summary>
	/// Level 1 opened from the menu, as a player does, with that many coins.
	/// </summary>
	protected static Scoring Level (int coins = 0) {
		LoadLevels menu = Menu ();
		StoreInventory.GiveItem ("coin_currency_ID", coins);
		menu.loadLevel (1);
		Engine.Step ();
		return Find<Scoring> ("Score");
	}
}
