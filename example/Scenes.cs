using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part: builds each scene and prefab in code, with just the objects and components
/// the game's scripts look up, named as they name them.
/// </summary>
public static class Scenes {

	/// <summary>
	/// The road of level1.json: two lanes east (route 0 above route 1) and one lane north, crossing
	/// at x 3.5. Lane points are parallel, so the same index stands at the same x on both lanes. The
	/// bus stop is on route 0, with the pavement and its kerb above it.
	/// </summary>
	static readonly float[] eastX = { -7, -5, -3, -1, 1.4f, 3.5f, 5.5f, 7.5f };
	static readonly float[] eastY = { -1, -2.5f };
	static readonly float[] northY = { -6.5f, -4.5f, -2.5f, -1, 1, 3, 5, 7 };
	const float northX = 3.5f;
	const int busStop = 2;
	const int crossing = 5;
	const int navigatorLayer = 8;

	/// <summary>
	/// The loaded scene's buttons, as each one's OnClick is set in the scene.
	/// </summary>
	public static readonly List<OnClick> OnClicks = new List<OnClick> ();

	/// <summary>
	/// A button's OnClick: the object clicked, the script it calls, and the command (method and
	/// number).
	/// </summary>
	public class OnClick {
		public GameObject button;
		public MonoBehaviour script;
		public string command;

		/// <summary>
		/// As in Unity, only a shown button that is interactable, where it is a Button, is clicked.
		/// </summary>
		public bool Shown {
			get {
				Button state = button != null ? button.GetComponent<Button> () : null;
				return button != null && button.activeInHierarchy && (state == null || state.interactable);
			}
		}

		public void Click () {
			string[] words = command.Split (' ');
			script.GetType ().GetMethod (words[0]).Invoke (script, words.Skip (1).Select (w => (object)int.Parse (w)).ToArray ());
		}
	}

	public static void Register () {
		Physics2D.IgnoreLayerCollision (navigatorLayer, navigatorLayer);
		Scene ("help", BuildHelp);
		Scene ("levelMenu", BuildMenu);
		for (int level = 1; level <= 5; level++) {
			int number = level;
			Scene ("Level" + level, () => BuildLevel (number));
		}
		AddVehicle ("bike1", 1.0f, 0.5f, 2.2f, false, false);
		AddVehicle ("auto", 1.2f, 0.7f, 2.0f, false, false);
		AddVehicle ("sedan", 1.6f, 0.8f, 2.0f, false, false);
		AddVehicle ("TestCar", 1.6f, 0.8f, 2.0f, false, false);
		AddVehicle ("Bus", 2.4f, 1.0f, 1.6f, true, false);
		AddVehicle ("ambulance", 1.8f, 0.9f, 2.4f, false, true);

		GameObject pedestrian = Make ("Pedestrian", null, 0, 0);
		PedestrianController walker = pedestrian.AddComponent<PedestrianController> ();
		walker.minDistance = 0.1f;
		walker.halfWidth = 0.2f;
		pedestrian.AddComponent<Animator> ();
		pedestrian.AddComponent<CircleCollider2D> ().radius = 0.3f;
		Engine.AddPrefab ("others/Pedestrian", pedestrian);

		GameObject marker = Make ("marker", null, 0, 0);
		marker.AddComponent<DestroySelf> ();
		Trigger (marker.AddComponent<CircleCollider2D> (), 0.3f);
		Engine.AddPrefab ("flag_marker/marker", marker);

		foreach (string popup in new[] { "plus_one", "plus_three", "plus_five", "plus_thirty" }) {
			GameObject image = Make (popup, null, 0, 0);
			image.AddComponent<DestroyAnimObject> ();
			image.AddComponent<Animator> ().endEvent = "onAnimEnd";
			Engine.AddPrefab ("images/" + popup, image);
		}
	}

	static void Scene (string name, System.Action build) {
		Engine.Scenes[name] = () => {
			OnClicks.Clear ();
			build ();
		};
	}

