using UnityEngine;

public class Scene1 : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Always returns null; callers get no navigation points from this scene.
	/// </summary>
	public NavPoint[][] getNavpoints(){
		return null;
	}
}
