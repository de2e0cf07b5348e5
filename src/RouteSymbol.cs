/*
 * Shows a route sprite on a child of a vehicle and pins it in place relative to that vehicle.
 * Start reads the parent VehicleController's direction and maps it through Scoring.directionLabel.
 * It then loads the matching "routes/route_N" sprite for labels 1 to 6; any other label leaves the
 * path empty. FixedUpdate restores the local position and rotation captured in Start.
 */
using UnityEngine;

public class RouteSymbol : MonoBehaviour {

	private Scoring scoring;
	private Vector3 localPos;
	private Vector3 localRot;

	// Use this for initialization
	void Start () {
		VehicleController controller = transform.parent.GetComponent<VehicleController> ();
		scoring = (Scoring)GameObject.Find ("Score").GetComponent (typeof(Scoring));
		this.transform.GetComponent<SpriteRenderer> ().sprite = getRouteSprite (scoring.directionLabel(controller.direction));
		localPos = transform.localPosition;
		localRot = transform.localEulerAngles;
	}

	void FixedUpdate(){
		transform.localPosition = localPos;
		transform.localEulerAngles = localRot;
	}

	Sprite getRouteSprite(int direction) {
		string path = string.Empty;
		switch (direction) {
			case 1: 
				path = "routes/route_1";
				break;
			case 2: 
				path = "routes/route_2";
				break;
			case 3: 
				path = "routes/route_3";
				break;
			case 4: 
				path = "routes/route_4";
				break;
			case 5: 
				path = "routes/route_5";
				break;
			case 6: 
				path = "routes/route_6";
				break;

		}
		
		return Resources.Load<Sprite>(path);
	}
}