	/// <summary>
	/// Sets the OnClick of each named object of the scene to call that command on the script.
	/// </summary>
	static void Bind (MonoBehaviour script, Dictionary<string, string> commands) {
		foreach (KeyValuePair<string, string> command in commands) {
			OnClicks.Add (new OnClick { button = GameObject.Find (command.Key), script = script, command = command.Value });
		}
	}

	static GameObject Make (string name, Transform parent, float x, float y, float angle = 0) {
		GameObject gameObject = new GameObject (name);
		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = new Vector3 (x, y, 0);
		gameObject.transform.localEulerAngles = new Vector3 (0, 0, angle);
		return gameObject;
	}

	static GameObject Label (string name, Transform parent = null) {
		GameObject label = Make (name, parent, 0, 0);
		label.AddComponent<Text> ();
		return label;
	}

	static void Trigger (CircleCollider2D collider, float radius) {
		collider.isTrigger = true;
		collider.radius = radius;
	}

	static void BuildHelp () {
		HelpController controller = Make ("HelpController", null, 0, 0).AddComponent<HelpController> ();
		controller.helpObjects = new GameObject[8];
		for (int i = 0; i < 8; i++) {
			controller.helpObjects[i] = Make ("Help" + (i + 1), null, 0, 0);
			controller.helpObjects[i].SetActive (false);
		}
		Label ("ButtonText");
		Label ("HelpText");
		Bind (controller, new Dictionary<string, string> { { "ButtonText", "onNextPress" } });
	}

	static void BuildMenu () {
		LoadLevels menu = Make ("LevelMenu", null, 0, 0).AddComponent<LoadLevels> ();
		foreach (string name in new[] { "CoinsText", "ChooseLevel", "IAP1000Text", "IAP2000Text", "AdText", "LeaderBoardText",
			"LevelTimerText1", "LevelTimerText2", "LevelTimerText3", "LevelTimerText4", "LevelTimerText5",
			"RankLevel1", "RankLevel2", "RankLevel3", "RankLevel4", "RankLevel5" }) {
			Label (name);
		}
		Dictionary<string, string[]> panels = new Dictionary<string, string[]> {
			{ "ConfirmationPanel", new[] { "ConfirmationText", "ConfirmOKText", "ConfirmCancelText" } },
			{ "IAPConfirmationPanel", new[] { "IAPConfirmationText", "IAPOKText", "IAPCancelText" } },
			{ "MessagePanel", new[] { "MessageText", "MessageOKText" } },
			{ "SheriffPanel", new[] { "SheriffText", "SheriffOKText" } }
		};
		foreach (KeyValuePair<string, string[]> panel in panels) {
			Transform parent = Make (panel.Key, null, 0, 0).transform;
			foreach (string name in panel.Value) {
				Label (name, parent);
			}
		}
		Make ("SoundButton", null, 0, 0).AddComponent<AudioSource> ();
		menu.soundOn = Make ("soundOn", null, 0, 0);
		menu.soundOff = Make ("soundOff", null, 0, 0);
		for (int level = 1; level <= 5; level++) {
			Make ("ButtonL" + level, null, 0, 0).AddComponent<Button> ();
		}
		Make ("LockImage4", null, 0, 0);
		Make ("LockImage5", null, 0, 0);
		Make ("AdButton", null, 0, 0).AddComponent<Button> ();
		Make ("WebsiteButton", null, 0, 0);
		Bind (menu, new Dictionary<string, string> {
			{ "ButtonL1", "loadLevel 1" }, { "ButtonL2", "loadLevel 2" }, { "ButtonL3", "loadLevel 3" },
			{ "ButtonL4", "loadLevel 4" }, { "ButtonL5", "loadLevel 5" },
			{ "LockImage4", "lockImage4" }, { "LockImage5", "lockImage5" },
			{ "ConfirmOKText", "startPurchase" }, { "ConfirmCancelText", "closeDialog" },
			{ "MessageOKText", "closeMessagePanel" }, { "SheriffOKText", "closeSheriffPanel" },
			{ "IAP1000Text", "buy1000Coins" }, { "IAP2000Text", "buy2000Coins" },
			{ "IAPOKText", "startIAP" }, { "IAPCancelText", "closeIAPDialog" },
			{ "AdButton", "launchAdFor20Coins" }, { "SoundButton", "toggleSound" },
			{ "LeaderBoardText", "showLeaderboard" }, { "WebsiteButton", "launchWebsite" }
		});
	}

