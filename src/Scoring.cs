/*
 * Runs one level of a traffic-routing game. Awake reads a JSON level file from Resources and uses
 * it to build, for each direction, route lists of NavPoints, along with spawn points, spawn
 * weights, scorers and pedestrian areas. Each frame, Update turns a tap into a steering target for
 * the selected vehicle and spawns vehicles and pedestrians on timers, drawing from weighted
 * buckets. Other components call updateScore, the route lookups and the public-vehicle registry.
 * The ReduceTime coroutine counts the timer down, each scored vehicle adds three seconds up to the
 * cap, and reaching zero freezes time and shows the game-over canvas. The score is the store's
 * coin balance, which pays for refills and deletions and is reported to leaderboards and
 * achievements.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Soomla.Levelup;
using UnityEngine.SocialPlatforms;
using Soomla.Store;
using GooglePlayGames;

/// <summary>
/// Awake finds many scene objects by name and calls GetComponent on the results, so a missing or
/// renamed object makes it throw a NullReferenceException.
/// </summary>
public class Scoring : MonoBehaviour {
    /// <summary>
    /// Per-direction values read from the level JSON and returned by directionLabel, indexed by
    /// direction.
    /// </summary>
    int[] directionLabels;
    string[] gameVehiclesDirections;
    /// <summary>
    /// File name under Resources/levelData, given without extension, that Awake loads as a
    /// TextAsset.
    /// </summary>
    public string levelDataFileName;
    /// <summary>
    /// One-based level number used to build the Soomla level and score ids and to index
    /// gPlayLeaderboards at soomlaLevel-1, so it must lie between 1 and 5.
    /// </summary>
    public int soomlaLevel;
    /// <summary>
    /// Nested lists where navIds[direction][route] holds that route's NavPoints in travel order,
    /// with the starter first.
    /// </summary>
    ArrayList navIds = null;
    /// <summary>
    /// The vehicle that taps steer, set by setSelectedVehicle and cleared by removeSelectedVehicle.
    /// </summary>
    GameObject selectedVehicle = null;
    VehicleController selectedController = null;
    public bool isTesting = false;
    Camera mainCamera;
    Vector3 moveDirection;
    Vector3 moveToward;
    GameObject marker;
    GameObject canvas1, canvas2;
    GameObject deleteButton, refillButton;
    Text text, timeText, timeSpent, refillText, removeText, exitText;
    int score;
    /// <summary>
    /// Number of vehicles already placed in the scene, used as an offset so spawned vehicle names
    /// continue after them.
    /// </summary>
    int gameVehicles;
    /// <summary>
    /// Live vehicles counted toward the spawn cap of 8; it rises on a successful spawn and falls in
    /// updateScore for non-pedestrians.
    /// </summary>
    int currentGameVehicles;
    int[] directionInitRotation;
    bool isGamePaused = false, isGameOver = false, isDeleteMode = false;
    float soundLevel;
    Score levelUpScore;
    /// <summary>
    /// Live emergency vehicles; while it is above zero the spawn loops redraw rather than pick
    /// another emergency type.
    /// </summary>
    int emergencyOrVipVehicleCount = 0, maxTimeLeft = 15, timeLeft = 15;
    int createcount = 0, pedestrianCount = 0;
    GameObject[] directionInit = new GameObject[6];
    /// <summary>
    /// Prefab names under Resources/vehicles, index-aligned with vehiclesWeight, which Awake
    /// replaces from JSON; fillVehiclesBucket reads a weight for every name, so the JSON list needs
    /// at least six entries.
    /// </summary>
    string[] vehicles = {"bike1", "auto", "sedan", "TestCar", "Bus", "ambulance"};
    int[] vehiclesWeight = {3, 3, 2, 2, 1, 1};
    /// <summary>
    /// The index is the direction and the value is how many copies of it fillDirectionsBucket adds,
    /// so directions are drawn in proportion to weight.
    /// </summary>
    int[] directionWeights = {3, 3, 1};
    /// <summary>
    /// Bag of direction indexes that Update draws and removes one at a time, refilled when it drops
    /// below 5.
    /// </summary>
    ArrayList currentDirectionsBucket = new ArrayList();
	ArrayList noCurvedRouteVehicles = new ArrayList();
    ArrayList nonNotoriousVehicles = new ArrayList();
    ArrayList emergencyOrVipVehicles = new ArrayList();
    ArrayList currentVehiclesBucket = new ArrayList();
    ArrayList currentPedBucket = new ArrayList{0, 0, 0, 0, 1, 1, 1, 1};
    ArrayList curvedDirectionsList = new ArrayList();
    float lastCreateTime;
    float lastPedesCreateTime;
    GameObject[] pedestrianAreas = new GameObject[2];
    /// <summary>
    /// Score trackers indexed by direction; each spawned or preplaced vehicle is registered with
    /// the one for its direction.
    /// </summary>
    UpdateScoreDestroy[] scorer = new UpdateScoreDestroy[6];
    /// <summary>
    /// Seconds between vehicle spawns and between pedestrian spawns; Awake overwrites both from
    /// JSON.
    /// </summary>
    float instantiateThres = 1.5f, instantiateThresPed = 3.0f;
    bool isThresReduced = false;
    SmartLocalization.LanguageManager languageManager = null;
    /// <summary>
    /// Maps a pedestrian-area index to the VehicleController registered there, with at most one per
    /// area.
    /// </summary>
    Hashtable publicVehicles = new Hashtable();
    /// <summary>
    /// The earned flags are loaded from PlayerPrefs so that achievements already marked as earned
    /// are not reported again.
    /// </summary>
    bool isSocialActive = false, is50Earned = false, is100Earned = false, is500Earned = false;
    GameObject pauseButton, badge;
    Vector2 pauseButtonPosition;
    Soomla.Levelup.Level currentLevel;
    int coins_purchased;

    /// <summary>
    /// Indexed by soomlaLevel-1 in OnDestroy, so each of the five levels reports to its own entry.
    /// </summary>
    string[] gPlayLeaderboards = {
        "LEADERBOARD_ID_LEVEL_1",
        "LEADERBOARD_ID_LEVEL_2",
        "LEADERBOARD_ID_LEVEL_3",
        "LEADERBOARD_ID_LEVEL_4",
        "LEADERBOARD_ID_LEVEL_5",
    };

    /// <summary>
    /// Slowest duration recorded for this level before the run; ReduceTime shows the badge once the
    /// current play time passes it.
    /// </summary>
    long currentRecordMillis;

    /// <summary>
    /// Runs before Start, so every list Update and ReduceTime rely on is built before the first
    /// frame or coroutine tick.
    /// </summary>
    void Awake() {
        languageManager = SmartLocalization.LanguageManager.Instance;
        SmartLocalization.SmartCultureInfo systemLanguage = languageManager.GetSupportedSystemLanguage();
        languageManager.ChangeLanguage(systemLanguage);

        mainCamera = GameObject.Find("Camera").GetComponent<Camera>();
        timeText = GameObject.Find("TimeLeft").GetComponent<Text>();
        Text gameOverText = GameObject.Find("GameOver").GetComponent<Text>();
        gameOverText.text = languageManager.GetTextValue("Play.GameOver");
        Text restartText = GameObject.Find("RestartText").GetComponent<Text>();
        restartText.text = languageManager.GetTextValue("Play.Restart");
        Text resumeText = GameObject.Find("ResumeText").GetComponent<Text>();
        resumeText.text = languageManager.GetTextValue("Play.Resume");
        Text exitText1 = GameObject.Find("ExitText1").GetComponent<Text>();
        exitText1 .text = languageManager.GetTextValue("Play.Exit");
        Text exitText2 = GameObject.Find("ExitText").GetComponent<Text>();
        exitText2.text = languageManager.GetTextValue("Play.Exit");
        timeSpent = GameObject.Find("TimeSpent").GetComponent<Text>();
        timeSpent.text = LoadLevels.getStringForTimer(0);
        refillText = GameObject.Find("RefillText").GetComponent<Text>();
        refillText.text = languageManager.GetTextValue("Play.Refill");
        removeText = GameObject.Find("DeleteVehicleText").GetComponent<Text>();
        removeText.text = languageManager.GetTextValue("Play.Remove.Vehicle");

        deleteButton = GameObject.Find("DeleteVehicle");
        refillButton = GameObject.Find("RefillButton");

        pauseButton = GameObject.Find("PauseButton");
        badge = GameObject.Find("Badge");
        badge.SetActive(false);

        canvas1 = GameObject.Find("Canvas1");
        canvas1.SetActive(false);
        canvas2 = GameObject.Find("Canvas2");
        canvas2.SetActive(false);

        noCurvedRouteVehicles.Add("Bus");
        nonNotoriousVehicles.Add("Bus");
        emergencyOrVipVehicles.Add("ambulance");
        marker = Resources.Load<GameObject>("flag_marker/marker");
        text = GameObject.Find("Score").GetComponent<Text>();
        text.text = 0 + "";
        // Resources.Load returns null for a missing file, in which case reading textFile.text
        // throws.
        TextAsset textFile = Resources.Load("levelData/" + levelDataFileName) as TextAsset;
        JSONObject jsonObject = new JSONObject(textFile.text);

        int directionCount = (int)(jsonObject["directionCount"].n);
        int maxRoutes = (int)(jsonObject["maxRoutes"].n);
        int maxNavIds = (int)(jsonObject["maxNavIds"].n);

        maxTimeLeft = (int)(jsonObject["maxTimeLeft"].n);
        timeLeft = maxTimeLeft;
        // The label shows only secs, so maxTimeLeft above 59 seconds displays only the
        // remainder.
        int secs = timeLeft % 60;
        timeText.text = string.Format("{0:00}", secs);

        //Decides time threshold for each level
        instantiateThres = jsonObject["instantiateThres"].n;
        instantiateThresPed = jsonObject["instantiateThresPed"].n;

        // Builds an empty directionCount by maxRoutes grid first, so each starter's direction and
        // route from JSON must fall inside it.
        navIds = new ArrayList();
        for (int i = 0; i < directionCount; i++) {
            navIds.Add(new ArrayList());
            for (int j = 0; j < maxRoutes; j++) {
                ((ArrayList)navIds[i]).Add(new ArrayList());
            }
        }

        // For each starter, the code adds the starter NavPoint and then follows next[direction]
        // for up to maxNavIds links. For example, with maxNavIds 3 and a chain A→B→C→D→E, the list
        // becomes [A,B,C,D]. Two starters with the same direction and route append to the same
        // list.
        JSONObject starterJSON = jsonObject["starters"];
        for (int i = 0; i < starterJSON.Count; i++) {
            string navName = starterJSON[i]["nav"].str;
            int direction = (int)(starterJSON[i]["direction"].n);
            int route = (int)(starterJSON[i]["route"].n);

            NavPoint navPoint = GameObject.Find(navName).GetComponent<NavPoint>();
            int count = 0;

            ((ArrayList)((ArrayList)navIds[direction])[route]).Add(navPoint);
            if (navPoint != null) {
                for (; navPoint.next[direction] != null && count < maxNavIds; navPoint = navPoint.next[direction], count++) {
                    ((ArrayList)((ArrayList)navIds[direction])[route]).Add(navPoint.next[direction]);
                }
            }
        }

        // Directions listed here count as curved, and vehicles in noCurvedRouteVehicles are never
        // spawned on them.
        JSONObject curvedDirectionsJSON = jsonObject["curvedDirections"];
        for (int i = 0; i < curvedDirectionsJSON.Count; i++) {
            curvedDirectionsList.Add((int)(curvedDirectionsJSON[i].n));
        }

        JSONObject vehiclesWeightJSON = jsonObject["vehiclesWeight"];
        vehiclesWeight = new int[vehiclesWeightJSON.Count];
        for (int i = 0; i < vehiclesWeightJSON.Count; i++) {
            vehiclesWeight[i] = (int)(vehiclesWeightJSON[i].n);
        }

        JSONObject directionWeightsJSON = jsonObject["directionWeights"];
        directionWeights = new int[directionWeightsJSON.Count];
        for (int i = 0; i < directionWeightsJSON.Count; i++) {
            directionWeights[i] = (int)(directionWeightsJSON[i].n);
        }

        // Spawn positions per direction, paired with directionInitRotation, which gives the spawn
        // z rotation in degrees for the same index.
        JSONObject directionInitialJSON = jsonObject["directionInit"];
        directionInit = new GameObject[directionInitialJSON.Count];
        for (int i = 0; i < directionInitialJSON.Count; i++) {
            directionInit[i] = GameObject.Find(directionInitialJSON[i].str);
        }

        JSONObject directionInitializingRotationJSON = jsonObject["directionInitRotation"];
        directionInitRotation = new int[directionInitializingRotationJSON.Count];
        for (int i = 0; i < directionInitializingRotationJSON.Count; i++) {
            directionInitRotation[i] = (int)(directionInitializingRotationJSON[i].n);
        }

        JSONObject scorersJSON = jsonObject["scorers"];
        scorer = new UpdateScoreDestroy[scorersJSON.Count];
        for(int i = 0; i < scorersJSON.Count; i++) {
            scorer[i] = GameObject.Find(scorersJSON[i].str).GetComponent<UpdateScoreDestroy>();
        }

        JSONObject directionLabelJSON = jsonObject["directionLabels"];
        directionLabels = new int[directionLabelJSON.Count];
        for (int i = 0; i < directionLabelJSON.Count; i++) {
            directionLabels[i] = (int)(directionLabelJSON[i].n);
        }

        // Preplaced vehicles are registered with the scorer of their own direction, so each
        // controller.direction must be a valid scorer index.
        JSONObject gameVehiclesJSON = jsonObject["gameVehicles"];
        gameVehicles = gameVehiclesJSON.Count;
        currentGameVehicles = gameVehicles;
        for (int i = 0; i < gameVehiclesJSON.Count; i++) {
            VehicleController controller = GameObject.Find(gameVehiclesJSON[i].str).GetComponent<VehicleController>();
            scorer[controller.direction].addNewVehicle(controller.gameObject);
        }

        // The array index of each area becomes the pdArea id given to pedestrians and used as the
        // key in publicVehicles.
        JSONObject pedestrianAreasJSON = jsonObject["pedestrianAreas"];
        pedestrianAreas = new GameObject[pedestrianAreasJSON.Count];
        for (int i = 0; i < pedestrianAreasJSON.Count; i++) {
            pedestrianAreas[i] = GameObject.Find(pedestrianAreasJSON[i].str);
        }

        if (PlayerPrefs.GetInt("GCActive", 0) == 1) {
            isSocialActive = true;
        }
        if (PlayerPrefs.GetInt("50earned", 0) == 1) {
            is50Earned = true;
        }
        if (PlayerPrefs.GetInt("100earned", 0) == 1) {
            is100Earned = true;
        }
        if (PlayerPrefs.GetInt("500earned", 0) == 1) {
            is500Earned = true;
        }
    }

    /// <summary>
    /// ReduceTime starts before currentLevel is assigned, but it waits one second before its first
    /// use of currentLevel, by which time Start has finished. The score starts at the whole coin
    /// balance, and coins_purchased is later subtracted when reporting.
    /// </summary>
    void Start() {
        StartCoroutine("ReduceTime");

        currentLevel = SoomlaLevelUp.GetLevel("level" + soomlaLevel);
        levelUpScore = SoomlaLevelUp.GetScore("coinScore_level" + soomlaLevel);
        currentLevel.Start();
        currentRecordMillis = currentLevel.GetSlowestDurationMillis();

        score = StoreInventory.GetItemBalance("coin_currency_ID");
        text.text = score + "";
        coins_purchased = PlayerPrefs.GetInt("coins_purchased", 0);
    }

    /// <summary>
    /// Ends level timing, then reports coins earned minus coins purchased, and the play time in
    /// whole seconds for this level; both result callbacks are ignored.
    /// </summary>
    void OnDestroy() {
        currentLevel.End(true);

        Social.ReportScore(score - coins_purchased, "LEADERBOARD_ID_COINS", (bool success) => {
        });
        Social.ReportScore(currentLevel.GetPlayDurationMillis()/1000, gPlayLeaderboards[soomlaLevel-1], (bool success) => {
        });
    }

    /// <summary>
    /// While paused or over, nothing happens: no steering, no vehicle spawns and no pedestrian
    /// spawns.
    /// </summary>
    void Update () {
        if (isGameOver || isGamePaused)
            return;

        // Reacts only to a single touch or a held Fire1, and only when no IMGUI control holds the
        // hot control.
        if ((Input.touchCount == 1) || (Input.GetButton("Fire1"))) {
            if (GUIUtility.hotControl == 0) {

                Vector3 flagPosition = mainCamera.ScreenToWorldPoint(Input.mousePosition);
                flagPosition.z = 6.0f;
                pauseButtonPosition = pauseButton.transform.position;
                // A press within 0.81 world units of the pause button is ignored, so pressing
                // pause does not also place a flag.
                if (selectedVehicle != null && Vector2.Distance(pauseButtonPosition, flagPosition) > 0.81) {
                    VehicleController controller = (VehicleController)(selectedVehicle.GetComponent(typeof(VehicleController)));
                    Vector3 decisionPosition = controller.getDecisionPosition();
                    
                    if (Input.GetButton("Fire1")) {
                        moveToward = mainCamera.ScreenToWorldPoint(Input.mousePosition);
                    }
                    else {
                        moveToward = mainCamera.ScreenToWorldPoint(Input.GetTouch(0).position);
                    }
                    // The target is moved onto the decision point's z plane so the direction and
                    // distance below are measured in 2D.
                    moveToward.z = decisionPosition.z;

                    moveDirection = moveToward - decisionPosition;
                    moveDirection.z = 0;
                    moveDirection.Normalize();

                    // A target closer than the controller's minimum distance is ignored, because
                    // it would give an unsteady direction.
                    if (Vector3.Distance(moveToward, decisionPosition) < controller.getMinDistance()) {
                        return;
                    }
                    // Atan2 gives an angle from -180 to 180, which is moved into 0 to 360 and
                    // compared with the decision angle. Example: a tap straight down gives -90,
                    // which becomes 270; with a decision angle of 90, dAngle is 180, so the tap is
                    // accepted in the reverse band and angle becomes 90.
                    float angle = Mathf.Atan2(moveDirection.y, moveDirection.x) * Mathf.Rad2Deg;
                    float cnvtAngle = angle;
                    if (cnvtAngle < 0)
                        cnvtAngle += 360;

                    float dAngle = cnvtAngle - controller.getDecisionAngle();
                    if (dAngle < 0)
                        dAngle = 360 + dAngle;
                    bool isAccepted = false;
                    // Accepts taps within 45 degrees of the decision angle or of its opposite;
                    // taps closer to perpendicular are rejected.
                    if (dAngle < 45 || (dAngle > 135 && dAngle < 225) || dAngle > 315) {
                        isAccepted = true;
                    }
                    else
                        isAccepted = false;
                    // For a backward tap the angle passed to moveTo is turned 180 degrees so it
                    // lies near the decision angle instead of opposite it.
                    if (dAngle > 135 && dAngle < 225) {
                        angle += 180;
                    }
                    if (isAccepted) {
                        // The flag is placed at the raw press position with z 6, not at
                        // moveToward.
                        GameObject newFlag = (GameObject)Instantiate(marker, flagPosition, Quaternion.identity);
                        controller.moveTo(moveToward, angle, newFlag);
                    }
                }
            }
        }

        // Once play passes 60 seconds the spawn interval is divided by 1.5, a single time.
        if (!isThresReduced && currentLevel != null && currentLevel.GetPlayDurationMillis()/1000 > 60) {
            instantiateThres /= 1.5f;
            isThresReduced = true;
        }

        // Spawns only when the interval has passed since the last successful spawn and fewer than
        // 8 vehicles are live.
        if (Time.time - lastCreateTime > instantiateThres && currentGameVehicles < 8) {
            // fillDirectionsBucket appends without clearing, so leftover entries stay in the bag;
            // weights {3,3,1} add seven entries.
            if (currentDirectionsBucket.Count < 5) {
                fillDirectionsBucket();
            }
            // If every direction weight is zero the bag stays empty, and this return also skips
            // pedestrian spawning for the frame.
            if (currentDirectionsBucket.Count == 0) {
                return;
            }
            int randNum = Random.Range(0, currentDirectionsBucket.Count);
            if (randNum == currentDirectionsBucket.Count) {
                randNum--;
            }
            int direction = (int)(currentDirectionsBucket[randNum]);
            // The drawn direction is used up even if no vehicle ends up spawning on it.
            currentDirectionsBucket.RemoveAt(randNum);

            if (currentVehiclesBucket.Count < 5) {
                fillVehiclesBucket();
            }

            // Route 0 is tried first, and only if the spawn point has no collider within 2.5 units
            // and its first NavPoint is neither planned nor occupied.
            NavPoint navPoint = getNavPoint(direction, 0, 0);
            if (navPoint != null && Physics2D.OverlapCircleAll(directionInit[direction].transform.position, 2.5f).Length < 1 && !navPoint.isPlanned() && !navPoint.isOccupied()) {

                // The inner loop redraws while a no-curve vehicle meets a curved direction. The
                // outer loop redraws while an emergency vehicle is drawn and one is already live.
                int i = -1;
                int iter = 0;
                do {
                    do {
                        i = Random.Range(0, currentVehiclesBucket.Count);
                        if (i == currentVehiclesBucket.Count) {
                            i--;
                        }
                        // iter counts draws across both loops, so from the tenth draw onward every
                        // draw rebuilds the vehicle bucket and appends more directions.
                        if (++iter > 9) {
                            fillDirectionsBucket();
                            fillVehiclesBucket();
                        }
                    } while (noCurvedRouteVehicles.Contains(currentVehiclesBucket[i]) && isDirectionCurved(direction));
                } while(emergencyOrVipVehicleCount > 0 && emergencyOrVipVehicles.Contains(currentVehiclesBucket[i]));

                string randVehicle = (string)(currentVehiclesBucket[i]);
                currentVehiclesBucket.RemoveAt(i);
                // Counted before the spawn attempt, and the count is undone below if tryToMove
                // fails.
                if (emergencyOrVipVehicles.Contains(randVehicle)) {
                    emergencyOrVipVehicleCount++;
                }

                GameObject vehicle = (GameObject)Instantiate(Resources.Load<GameObject>("vehicles/" + randVehicle), directionInit[direction].transform.position, Quaternion.Euler(0, 0, directionInitRotation[direction]));
                createcount++;

                // Names continue after the preplaced vehicles; with 3 preplaced and createcount 1,
                // a sedan is named sedan4.
                vehicle.name =  (randVehicle + (gameVehicles + createcount));
                VehicleController controller = (VehicleController)(vehicle.GetComponent(typeof(VehicleController)));
                controller.direction = direction;
                controller.route = 0;
                scorer[direction].addNewVehicle(vehicle);

                // On failure the vehicle is destroyed and lastCreateTime is left unchanged, so
                // another spawn is tried on the next frame.
                bool gotMove = controller.tryToMove(navPoint.transform.position);
                if (gotMove) {
                    lastCreateTime = Time.time;
                    currentGameVehicles++;
                }
                else {
                    if (emergencyOrVipVehicles.Contains(randVehicle)) {
                        emergencyOrVipVehicleCount--;
                    }
                    Destroy(vehicle);
                }
            }
            else if (((ArrayList)((ArrayList)navIds[direction])[1]).Count > 1) {
                navPoint = getNavPoint(direction, 1, 0);
                if (navPoint != null && Physics2D.OverlapCircleAll(directionInit[direction].transform.position, 2.5f).Length < 1 && !navPoint.isPlanned() && !navPoint.isOccupied()) {

                    int i = -1;
                    do {
                        do {
                            do {
                                i = Random.Range(0, currentVehiclesBucket.Count);
                                if (i == currentVehiclesBucket.Count) {
                                    i--;
                                }
                            } while (noCurvedRouteVehicles.Contains(currentVehiclesBucket[i]) && isDirectionCurved(direction));
                        } while (emergencyOrVipVehicleCount > 0 && emergencyOrVipVehicles.Contains(currentVehiclesBucket[i]));
                    } while (nonNotoriousVehicles.Contains(currentVehiclesBucket[i]));

                    string randVehicle = (string)(currentVehiclesBucket[i]);
                    currentVehiclesBucket.RemoveAt(i);
                    if (emergencyOrVipVehicles.Contains(randVehicle)) {
                        emergencyOrVipVehicleCount++;
                    }

                    GameObject vehicle = (GameObject)Instantiate(Resources.Load<GameObject>("vehicles/" + randVehicle), directionInit[direction].transform.position, Quaternion.Euler(0, 0, directionInitRotation[direction]));
                    createcount++;

                    vehicle.name = (randVehicle + (gameVehicles + createcount));
                    VehicleController controller = (VehicleController)(vehicle.GetComponent(typeof(VehicleController)));
                    controller.direction = direction;
                    controller.route = 1;
                    scorer[direction].addNewVehicle(vehicle);

                    bool gotMove = controller.tryToMove(navPoint.transform.position);
                    if (gotMove) {
                        lastCreateTime = Time.time;
                        currentGameVehicles++;
                    }
                    else {
                        if (emergencyOrVipVehicles.Contains(randVehicle)) {
                            emergencyOrVipVehicleCount--;
                        }
                        Destroy(vehicle);
                    }
                }
            }
        }

        // Each area tries three spots, at its centre and one unit to either side on x, with
        // pedestrians facing the area's z rotation minus 90. The timer resets only when a
        // pedestrian is created, so failed attempts repeat every frame.
        if (Time.time - lastPedesCreateTime > instantiateThresPed) {
            for (int i = 0; i < pedestrianAreas.Length; i++) {
                GameObject pdArea = pedestrianAreas[i];
                tryCreatingPedestrian(pdArea.transform.position, pdArea.transform.rotation.eulerAngles.z - 90, i);
                tryCreatingPedestrian(pdArea.transform.position + new Vector3(1,0,0), pdArea.transform.rotation.eulerAngles.z - 90, i);
                tryCreatingPedestrian(pdArea.transform.position - new Vector3(1,0,0), pdArea.transform.rotation.eulerAngles.z - 90, i);
            }
        }
    }

    /// <summary>
    /// A spot counts as free when nothing lies within 0.5 units or when the first overlapping
    /// collider's name contains Boundary.
    /// </summary>
    private void tryCreatingPedestrian (Vector3 at, float angle, int aPdArea) {
        Collider2D[] overlapColliders = Physics2D.OverlapCircleAll(at, 0.5f);
        bool isFree = (overlapColliders.Length < 1) || overlapColliders[0].name.Contains("Boundary");
        if (isFree) {
            GameObject pedestrian = (GameObject)Instantiate(Resources.Load<GameObject>("others/Pedestrian"), at, Quaternion.Euler(0, 0, angle));

            pedestrian.name = "Pedestrian" + (++pedestrianCount);
            PedestrianController controller = (PedestrianController)(pedestrian.GetComponent(typeof(PedestrianController)));
            controller.pdArea = aPdArea;

            lastPedesCreateTime = Time.time;
        }
    }

    /// <summary>
    /// Called when a vehicle or pedestrian scores. An emergency vehicle gives 5 and frees its
    /// emergency slot; anything else gives 1.
    /// </summary>
    public void updateScore(bool isEmergencyOrVip, bool isPed) {
        int scoreIncrement = 0;
        if (isEmergencyOrVip) {
            emergencyOrVipVehicleCount--;
            scoreIncrement = 5;
        }
        else {
            scoreIncrement = 1;
        }

        Vector3 pos = text.transform.position;
        pos.z = -29f;
        if (scoreIncrement == 1) {
            Instantiate(Resources.Load<GameObject>("images/plus_one"), pos, Quaternion.identity);
        } else {
            Instantiate(Resources.Load<GameObject>("images/plus_five"), pos, Quaternion.identity);
        }

        // Crossing a multiple of 100 adds a bonus of 30, checked before the bonus is added.
        // Example: a score of 98 plus 5 gives (103/100)-(98/100)=1, so the increment becomes 35
        // and the score becomes 133.
        if ((score + scoreIncrement) / 100 - score / 100 > 0) {
            scoreIncrement += 30;
            Instantiate(Resources.Load<GameObject>("images/plus_thirty"), pos, Quaternion.identity);
        }

        if (levelUpScore != null) {
            levelUpScore.Inc(scoreIncrement);
        }

        score += scoreIncrement;

        // Only vehicles add time: 3 seconds capped at maxTimeLeft, so with a cap of 15 and 14 left
        // the timer goes to 15. They also free a spawn slot.
        pos = timeText.transform.position;
        pos.z = -29f;
        if(!isPed) {
            if (timeLeft + 3 > maxTimeLeft) {
                timeLeft = maxTimeLeft;
            } else {
                timeLeft += 3;
            }
            Instantiate(Resources.Load<GameObject>("images/plus_three"), pos, Quaternion.identity);
            currentGameVehicles--;
        }
        
        text.text = score + "";

        // Achievements use the score minus purchased coins, and each is reported at most once per
        // session through its flag.
        if (isSocialActive) {
            if(score - coins_purchased >= 50 && !is50Earned) {
                (Social.Active as PlayGamesPlatform).ReportProgress("ACHIEVEMENT_ID_50_COINS", 100.0, (bool success) => {}); // 50 coins
                is50Earned = true;
            }
            if(score - coins_purchased >= 100 && !is100Earned) {
                (Social.Active as PlayGamesPlatform).ReportProgress("ACHIEVEMENT_ID_100_COINS", 100.0, (bool success) => {}); // 100 coins
                is100Earned = true;
            }
            if(score - coins_purchased >= 500 && !is500Earned) {
                (Social.Active as PlayGamesPlatform).ReportProgress("ACHIEVEMENT_ID_500_COINS", 100.0, (bool success) => {}); // 500 coins
                is500Earned = true;
            }
        }
    }

    /// <summary>
    /// Indexes without bounds checks, so a bad direction, route or id throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public NavPoint getNavPoint(int direction, int route, int id) {
        object navPoint = ((ArrayList)((ArrayList)navIds[direction])[route])[id];
        if (navPoint == null) {
            return null;
        }
        else {
            return (NavPoint)navPoint;
        }
    }

    /// <summary>
    /// A direction or route of -1 returns 100 instead of looking up a list.
    /// </summary>
    public int getRouteLength(int direction, int route) {
        if (direction == -1 || route == -1 || direction > navIds.Count) {
            return 100;
        }
        else {
            return ((ArrayList)((ArrayList)navIds[direction])[route]).Count;
        }
    }

    public bool isDirectionCurved(int direction) {
        if (curvedDirectionsList.Contains(direction)) {
            return true;
        }
        else {
            return false;
        }
    }

    /// <summary>
    /// Resets the previously selected vehicle's sprite before replacing it, even when the same
    /// vehicle is selected again.
    /// </summary>
    public void setSelectedVehicle(GameObject gameObject, VehicleController controller) {
        if (selectedVehicle != null) {
            selectedController.setDefaultSprite();
        }
        selectedVehicle = gameObject;
        selectedController = controller;
    }

    /// <summary>
    /// Clears the selection only when the given object is the one currently selected.
    /// </summary>
    public void removeSelectedVehicle(GameObject gameObject) {
        if (selectedVehicle != null && selectedVehicle.Equals(gameObject)) {
            selectedVehicle = null;
            selectedController = null;
        }
    }

    public int directionLabel(int direction) {
        return directionLabels[direction];
    }

    /// <summary>
    /// The first vehicle registered for an area is kept; later calls for that area are ignored
    /// until removePublicVehicle.
    /// </summary>
    public void setPublicVehicle(VehicleController controller, Vector2 entryPosition, int pdArea) {
        if (!publicVehicles.ContainsKey(pdArea)) {
            publicVehicles.Add(pdArea, controller);
        }
    }

    public void removePublicVehicle(int pdArea) {
        publicVehicles.Remove(pdArea);
    }

    public bool isPublicVehicleAtPD(int pdArea) {
        return publicVehicles.ContainsKey(pdArea);
    }

    /// <summary>
    /// The Hashtable indexer returns null for a missing key, so this returns null when no vehicle
    /// is registered.
    /// </summary>
    public VehicleController getPublicVehicleAt(int pdArea) {
        return (VehicleController)publicVehicles[pdArea];
    }

    /// <summary>
    /// Clears and rebuilds the bag from the weights; the default weights {3,3,2,2,1,1} give 12
    /// entries.
    /// </summary>
    void fillVehiclesBucket() {
        currentVehiclesBucket.Clear();
        for (int i = 0; i < vehicles.Length; i++) {
            for (int j = 0; j < vehiclesWeight[i]; j++) {
                currentVehiclesBucket.Add(vehicles[i]);
            }
        }
    }

    void fillDirectionsBucket() {
        for (int i = 0; i < directionWeights.Length; i++) {
            for (int j = 0; j < directionWeights[i]; j++) {
                currentDirectionsBucket.Add(i);
            }
        }
    }

    /// <summary>
    /// WaitForSeconds runs on scaled time, so the countdown stops while Time.timeScale is 0 during
    /// a pause. This display omits the %60 used elsewhere.
    /// </summary>
    IEnumerator ReduceTime() {
        while (timeLeft > 0) {
            yield return new WaitForSeconds(1);
            timeLeft--;

            timeText.text = string.Format("{0:00}", timeLeft);

            timeSpent.text = LoadLevels.getStringForTimer(currentLevel.GetPlayDurationMillis());

            if (currentRecordMillis < currentLevel.GetPlayDurationMillis()) {
                timeSpent.color = new Color(37f/255f, 242f/255f, 73f/255f);
                badge.SetActive(true);
            }
        }
        // At zero the game freezes and shows the game-over canvas, and refill is enabled only with
        // at least 50 coins, its cost in refillNResume.
        if (timeLeft < 1) {
            isGameOver = true;
            Time.timeScale = 0;
            canvas1.SetActive(true);
            if (StoreInventory.GetItemBalance("coin_currency_ID") < 50) {
                GameObject.Find ("RefillButton").GetComponent<Button>().interactable = false;
            }
            else {
                GameObject.Find ("RefillButton").GetComponent<Button>().interactable = true;
            }
        }
    }

    /// <summary>
    /// Ends level timing and restores the time scale, since it persists across scene loads. Levels
    /// 1 to 6 load their scene; any other value loads nothing.
    /// </summary>
    public void restartLevel(int level) {

        currentLevel.End(true);

        Time.timeScale = 1;
        if (level == 1) {
            Application.LoadLevel("Level1");
        } else if (level == 2) {
            Application.LoadLevel("Level2");
        } else if (level == 3) {
            Application.LoadLevel("Level3");
        } else if (level == 4) {
            Application.LoadLevel("Level4");
        } else if (level == 5) {
            Application.LoadLevel("Level5");
        } else if (level == 6) {
            Application.LoadLevel("Level6");
        }
    }

    public bool isGamePausedOrOver() {
        return isGameOver || isGamePaused;
    }

    void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus)
            pauseGame();
    }

    /// <summary>
    /// Does nothing after game over. The delete button needs a score of at least 30, the amount
    /// deleteNResumeGame charges.
    /// </summary>
    public void pauseGame() {
        if(isGameOver)
            return;
        Time.timeScale = 0;
        AudioListener.volume = 0;
        isGamePaused = true;
        canvas2.SetActive(true);
        if (score > 29) {
            deleteButton.GetComponent<Button>().interactable = true;
        }
        else {
            deleteButton.GetComponent<Button>().interactable = false;
        }

    }

    /// <summary>
    /// Marks the current GUI event as used so the same click is not handled again elsewhere.
    /// </summary>
    public void resumeGame() {
        canvas2.SetActive(false);
        if (Event.current != null) {
            Event.current.Use();
        }
        Time.timeScale = 1;
        AudioListener.volume = 1;
        isGamePaused = false;
    }

    /// <summary>
    /// Time scale is reset first because a frozen scale would carry into the menu scene.
    /// </summary>
    public void exitLevel() {
        Time.timeScale = 1;
        Application.LoadLevel("levelMenu");
    }

    /// <summary>
    /// Charges 50 coins, resets the timer to the cap and restarts ReduceTime, whose previous run
    /// ended when time reached zero.
    /// </summary>
    public void refillNResume() {
        isGameOver = false;
        Time.timeScale = 1;
        canvas1.SetActive(false);
        timeLeft = maxTimeLeft;
        int secs = timeLeft % 60;
        timeText.text = string.Format("{0:00}", secs);
        levelUpScore.Dec(50);
        score -= 50;
        text.text = score + "";

        StartCoroutine("ReduceTime");
    }

    /// <summary>
    /// Charges 30 coins and turns on delete mode, which other components read with getDeleteMode
    /// and clear with setDeleteMode.
    /// </summary>
    public void deleteNResumeGame() {
        isDeleteMode = true;
        canvas2.SetActive(false);
        levelUpScore.Dec(30);
        score -= 30;
        text.text = score + "";
        if (Event.current != null) {
            Event.current.Use();
        }
    }

    public bool getDeleteMode() {
        return isDeleteMode;
    }

    public void setDeleteMode(bool deleteMode) {
        isDeleteMode = deleteMode;
    }
}
