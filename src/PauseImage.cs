using UnityEngine;

/// <summary>
/// Has no per-frame behaviour. Its one method only prints a log line.
/// </summary>
public class PauseImage : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnMouseDown () {
		print ("paused ");
	}
}