	static void BuildLevel (int level) {
		Make ("Camera", null, 0, 0).AddComponent<Camera> ().orthographicSize = 5;
		GameObject score = Label ("Score");
		score.transform.position = new Vector3 (-7, 4.2f, 0);
		Scoring scoring = score.AddComponent<Scoring> ();
		scoring.soomlaLevel = level;
		scoring.levelDataFileName = "level1";
		Label ("TimeLeft").transform.position = new Vector3 (0, 4.2f, 0);
		ScreenRelativePosition pauseButton = Make ("PauseButton", null, 0, 0).AddComponent<ScreenRelativePosition> ();
		pauseButton.screenEdge = ScreenRelativePosition.ScreenEdge.RIGHT;
		pauseButton.xOffset = -0.8f;
		pauseButton.yOffset = 4.2f;
		Make ("Badge", null, 5, 4.2f);

		Transform gameOver = Make ("Canvas1", null, 0, 0).transform;
		foreach (string name in new[] { "GameOver", "RestartText", "ExitText1", "TimeSpent" }) {
			Label (name, gameOver);
		}
		GameObject refill = Make ("RefillButton", gameOver, 0, 0);
		refill.AddComponent<Button> ();
		Label ("RefillText", refill.transform);

		Transform pause = Make ("Canvas2", null, 0, 0).transform;
		Label ("ResumeText", pause);
		Label ("ExitText", pause);
		GameObject delete = Make ("DeleteVehicle", pause, 0, 0);
		delete.AddComponent<Button> ();
		Label ("DeleteVehicleText", delete.transform);
		Bind (scoring, new Dictionary<string, string> {
			{ "PauseButton", "pauseGame" }, { "ResumeText", "resumeGame" }, { "ExitText", "exitLevel" },
			{ "DeleteVehicle", "deleteNResumeGame" }, { "RestartText", "restartLevel " + level },
			{ "ExitText1", "exitLevel" }, { "RefillButton", "refillNResume" }
		});

		BuildRoad ();
	}

	static void BuildRoad () {
		NavPoint[,] east = new NavPoint[eastY.Length, eastX.Length];
		for (int route = 0; route < eastY.Length; route++) {
			for (int i = 0; i < eastX.Length; i++) {
				east[route, i] = Point ("Nav_East_" + route + "_" + i, eastX[i], eastY[route]);
				east[route, i].directionIds[0] = i;
				east[route, i].routes[0] = route;
				east[route, i].isRouteChangeAllowed = i != crossing - 1 && i != crossing;
			}
		}
		for (int route = 0; route < eastY.Length; route++) {
			for (int i = 0; i + 1 < eastX.Length; i++) {
				east[route, i].next[0] = east[route, i + 1];
				if (route > 0) {
					east[route, i].nextLower[0] = east[route - 1, i + 1];
				}
				if (route + 1 < eastY.Length) {
					east[route, i].nextHigher[0] = east[route + 1, i + 1];
				}
			}
		}
		east[0, busStop].isBusStop = true;

		NavPoint previous = null;
		for (int i = 0; i < northY.Length; i++) {
			int lane = System.Array.IndexOf (eastY, northY[i]);
			NavPoint point = lane >= 0 ? east[lane, crossing] : Point ("Nav_North_" + i, northX, northY[i]);
			point.directionIds[1] = i;
			point.routes[1] = 0;
			if (previous != null) {
				previous.next[1] = point;
			}
			previous = point;
		}

		Make ("SpawnEast", null, -10, -1);
		Make ("SpawnNorth", null, northX, -9.5f, 90);
		Exit ("ExitEast", 0, 9, -1.75f, 4, 4);
		Exit ("ExitNorth", 1, northX, 8.5f, 3, 4);
		Make ("PedestrianArea", null, -4, 1);
		GameObject kerb = Make ("Boundary", null, -2.3f, -0.1f);
		kerb.AddComponent<BoxCollider2D> ().size = new Vector2 (9.4f, 0.4f);
		kerb.AddComponent<StopMovementOnCollide> ();
	}

