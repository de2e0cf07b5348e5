using Soomla.Store;
using UnityEngine;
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
}
