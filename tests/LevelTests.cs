/*
 * These tests play the Level1 scene through Engine. Step advances one frame, Run advances some
 * seconds, and Tap touches a world point; on a vehicle, Tap takes control or hands it back. The
 * helpers count 30 frames a second, find vehicles, wait for one that fits, and hold traffic by
 * taking over each new vehicle at spawn so the tested one meets no others. The argument to Level
 * sets the starting coins, which are read back from the store balance and from the Score text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Soomla.Levelup;
using Soomla.Store;
using UnityEngine;
using Xunit;

public class LevelTests : Fresh {

	static VehicleController[] Vehicles () { return UnityEngine.Object.FindObjectsOfType<VehicleController> (); }

	static int Coins () { return StoreInventory.GetItemBalance ("coin_currency_ID"); }

	/// <summary>
	/// Runs frames until a vehicle fits, for at most that many seconds.
	/// </summary>
	static VehicleController WaitFor (Func<VehicleController, bool> fits, float seconds = 60) {
		// 60 seconds means 1800 frames. The check runs before each step, so a vehicle already
		// present is returned at once.
		for (int frame = 0; frame < seconds * 30; frame++) {
			VehicleController found = Vehicles ().FirstOrDefault (fits);
			if (found != null) {
				return found;
			}
			Engine.Step ();
		}
		throw new Exception ("no such vehicle came");
	}

	/// <summary>
	/// Control shows as the vehicle's second child being active, so this depends on the child order
	/// of the vehicle objects.
	/// </summary>
	static bool Controlled (VehicleController vehicle) { return vehicle.transform.GetChild (1).gameObject.activeSelf; }

	/// <summary>
	/// How far the vehicle's Navigator is from the nearest NavPoint: the two touch below 0.8.
	/// </summary>
	static float ToNavPoint (VehicleController vehicle) {
		// Min throws when the scene has no NavPoint.
		Vector2 front = vehicle.transform.FindChild ("Navigator").position;
		return UnityEngine.Object.FindObjectsOfType<NavPoint> ().Min (p => Vector2.Distance (front, p.transform.position));
	}

	/// <summary>
	/// Takes over each vehicle (of the held direction, else all) as it appears at its spawn point,
	/// so it stands there and no other vehicle can spawn behind it.
	/// </summary>
	static void HoldTraffic (float seconds, int direction = -1, VehicleController passing = null) {
		// The loop stops early once Time.timeScale is 0, as at game over, so frames aren't spent
		// on a frozen level.
		for (int frame = 0; frame < seconds * 30 && Time.timeScale > 0; frame++) {
			// Controlled vehicles are skipped because a second tap would hand them back; passing
			// is left free so it keeps driving.
			VehicleController free = Vehicles ().FirstOrDefault (v => !Controlled (v) && (direction < 0 || v.direction == direction) && v != passing);
			if (free != null) {
				// A tap replaces that iteration's Step, so seconds * 30 is only an upper bound on
				// the frames run.
				Engine.Tap (free.transform.position);
			} else {
				Engine.Step ();
			}
		}
	}

	[Fact]
	public void LevelStartShowsHudAndCountsDown () {
		Level (40);
		Assert.Equal ("40", TextOf ("Score"));
		Assert.Equal ("20", TextOf ("TimeLeft"));
		Assert.False (IsActive ("Canvas1"));
		Assert.False (IsActive ("Canvas2"));
		Assert.False (IsActive ("Badge"));
		Engine.Run (3);
		Assert.Equal ("17", TextOf ("TimeLeft"));
		Assert.Equal ("00:00:03", TextOf ("TimeSpent"));
	}

	[Fact]
	public void TrafficSpawnsDrivesToTheExitsAndPedestriansAppear () {
		Level ();
		HashSet<string> kinds = new HashSet<string> ();
		HashSet<int> directions = new HashSet<int> ();
		Vector2 area = GameObject.Find ("PedestrianArea").transform.position;
		bool pedestrians = false;
		// This is one minute at 30 frames; every vehicle present in any frame adds its sprite name
		// and direction.
		for (int frame = 0; frame < 60 * 30; frame++) {
			Engine.Step ();
			foreach (VehicleController vehicle in Vehicles ()) {
				kinds.Add (vehicle.GetComponent<SpriteRenderer> ().sprite.name);
				directions.Add (vehicle.direction);
			}
			pedestrians |= UnityEngine.Object.FindObjectsOfType<PedestrianController> ().Any (p => Vector2.Distance (p.transform.position, area) < 1.2f);
		}
		Assert.True (kinds.Count >= 4);
		Assert.Equal (new[] { 0, 1 }, directions.OrderBy (d => d));
		Assert.True (pedestrians);
		Assert.True (Coins () >= 15);
	}

	[Fact]
	public void CarBlockedByAnotherWaitsThenBacksOffToTheOtherLane () {
		Level ();
		// The blocker must be a car past x -3 and off every NavPoint (over 0.9, where touching
		// starts below 0.8), with no bus at a smaller x. That way the next vehicle found behind it
		// is a car.
		VehicleController blocker = WaitFor (v => v.direction == 0 && !v.isPublicTransport && v.transform.position.x > -3 && ToNavPoint (v) > 0.9f
			&& !Vehicles ().Any (bus => bus.isPublicTransport && bus.transform.position.x < v.transform.position.x));
		Engine.Tap (blocker.transform.position);
		VehicleController blocked = WaitFor (v => v.direction == 0 && !v.isPublicTransport && v.transform.position.x < blocker.transform.position.x);
		List<Vector2> trace = new List<Vector2> ();
		bool changedLane = false;
		for (int frame = 0; frame < 12 * 30; frame++) {
			// Each iteration is one frame: new direction 0 vehicles are held at spawn, but the
			// blocked car is left to drive.
			HoldTraffic (Engine.FrameTime, 0, blocked);
			trace.Add (blocked.transform.position);
			changedLane |= blocked.route == 1;
		}
		// steps[i] is the change in x from frame i to frame i + 1.
		List<float> steps = trace.Skip (1).Select ((p, i) => p.x - trace[i].x).ToList ();
		// waited is the first frame that starts 90 still frames, three seconds; 359 steps give 269
		// starts, and First throws if none fits. A later step below -0.01 is the car moving back
		// toward smaller x.
		int waited = Enumerable.Range (0, steps.Count - 90).First (i => steps.Skip (i).Take (90).All (step => step == 0));
		Assert.Contains (steps.Skip (waited), step => step < -0.01f);
		Assert.True (changedLane);
		// HoldTraffic never taps a controlled vehicle, so the blocker stays held.
		Assert.True (Controlled (blocker));
	}

	[Fact]
	public void ExitScoresCoinsHundredBonusAndTime () {
		Level (99);
		VehicleController leaving = null;
		while (leaving == null) {
			HoldTraffic (Engine.FrameTime, 0);
			leaving = Vehicles ().FirstOrDefault (v => v.direction == 1 && v.transform.position.y > 5);
		}
		int points = leaving.isEmergencyOrVip ? 5 : 1;
		string before = null;
		// The loop ends when the vehicle is destroyed, because a destroyed object equals null.
		// before keeps the TimeLeft text from the last frame the vehicle existed.
		while (leaving != null) {
			before = TextOf ("TimeLeft");
			HoldTraffic (Engine.FrameTime, 0);
		}
		// Starting at 99, an ordinary car gives 99 + 1 + 30 = 130 coins, and the plus_thirty label
		// shows with it.
		Assert.Equal (99 + points + 30, Coins ());
		Assert.Equal ((99 + points + 30).ToString (), TextOf ("Score"));
		Assert.True (IsActive (points == 1 ? "plus_one(Clone)" : "plus_five(Clone)"));
		Assert.True (IsActive ("plus_thirty(Clone)"));
		Assert.True (IsActive ("plus_three(Clone)"));
		while (TextOf ("TimeLeft") == before) {
			Engine.Step ();
		}
		// The exit adds three seconds and the next tick takes one, so 12 becomes 14.
		Assert.Equal (int.Parse (before) + 3 - 1, int.Parse (TextOf ("TimeLeft")));
		Engine.Run (1);
		Assert.False (IsActive ("plus_three(Clone)"));
	}

	[Fact]
	public void AfterAMinuteOfPlayVehiclesSpawnFasterButNotAtEveryFrame () {
		Scoring scoring = Level (200);
		Level played = SoomlaLevelUp.GetLevel ("level1");
		HashSet<string> seen = new HashSet<string> ();
		List<float> spawns = new List<float> ();
		// Play lasts 90 seconds by the level's own clock, with a refill at each game over so the
		// time keeps running.
		while (played.GetPlayDurationMillis () < 90000) {
			if (Time.timeScale == 0) {
				scoring.refillNResume ();
			}
			Engine.Step ();
			// seen.Add is true only for a name not seen before, so each spawn time is recorded
			// once, provided names are unique.
			foreach (VehicleController vehicle in Vehicles ().Where (v => seen.Add (v.name))) {
				spawns.Add (played.GetPlayDurationMillis () / 1000f);
			}
		}
		// Gap i is spawns[i + 1] - spawns[i], kept only when spawns[i] is past 61 s.
		List<float> gaps = spawns.Skip (1).Select ((at, i) => at - spawns[i]).Where ((gap, i) => spawns[i] > 61).ToList ();
		Assert.Contains (gaps, gap => gap < 2.4f);
		Assert.All (gaps, gap => Assert.True (gap > 1.6f));
	}

	[Fact]
	public void SteeringTakesOverPlacesFlagAndHandsBack () {
		Level ();
		VehicleController vehicle = WaitFor (v => v.direction == 0 && !v.isPublicTransport && v.transform.position.x > -6);
		Engine.Tap (vehicle.transform.position);
		Assert.True (Controlled (vehicle));
		Assert.EndsWith ("_control", vehicle.GetComponent<SpriteRenderer> ().sprite.name);
		Engine.Run (1);
		Vector2 stopped = vehicle.transform.position;
		Engine.Run (1);
		Assert.Equal (stopped, (Vector2)vehicle.transform.position);

		// The flag is placed 3 units along +x; within two seconds the car covers more than 1.5 of
		// that and the marker is removed.
		Vector2 flag = stopped + new Vector2 (3, 0);
		Engine.Tap (flag);
		Assert.True (IsActive ("marker(Clone)"));
		Engine.Run (2);
		Assert.True (vehicle.transform.position.x > stopped.x + 1.5f);
		Assert.False (IsActive ("marker(Clone)"));

		Engine.Tap (vehicle.transform.position);
		Assert.False (Controlled (vehicle));
		Assert.DoesNotContain ("_control", vehicle.GetComponent<SpriteRenderer> ().sprite.name);

		// This waits until the Navigator is within 0.7 of a NavPoint, inside the 0.8 touching
		// distance, then takes control there.
		WaitFor (v => v == vehicle && ToNavPoint (v) < 0.7f);
		Engine.Tap (vehicle.transform.position);
		Vector2 held = vehicle.transform.position;
		// On a NavPoint, control lasts past 9.5 s and ends by 10.5 s; the released car then moves
		// to a larger x.
		Engine.Run (9.5f);
		Assert.True (Controlled (vehicle));
		Assert.Equal (held, (Vector2)vehicle.transform.position);
		Engine.Run (1);
		Assert.False (Controlled (vehicle));
		Engine.Run (1);
		Assert.True (vehicle.transform.position.x > held.x);
	}

	[Fact]
	public void SteeringTakesTapsAheadOrBehindButNotSidewaysOrOnThePauseButton () {
		Level ();
		VehicleController vehicle = WaitFor (v => v.direction == 0 && v.transform.position.x > -6);
		Engine.Tap (vehicle.transform.position);
		Vector2 at = vehicle.transform.position;
		// A tap 3 units to the side and a tap just right of the pause button place no marker; a
		// tap 2.5 units behind does.
		Engine.Tap (at + new Vector2 (0, 3));
		Engine.Tap (GameObject.Find ("PauseButton").transform.position + new Vector3 (0.5f, 0, 0));
		Assert.False (IsActive ("marker(Clone)"));
		Engine.Tap (at - new Vector2 (2.5f, 0));
		Assert.True (IsActive ("marker(Clone)"));
		Engine.Run (1.5f);
		Assert.True (vehicle.transform.position.x < at.x - 1);
		// Precision 1 compares z rounded to one decimal, so the car backs up without turning.
		Assert.Equal (0, vehicle.transform.eulerAngles.z, 1);
	}

	[Fact]
	public void SteeredCarThatTouchesTheKerbLosesItsFlagAndStopsThere () {
		Level ();
		VehicleController vehicle = WaitFor (v => v.direction == 0 && !v.isPublicTransport && v.route == 0 && v.transform.position.x > 1.2f);
		Engine.Tap (vehicle.transform.position);
		// The flag lies 2 ahead and 0.8 to the side, toward the Boundary the car meets below.
		Vector2 flag = (Vector2)vehicle.transform.position + new Vector2 (2, 0.8f);
		Engine.Tap (flag);
		// Tapping the car while it has a flag hands control back and removes the marker, so both
		// are set again next.
		Engine.Tap (vehicle.transform.position);
		Assert.False (IsActive ("marker(Clone)"));
		Engine.Tap (vehicle.transform.position);
		Engine.Tap (flag);
		Engine.Run (1);
		Assert.True (vehicle.GetComponent<Collider2D> ().bounds.Intersects (GameObject.Find ("Boundary").GetComponent<Collider2D> ().bounds));
		Assert.False (IsActive ("marker(Clone)"));
		Vector2 stopped = vehicle.transform.position;
		Assert.True (Vector2.Distance (stopped, flag) > 1);
		Engine.Run (1);
		Assert.Equal (stopped, (Vector2)vehicle.transform.position);
		Assert.True (Controlled (vehicle));
		Engine.Tap (stopped);
		Assert.False (Controlled (vehicle));
	}

	[Fact]
	public void GameOverFreezesTimeAndRefillRestartsTheCountdown () {
		Level (50);
		// With every vehicle held at spawn, the 20 second countdown runs out, and HoldTraffic
		// stops once time freezes.
		HoldTraffic (25);
		Assert.Equal (0, Time.timeScale);
		Assert.Equal ("00", TextOf ("TimeLeft"));
		Assert.Equal ("Game over", TextOf ("GameOver"));
		Assert.Equal ("Refill time for 50 coins", TextOf ("RefillText"));
		Assert.True (Find<UnityEngine.UI.Button> ("RefillButton").interactable);
		Find<Scoring> ("Score").pauseGame ();
		Assert.False (IsActive ("Canvas2"));

		// The refill takes all 50 coins and restarts the countdown at 20.
		Find<Scoring> ("Score").refillNResume ();
		Assert.Equal (0, Coins ());
		Assert.Equal ("0", TextOf ("Score"));
		Assert.Equal ("20", TextOf ("TimeLeft"));
		Assert.Equal (1, Time.timeScale);
		Assert.False (IsActive ("Canvas1"));
		Engine.Run (2);
		Assert.Equal ("18", TextOf ("TimeLeft"));

		// A second game over with 0 coins leaves the refill button disabled.
		HoldTraffic (25);
		Assert.True (IsActive ("Canvas1"));
		Assert.False (Find<UnityEngine.UI.Button> ("RefillButton").interactable);
	}

	[Fact]
	public void HiddenOrDisabledButtonsAndUnreadableLinesChangeNothing () {
		Level (49);
		foreach (string line in new[] { "refillNResume", "deleteNResumeGame", "clearOccupiedNavPoints", "tap 3", "wait x", "loadLevel 1" }) {
			// Each line runs as a command; since none takes effect, the countdown still shows 20.
			Program.Execute (line);
		}
		Assert.Equal ("20", TextOf ("TimeLeft"));
		HoldTraffic (25);
		// With 49 coins, the refill after game over spends nothing and time stays frozen.
		Program.Execute ("refillNResume");
		Assert.Equal (49, Coins ());
		Assert.Equal (0, Time.timeScale);
		Program.Execute ("exitLevel");
		Assert.Equal ("levelMenu", Engine.SceneName);
	}

	[Fact]
	public void PauseResumeAndPayToRemoveAVehicle () {
		Scoring scoring = Level (30);
		VehicleController vehicle = WaitFor (v => v.transform.position.x > -7);
		scoring.pauseGame ();
		Assert.Equal (0, Time.timeScale);
		Assert.Equal ("Resume", TextOf ("ResumeText"));
		Assert.Equal ("Remove a vehicle for 30 coins", TextOf ("DeleteVehicleText"));
		Assert.True (Find<UnityEngine.UI.Button> ("DeleteVehicle").interactable);
		Vector2 paused = vehicle.transform.position;
		string timeLeft = TextOf ("TimeLeft");
		Engine.Run (2);
		Assert.Equal (paused, (Vector2)vehicle.transform.position);
		Assert.Equal (timeLeft, TextOf ("TimeLeft"));

		Engine.Tap (vehicle.transform.position);
		Assert.False (vehicle.transform.GetChild (1).gameObject.activeSelf);
		scoring.resumeGame ();
		Assert.Equal (1, Time.timeScale);
		Assert.False (IsActive ("Canvas2"));

		scoring.pauseGame ();
		// Paying 30 coins arms removal: the next tapped vehicle is destroyed within a frame, and a
		// destroyed object then equals null.
		scoring.deleteNResumeGame ();
		Assert.Equal (0, Coins ());
		Assert.False (IsActive ("Canvas2"));
		Engine.Tap (vehicle.transform.position);
		Engine.Step ();
		Assert.True (vehicle == null);
		Assert.Equal (1, Time.timeScale);

		scoring.pauseGame ();
		Assert.False (Find<UnityEngine.UI.Button> ("DeleteVehicle").interactable);
	}

	[Fact]
	public void SignedInPlayerGetsEachCoinAchievementOnceAndScoresOnLeaving () {
		LoadLevels menu = Menu ();
		// MarketPays lets the purchase succeed; the leaderboard check below subtracts those 1000
		// coins.
		SoomlaStore.MarketPays = true;
		menu.buy1000Coins ();
		menu.startIAP ();
		StoreInventory.GiveItem ("coin_currency_ID", 97);
		// The string Printed returns holds the achievement and score reports that are searched
		// below.
		string reported = Printed (() => {
			menu.loadLevel (1);
			Engine.Step ();
			while (Coins () < 1130) {
				Engine.Step ();
			}
			Engine.Run (3);
			Find<Scoring> ("Score").exitLevel ();
			Engine.Step ();
		});
		Assert.Single (Regex.Matches (reported, "Achievement ACHIEVEMENT_ID_50_COINS: 100"));
		Assert.Single (Regex.Matches (reported, "Achievement ACHIEVEMENT_ID_100_COINS: 100"));
		Assert.DoesNotContain ("ACHIEVEMENT_ID_500_COINS", reported);
		Assert.Contains ("Score " + (Coins () - 1000) + " on LEADERBOARD_ID_COINS", reported);
		Assert.Contains ("Score " + SoomlaLevelUp.GetLevel ("level1").GetSlowestDurationMillis () / 1000 + " on LEADERBOARD_ID_LEVEL_1", reported);
	}

	[Fact]
	public void RestartAndExitRecordThePlayTimeAndLightTheBadge () {
		Scoring scoring = Level ();
		// The three seconds before the restart don't count: after 5 more, exiting shows 00:00:05.
		Engine.Run (3);
		scoring.restartLevel (1);
		Engine.Step ();
		Assert.Equal ("Level1", Engine.SceneName);
		Assert.Equal ("20", TextOf ("TimeLeft"));
		Engine.Run (5);
		Find<Scoring> ("Score").exitLevel ();
		Engine.Step ();
		Assert.Equal ("levelMenu", Engine.SceneName);
		Assert.Equal ("00:00:05", TextOf ("LevelTimerText1"));

		UnityEngine.Object.FindObjectsOfType<LoadLevels> ()[0].loadLevel (1);
		Engine.Step ();
		// On the next play the badge is still off at 5 s and lit by 6 s.
		Engine.Run (5);
		Assert.False (IsActive ("Badge"));
		Engine.Run (1);
		Assert.True (IsActive ("Badge"));
	}

	[Fact]
	public void BusStopsAwayFromTheCentreAndPedestriansWalkToItAndBoardForACoinEach () {
		Level ();
		// This waits up to 120 s, which is 3600 frames, for a bus waiting at a stop.
		VehicleController bus = WaitFor (v => v.isWaitingForPublic (), 120);
		Vector2 stop = bus.transform.position;
		Assert.True (stop.x <= -3);
		int coins = Coins ();
		Dictionary<PedestrianController, Vector2> walkers = new Dictionary<PedestrianController, Vector2> ();
		for (int frame = 0; frame < 4.5f * 30; frame++) {
			// For 4.5 s, all new traffic except the bus is held while the last position of every
			// pedestrian is noted.
			HoldTraffic (Engine.FrameTime, -1, bus);
			foreach (PedestrianController walker in UnityEngine.Object.FindObjectsOfType<PedestrianController> ()) {
				walkers[walker] = walker.transform.position;
			}
		}
		// A pedestrian destroyed since then equals null, which marks it as boarded; the dictionary
		// still holds such keys, since hashing goes by reference.
		List<Vector2> boarded = walkers.Where (w => w.Key == null).Select (w => w.Value).ToList ();
		Assert.NotEmpty (boarded);
		Assert.All (boarded, at => Assert.True (Vector2.Distance (at, stop) < 2));
		Assert.Equal (coins + boarded.Count, Coins ());
		Assert.Equal (stop, (Vector2)bus.transform.position);
		Engine.Run (1);
		Assert.False (bus.isWaitingForPublic ());
		Assert.True (bus.transform.position.x > stop.x);
	}

	[Fact]
	public void RouteSymbolShowsTheSpriteOfItsDirectionsLabel () {
		Level ();
		VehicleController east = WaitFor (v => v.direction == 0), north = WaitFor (v => v.direction == 1);
		Engine.Step ();
		Assert.Same (Resources.Load<Sprite> ("routes/route_1"), east.transform.FindChild ("RouteSymbol").GetComponent<SpriteRenderer> ().sprite);
		Assert.Same (Resources.Load<Sprite> ("routes/route_3"), north.transform.FindChild ("RouteSymbol").GetComponent<SpriteRenderer> ().sprite);
	}
}