	static NavPoint Point (string name, float x, float y) {
		GameObject gameObject = Make (name, null, x, y);
		Trigger (gameObject.AddComponent<CircleCollider2D> (), 0.5f);
		NavPoint point = gameObject.AddComponent<NavPoint> ();
		for (int direction = 0; direction < point.directionIds.Length; direction++) {
			point.directionIds[direction] = -1;
			point.routes[direction] = -1;
		}
		return point;
	}

	static void Exit (string name, int direction, float x, float y, float width, float height) {
		GameObject exit = Make (name, null, x, y);
		exit.AddComponent<UpdateScoreDestroy> ().direction = direction;
		BoxCollider2D box = exit.AddComponent<BoxCollider2D> ();
		box.size = new Vector2 (width, height);
		box.isTrigger = true;
	}

	/// <summary>
	/// A vehicle prefab: the body, then its children in the order VehicleController reads them
	/// (0 Navigator, 1 control mark, 2 stuck mark), its outline points and the route symbol.
	/// </summary>
	static void AddVehicle (string name, float length, float width, float speed, bool isPublicTransport, bool isEmergencyOrVip) {
		GameObject vehicle = Make (name, null, 0, 0);
		VehicleController controller = vehicle.AddComponent<VehicleController> ();
		controller.moveSpeed = speed;
		controller.minDistance = 0.5f;
		controller.halfWidth = isPublicTransport ? 0.2f : width / 2;
		controller.isPublicTransport = isPublicTransport;
		controller.isEmergencyOrVip = isEmergencyOrVip;
		controller.defaultSprite = new Sprite { name = name };
		controller.controlSprite = new Sprite { name = name + "_control" };
		vehicle.AddComponent<SpriteRenderer> ().sprite = controller.defaultSprite;
		vehicle.AddComponent<BoxCollider2D> ().size = new Vector2 (length, width);
		vehicle.AddComponent<AudioSource> ();

		float front = length / 2, side = width / 2;
		GameObject navigator = Make ("Navigator", vehicle.transform, front, 0);
		navigator.layer = navigatorLayer;
		navigator.AddComponent<Navigator> ();
		Trigger (navigator.AddComponent<CircleCollider2D> (), 0.3f);
		Make ("ControlMark", vehicle.transform, 0, 0).SetActive (false);
		Make ("StuckMark", vehicle.transform, 0, 0).SetActive (false);
		Make ("frontCircle", vehicle.transform, front + 0.1f, 0);
		Make ("rearCircle", vehicle.transform, -front - 0.1f, 0);
		Make ("leftRear", vehicle.transform, -front, side);
		Make ("leftFront", vehicle.transform, front, side);
		Make ("rightRear", vehicle.transform, -front, -side);
		Make ("rightFront", vehicle.transform, front, -side);
		Make ("leftCenter", vehicle.transform, 0, side);
		Make ("rightCenter", vehicle.transform, 0, -side);
		GameObject symbol = Make ("RouteSymbol", vehicle.transform, 0, 0);
		symbol.AddComponent<SpriteRenderer> ();
		symbol.AddComponent<RouteSymbol> ();
		Engine.AddPrefab ("vehicles/" + name, vehicle);
	}
}
