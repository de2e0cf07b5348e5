using UnityEngine;

public class TestNavigations : MonoBehaviour {
	/// <summary>
	/// Looked up by name once at start; null if no "Quad" exists.
	/// </summary>
	GameObject quad;
	// Use this for initialization
	void Start () {
		quad = GameObject.Find ("Quad");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Only prints a message; meant to be hooked to a UI button.
	/// </summary>
	public void startTesting(){
		print ("start testing");

	}
}
