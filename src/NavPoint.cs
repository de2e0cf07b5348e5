/*
 * Marks a waypoint on the road graph. Its trigger sets occupied when a vehicle enters, and clears
 * occupied and planned once no vehicle overlaps it. The red-light flag changes only through
 * setIsRedLighted. The public arrays hold up to five direction IDs, routes and neighbouring
 * points, which Navigator hands to VehicleController.
 */
using UnityEngine;

public class NavPoint : MonoBehaviour {

	private bool bIsOccupied = false;
	private bool bIsPlanned = false;
	private bool bIsRedLighted = false;
	
	private Bounds colliderBounds;
	
	public int[] directionIds = new int[5];
	public int[] routes = new int[5];
	public bool isRouteChangeAllowed = true;
	public bool isBusStop = false;
	public int pdArea = 0;
	
	public NavPoint[] nextLower = new NavPoint[5];
	public NavPoint[] next = new NavPoint[5];
	public NavPoint[] nextHigher = new NavPoint[5];
	
	// Use this for initialization
	void Start () {
		// Bounds are captured once in Start, so the overlap check on exit uses this centre and
		// radius even if the point moves later.
		colliderBounds = gameObject.GetComponent<CircleCollider2D> ().bounds;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnTriggerEnter2D(Collider2D collider) {
		VehicleController vehicle = (VehicleController) collider.gameObject.GetComponent (typeof (VehicleController));
		
		// An entering vehicle also clears the planned flag, turning a planned point into an
		// occupied one.
		if (vehicle != null) {
 			bIsOccupied = true;
			bIsPlanned = false;
		}
	}
	
	/// <summary>
	/// Any collider leaving clears both flags, even if it is not a vehicle, once no vehicle is left
	/// on the point.
	/// </summary>
	void OnTriggerExit2D(Collider2D collider) {
		foreach (Collider2D other in Physics2D.OverlapCircleAll (colliderBounds.center, colliderBounds.extents.x)) {
			if (other.GetComponent (typeof (VehicleController)) != null) {
				return;
			}
		}
		bIsOccupied = false;
		bIsPlanned = false;
	}
	
	public bool isPlanned () {
		return bIsPlanned;
	}
	
	public bool isOccupied () {
		return bIsOccupied;
	}
	
	public bool isRedLighted () {
		return bIsRedLighted;
	}
	
	public void setIsPlanned (bool aIsPlanned){
		bIsPlanned = aIsPlanned;
	}
	
	public void setIsOccupied (bool aIsOccupied){
		bIsOccupied = aIsOccupied;
	}
	
	public void setIsRedLighted (bool aIsRedLighted){
		bIsRedLighted = aIsRedLighted;	
	}
	
	public Bounds getBounds (){
		return colliderBounds;
	}
}
