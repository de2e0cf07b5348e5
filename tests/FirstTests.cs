/*
 * These tests check LoadLevels' timer text, where ScreenRelativePosition puts objects on each
 * screen edge, how NavPoint's occupied and planned flags follow what touches it, and which route a
 * vehicle ends on. The scene tests build objects in a Load callback, then set positions by hand
 * and advance with Engine.Step.
 */
using UnityEngine;
using Xunit;

public class FirstTests : Fresh {

	/// <summary>
	/// 3725000 ms is 3725 s, that is 1 h, 2 min and 5 s; 59999 ms shows 59, so milliseconds are
	/// cut, not rounded.
	/// </summary>
	[Theory]
	[InlineData (3725000, "01:02:05")]
	[InlineData (59999, "00:00:59")]
	[InlineData (0, "00:00:00")]
	public void TimerShowsHoursMinutesSecondsDroppingMilliseconds (long millis, string shown) {
		Assert.Equal (shown, LoadLevels.getStringForTimer (millis));
	}

	[Fact]
	public void ScreenRelativePositionPlacesOnEachEdge () {
		ScreenRelativePosition[] placed = new ScreenRelativePosition[4];
		Load ("edges", () => {
			new GameObject ("Camera").AddComponent<Camera> ().orthographicSize = 5;
			foreach (ScreenRelativePosition.ScreenEdge edge in new[] { ScreenRelativePosition.ScreenEdge.LEFT, ScreenRelativePosition.ScreenEdge.RIGHT,
				ScreenRelativePosition.ScreenEdge.TOP, ScreenRelativePosition.ScreenEdge.BOTTOM }) {
				ScreenRelativePosition position = new GameObject (edge.ToString ()).AddComponent<ScreenRelativePosition> ();
				position.screenEdge = edge;
				position.xOffset = 0.5f;
				position.yOffset = -1;
				placed[(int)edge] = position;
			}
		});
		// The test takes the screen as 800 by 480, so half the view width is that aspect times
		// size 5, about 8.33. The top edge is at 5 and the bottom at -5, and both offsets are
		// added, so TOP lands at (0.5, 4).
		float halfWidth = 800f / 480f * 5;
		Assert.Equal (new Vector2 (-halfWidth + 0.5f, -1), (Vector2)placed[0].transform.position);
		Assert.Equal (new Vector2 (halfWidth + 0.5f, -1), (Vector2)placed[1].transform.position);
		Assert.Equal (new Vector2 (0.5f, 4), (Vector2)placed[2].transform.position);
		Assert.Equal (new Vector2 (0.5f, -6), (Vector2)placed[3].transform.position);
	}

	[Fact]
	public void NavPointFlagsFollowVehicleContacts () {
		NavPoint point = null;
		GameObject vehicle = null, other = null;
		Load ("point", () => {
			GameObject nav = new GameObject ("Nav");
			CircleCollider2D circle = nav.AddComponent<CircleCollider2D> ();
			circle.isTrigger = true;
			point = nav.AddComponent<NavPoint> ();
			vehicle = new GameObject ("sedan1");
			vehicle.AddComponent<VehicleController> ().enabled = false;
			vehicle.AddComponent<BoxCollider2D> ();
			// Both start 5 units from the trigger circle, whose radius defaults to 0.5, so nothing
			// touches it at load.
			vehicle.transform.position = new Vector3 (5, 0, 0);
			other = new GameObject ("Pedestrian1");
			other.AddComponent<CircleCollider2D> ();
			other.transform.position = new Vector3 (-5, 0, 0);
		});
		point.setIsPlanned (true);

		other.transform.position = new Vector3 ();
		Engine.Step ();
		Assert.False (point.isOccupied ());
		Assert.True (point.isPlanned ());

		// The 1 by 1 box at x 0.5 reaches x 0, the circle's centre. Touching occupies the point
		// and clears the plan; the pedestrian alone did neither.
		vehicle.transform.position = new Vector3 (0.5f, 0, 0);
		Engine.Step ();
		Assert.True (point.isOccupied ());
		Assert.False (point.isPlanned ());

		point.setIsPlanned (true);
		other.transform.position = new Vector3 (-5, 0, 0);
		Engine.Step ();
		Assert.True (point.isOccupied ());
		Assert.True (point.isPlanned ());

		// Occupied goes only when the vehicle leaves. The pedestrian leaving earlier changed
		// nothing, and the renewed plan is cleared here too.
		vehicle.transform.position = new Vector3 (5, 0, 0);
		Engine.Step ();
		Assert.False (point.isOccupied ());
		Assert.False (point.isPlanned ());
	}

	[Fact]
	public void VehicleLeavingItsLastPointTakesTheRouteOfThePointKeptAside () {
		VehicleController vehicle = null;
		Load ("lanes", () => {
			foreach (int route in new[] { 0, 1 }) {
				GameObject nav = new GameObject ("Nav" + route);
				nav.transform.position = new Vector3 (0, -route, 0);
				nav.AddComponent<CircleCollider2D> ().isTrigger = true;
				nav.AddComponent<NavPoint> ().routes[0] = route;
			}
			vehicle = ((GameObject)Object.Instantiate (Resources.Load<GameObject> ("vehicles/sedan"), new Vector3 (-5, 0, 0), Quaternion.identity)).GetComponent<VehicleController> ();
			vehicle.enabled = false;
		});
		// Setting the vehicle to a target minus this offset puts its Navigator near that target,
		// since the rotation stays the identity it was created with.
		Vector3 front = vehicle.transform.FindChild ("Navigator").localPosition;
		// The Navigator starts on Nav0, then sits 0.5 from both points, then 0.2 from Nav1 and 1.2
		// from Nav0.
		foreach (float y in new[] { 0, -0.5f, -1.2f }) {
			vehicle.transform.position = new Vector3 (0, y, 0) - front;
			Engine.Step ();
		}
		Assert.Equal (1, vehicle.route);
	}
}
