using UnityEngine;

public class StopMovementOnCollide : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Any vehicle touching this object loses its current route marker, but keeps moving under its
	/// own controller.
	/// </summary>
	void OnCollisionEnter2D(Collision2D other){
		VehicleController vehicle = (VehicleController)other.gameObject.GetComponent(typeof(VehicleController));
		if (vehicle != null) {
			vehicle.destroyCurrentMarker();
		}
	}
}
