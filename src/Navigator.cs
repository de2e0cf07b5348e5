/*
 * Forwards every Nav trigger that this child collider enters or leaves to the parent
 * VehicleController, passing the point's direction IDs, routes and the point itself.
 */
using UnityEngine;

public class Navigator : MonoBehaviour {
	
	private VehicleController controller;
	
	// Use this for initialization
	void Start () {
		controller = gameObject.GetComponentInParent(typeof(VehicleController)) as VehicleController;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnTriggerEnter2D (Collider2D collider) {
		// Any collider whose name contains Nav is expected to carry a NavPoint.
		if (collider.name.Contains ("Nav")) {
			NavPoint navPoint = collider.gameObject.GetComponent<NavPoint>();
			
			controller.addId(navPoint.directionIds, navPoint.routes, navPoint);

		}
	}
	
	void OnTriggerExit2D (Collider2D collider) {
		if (collider.name.Contains ("Nav")) {
			NavPoint navPoint = collider.gameObject.GetComponent<NavPoint>();
			
			controller.removeId(navPoint.directionIds, navPoint.routes, navPoint);
			
		}
	}
}
