using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Runtime.Serialization.Formatters.Binary;

public class DestroyAnimObject : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void onAnimEnd()
	{
		// Destroys the whole GameObject, not just this component; removal happens after this
		// frame.
		Destroy (this.gameObject);
	}
}
