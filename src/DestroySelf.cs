/*
 * Removes this marker object when a 2D trigger contact occurs with a VehicleController whose
 * marker list contains it.
 */
using UnityEngine;

public class DestroySelf : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


	/// <summary>
	/// Enter, stay and exit all run the same check, so the marker goes on whichever trigger event
	/// first finds a matching vehicle. Colliders without a VehicleController are ignored.
	/// </summary>
	void OnTriggerEnter2D(Collider2D other){
		VehicleController mover = (VehicleController)other.gameObject.GetComponent(typeof(VehicleController));
		if (mover != null) {
			if(mover.getMarkers().Contains(this.gameObject)){
				Destroy (this.gameObject);
			}
		}

	}

	void OnTriggerStay2D(Collider2D other){
		VehicleController mover = (VehicleController)other.gameObject.GetComponent(typeof(VehicleController));
		if (mover != null) {
			if(mover.getMarkers().Contains(this.gameObject)){
				Destroy (this.gameObject);
			}
		}
	}

	void OnTriggerExit2D(Collider2D other){
		VehicleController mover = (VehicleController)other.gameObject.GetComponent(typeof(VehicleController));
		if (mover != null) {
			if(mover.getMarkers().Contains(this.gameObject)){
				Destroy (this.gameObject);
			}
		}
	}

}
