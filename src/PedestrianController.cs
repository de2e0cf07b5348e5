/*
 * Walks a pedestrian toward a public vehicle that is stopped at its pickup area, and removes the
 * pedestrian once it reaches that vehicle or is hit by a bus. Each frame, Update asks the shared
 * Scoring object whether a vehicle is at area pdArea. If one is, the pedestrian registers with
 * that vehicle's VehicleController and steps toward it, but only when willVehicleCollide finds
 * nothing blocking the way. When type is 1, the pedestrian instead waits to come within 0.5 units
 * of destination, then destroys itself and updates the score.
 */
using UnityEngine;

public class PedestrianController : MonoBehaviour
{

	public int pdArea;
	private Scoring scoring;
	private Animator animator;
	private bool logFlag;
	private bool isEmbarking;
	public float minDistance;
	public float halfWidth;

	private VehicleController controller;
	//vehicle controller if the ped is embarking on the vehicle

	private int type;
	//2 = embarking; 1 = toDestination

	private Vector2 destination;

	// Use this for initialization
	void Start () {
		// Start must run before Update and OnCollisionEnter2D, because both use the cached Scoring
		// found on the object named "Score".
		scoring = (Scoring)GameObject.Find ("Score").GetComponent (typeof(Scoring));
		animator = this.gameObject.GetComponent<Animator> ();
		animator.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {

		// Returning here keeps destination pedestrians out of all boarding logic below.
		if (type == 1) {
		//pedestrian to destination

			if(Vector2.Distance(transform.position, destination) < 0.5f){
					Destroy (this.gameObject);
					scoring.updateScore (false, true);
			}
			return;
		}

		// This check repeats every frame while a vehicle is present. isEmbarking is never cleared,
		// so once set, the pedestrian keeps walking toward the last controller fetched.
		if (scoring.isPublicVehicleAtPD (pdArea)) {
			controller = scoring.getPublicVehicleAt(pdArea);
			controller.addPedestrianBoarding (this);
			this.isEmbarking = true;
		}

		if (isEmbarking) {
			Vector3 arrivalPosition = controller.getEmbarkingPosition ();
			Vector3 currentPosition = transform.position;

			if (logFlag) {
				print (this.gameObject.name + " move to " + arrivalPosition);
			}

			Vector3 toArrival = arrivalPosition - currentPosition;
			toArrival.z = 0;
			toArrival.Normalize ();
			float targetAngle = (Mathf.Atan2 (toArrival.y, toArrival.x) * Mathf.Rad2Deg);
			float dist = Vector3.Distance (currentPosition, arrivalPosition);

			if(logFlag)
				print (this.gameObject.name + " dist " + dist +" mindistance " + minDistance + " ta " + targetAngle);

			// Arrival is measured from the vehicle's edge. With halfWidth 1 and minDistance 1.5, a
			// distance of 3 leaves 2 and the pedestrian keeps walking; a distance of 2.4 leaves
			// 1.4 and it boards.
			if (dist  - controller.getHalfWidth() > minDistance) {
				bool willCollide = willVehicleCollide(currentPosition, arrivalPosition, dist); 
				if(!willCollide){
					// Using deltaTime as the Lerp factor covers that fraction of the remaining gap
					// each frame, so the pedestrian slows near the target. With a gap of 5 and
					// deltaTime 0.02, it moves 0.1.
					transform.position = Vector3.Lerp(currentPosition, arrivalPosition, 1f * Time.deltaTime);
					transform.rotation = Quaternion.Euler (0, 0, targetAngle - 90);
					animator.enabled = true;
				}else{
					animator.enabled = false;
				}

			} else {
				controller.removePedestrianBoarding (this);
				Destroy (this.gameObject);
				if(logFlag)
					print ("destroyed " + this.gameObject.name);
			}

			
		}else {
			animator.enabled = false;
		}
	}

	//testing if ped will collide with moving/stationary objects
	public bool willVehicleCollide(Vector3 currentPosition, Vector3 moveTow, float dist){
		
		// Casts up to three rays: one from the centre, then one offset each way by halfWidth. Hits
		// on itself, or on colliders named with "Bus" or "Boundary", are skipped; the first other
		// hit makes the result true and stops further casts.
		bool collided =false;

		Vector2 mv2 = new Vector2(moveTow.x, moveTow.y);
		Vector2 cv2 = new Vector2(currentPosition.x, currentPosition.y);
		// The centre ray is never shorter than minDistance.
		RaycastHit2D[] hits = Physics2D.RaycastAll(currentPosition,  mv2- cv2, Mathf.Max(dist, minDistance));

		if (hits != null && hits.Length > 0) {
			for (int i=0; i<hits.Length; i++) {
				if (hits[i].collider.gameObject !=  this.gameObject){
					if (logFlag)
						print(this.gameObject.name + " straight will collide with " + hits[i].collider.name);
					if(hits[i].collider.name.Contains("Bus") || hits[i].collider.name.Contains("Boundary")) continue;
					collided = true;
					break;
				}
			}
		}

		if (!collided) {

			// Offsets are applied along the pedestrian's local y axis, so they turn with its
			// current rotation.
			Vector3 localMoveTow = this.transform.InverseTransformPoint(new Vector3(mv2.x, mv2.y, 0));
			Vector3 localMoveLeft = localMoveTow;
			localMoveLeft.y += halfWidth;
			Vector2 mvSide = this.transform.TransformPoint (new Vector3 (localMoveLeft.x, localMoveLeft.y, 0));

			Vector3 localCurrent = this.transform.InverseTransformPoint(new Vector3(cv2.x, cv2.y, 0));
			Vector3 localCurrentLeft = localCurrent;
			localCurrentLeft.y += halfWidth;
			Vector2 cvSide = this.transform.TransformPoint (new Vector3 (localCurrentLeft.x, localCurrentLeft.y, 0));
			// A side ray's length is the hypotenuse of dist and halfWidth: dist 4 and halfWidth 3
			// give 5.
			float sideDist = Mathf.Sqrt(dist * dist + halfWidth * halfWidth);
			hits = Physics2D.RaycastAll(cvSide, mvSide - cvSide, sideDist);

			if (hits != null && hits.Length > 0) {
				for (int i=0; i<hits.Length; i++) {
					if (hits[i].collider.gameObject !=  this.gameObject){
						if (logFlag)
							print(this.gameObject.name + " left will collide with " + hits[i].collider.name);
						if(hits[i].collider.name.Contains("Bus") || hits[i].collider.name.Contains("Boundary")) continue;
						collided = true;
						break;
					}
				}
			}


			if (!collided) {
				Vector3 localMoveRight = localMoveTow;
				localMoveRight.y -= halfWidth;
				mvSide = this.transform.TransformPoint (new Vector3 (localMoveRight.x, localMoveRight.y, 0));
				
				localCurrent = this.transform.InverseTransformPoint(new Vector3(cv2.x, cv2.y, 0));
				Vector3 localCurrentRight = localCurrent;
				localCurrentRight.y -= halfWidth;
				cvSide = this.transform.TransformPoint (new Vector3 (localCurrentRight.x, localCurrentRight.y, 0));
				
				hits = Physics2D.RaycastAll(cvSide, mvSide - cvSide, sideDist);
				
				if (hits != null && hits.Length > 0) {
					for (int i=0; i<hits.Length; i++) {
						if (hits[i].collider.gameObject !=  this.gameObject){
							if (logFlag)
								print(this.gameObject.name + " right will collide with " + hits[i].collider.name);
							if(hits[i].collider.name.Contains("Bus") || hits[i].collider.name.Contains("Boundary")) continue;
							collided = true;
							break;
						}
					}
				}
			}
		}

		return collided;
	}


	void OnCollisionEnter2D(Collision2D coll){
		if (logFlag) {
			print (this.gameObject.name + " coll " + coll.collider.name);
				}
		// A bus hit unregisters the pedestrian from whichever vehicle is at pdArea now, then
		// removes it and scores it like a destination arrival.
		if (coll.collider.name.Contains ("Bus")) {
			VehicleController controller = scoring.getPublicVehicleAt (pdArea); //safe guard
			controller.removePedestrianBoarding (this);
			Destroy (this.gameObject);
			scoring.updateScore (false, true);
		}
	}

}
