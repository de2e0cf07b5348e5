/*
 * Removes vehicles that enter this trigger. It destroys the vehicle, removes it from the scoring
 * selection, updates the score, frees its navigation points and destroys its queued markers. Only
 * objects first registered through addNewVehicle are handled; other colliders are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpdateScoreDestroy : MonoBehaviour {

	Scoring scoring;

	public int direction;
	ArrayList vehicles = new ArrayList ();
	// Use this for initialization
	void Start () {
		scoring = (Scoring)GameObject.Find ("Score").GetComponent (typeof(Scoring));
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	

	public void addNewVehicle(GameObject newObject){
		vehicles.Add (newObject);
	}

	void OnTriggerEnter2D(Collider2D other){
		if (vehicles.Contains (other.gameObject)) {
			Destroy (other.gameObject);
			vehicles.Remove (other.gameObject);



			scoring.removeSelectedVehicle(other.gameObject);


			// Destroy only takes effect at the end of the frame, so the vehicle's component can
			// still be read here.
			VehicleController otherV = (VehicleController)other.gameObject.GetComponent (typeof(VehicleController));
			scoring.updateScore(otherV.isEmergencyOrVip, false);

			otherV.clearOccupiedNavPoints();
			
			Queue markers = otherV.getMarkers();
			while(markers.Count > 0){
				GameObject markerDel = (GameObject)markers.Dequeue();
				Destroy(markerDel);
			}
		}
	}
}
