/*
 * Moves one vehicle along a graph of NavPoint lanes, either by itself or under player control
 * after a click. Each frame, Update plans a next target when the vehicle is self-driven, idle and
 * has nothing queued. It plans by walking the next, nextLower and nextHigher links and claiming
 * the chosen point with setIsPlanned. It then steers toward the front of the queued targets unless
 * a collision probe finds another collider. tryToMove and moveTo are the only ways targets enter
 * the queues. addId and removeId keep navId, route and currentNavPoint in step as callers report
 * the NavPoints the vehicle overlaps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class VehicleController : MonoBehaviour
{

    private const bool logFlag = false;
    /// <summary>
    /// Target being steered toward; each frame it is re-read from the front of moveToQueue. It
    /// starts at the spawn position so nothing moves before a plan exists.
    /// </summary>
    private Vector3 moveToward;
    public float moveSpeed = 1.0f;
    public float turnSpeed = 5.0f;
    /// <summary>
    /// Target positions (Vector3). Every enqueue or dequeue here is paired with one on angleQueue,
    /// so the two stay aligned.
    /// </summary>
    private Queue moveToQueue = new Queue();
    private Queue angleQueue = new Queue();
    /// <summary>
    /// Marker GameObjects for player-drawn paths; entries are added only when moveTo receives a
    /// non-null marker.
    /// </summary>
    private Queue markerQueue = new Queue();
    public float minDistance;
    /// <summary>
    /// Arrival radius actually used by Update and getMinDistance; every branch that touches it sets
    /// it back to minDistance.
    /// </summary>
    private float currentMinDistance;
    private float targetAngle;
    private GUIText scoreText;
    private Scoring scoring;
    private Camera mainCamera;
    /// <summary>
    /// Last enqueued target and angle, returned by getDecisionPosition and getDecisionAngle while
    /// the queue is non-empty.
    /// </summary>
    private Vector3 lastPosition;
    private float lastAngle;
    private bool isMoving;
    private bool isSelfDriven = true;
    public int notoriety = 1;
    /// <summary>
    /// Highest directionIds value, for the current direction, among the points in currentNavs.
    /// </summary>
    private int navId;
    /// <summary>
    /// Index into every per-direction array on NavPoint (next, nextLower, nextHigher, routes,
    /// directionIds).
    /// </summary>
    public int direction;
    public int route;
    /// <summary>
    /// currentNavs holds points entered in chain order along the current route; otherNavs holds
    /// overlapped points that did not follow currentNavPoint.
    /// </summary>
    private ArrayList currentNavs = new ArrayList();
    private ArrayList otherNavs = new ArrayList();
    /// <summary>
    /// Point most recently claimed for this vehicle; its claim is released whenever the move to it
    /// is abandoned.
    /// </summary>
    private NavPoint nextNavPoint;
    /// <summary>
    /// Used for the collision circle radius and for the side offset of the embarking position.
    /// </summary>
    public float halfWidth;
    public Sprite defaultSprite;
    public Sprite controlSprite;
    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// float.MaxValue acts as a sentinel meaning no wait timer or control timer is running.
    /// </summary>
    private float waitTimeStamp = float.MaxValue;
    private float controlTimeStamp = float.MaxValue;
    private int notOnRoute;
    private Transform frontCollider;
    /// <summary>
    /// Local offsets of the probe child objects, read once in Start and turned into world points
    /// when each probe runs.
    /// </summary>
    private Vector2 localFrontCircle, localRearCircle, localLeftRear, localLeftFront, localRightRear, localRightFront, localLeftCenter, localRightCenter;
    private Vector2 localForwardPos, localReversePos;
    /// <summary>
    /// Counts stuck episodes past eight seconds; see the trace in Update.
    /// </summary>
    private int cantMove = 0;
    private bool changeRoute = false;
    private AudioSource horn;
    private ArrayList pedestriansBoarding = new ArrayList();
    /// <summary>
    /// While true, Update returns at once; WaitAndReset clears it after the stop time.
    /// </summary>
    private bool isWaitingAtBusStop = false;
    public bool isPublicTransport;
    public bool isEmergencyOrVip;
    private NavPoint currentNavPoint;

    // Use this for initialization
    void Start()
    {
        // Needs scene objects named "Score" and "Camera". GameObject.Find returns null when a name
        // is absent, so the GetComponent call on it would throw.
        scoreText = GameObject.Find("Score").GetComponent<GUIText>();
        scoring = (Scoring)GameObject.Find("Score").GetComponent(typeof(Scoring));
        mainCamera = GameObject.Find("Camera").GetComponent<Camera>();
        lastPosition = transform.position;
        lastAngle = transform.eulerAngles.z;
        moveToward = transform.position;
        currentMinDistance = minDistance;
        spriteRenderer = (SpriteRenderer)gameObject.GetComponent(typeof(SpriteRenderer));

        // The child objects named here must exist, because every collision probe reads these
        // offsets.
        frontCollider = transform.FindChild("Navigator");
        localFrontCircle = transform.FindChild("frontCircle").localPosition;
        localRearCircle = transform.FindChild("rearCircle").localPosition;
        localLeftRear = transform.FindChild("leftRear").localPosition;
        localLeftFront = transform.FindChild("leftFront").localPosition;
        localRightRear = transform.FindChild("rightRear").localPosition;
        localRightFront = transform.FindChild("rightFront").localPosition;
        localLeftCenter = transform.FindChild("leftCenter").localPosition;
        localRightCenter = transform.FindChild("rightCenter").localPosition;
        // These points lie minDistance + 0.8 local units straight behind and ahead on the local x
        // axis. For example, with minDistance 0.5 they sit 1.3 units away, beyond the arrival
        // radius in local units.
        localReversePos = new Vector2(-minDistance - 0.8f, 0);
        localForwardPos = new Vector2(minDistance + 0.8f, 0);
        horn = gameObject.GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        // Pausing here also freezes queued motion, not only planning.
        if (isWaitingAtBusStop || scoring.isGamePausedOrOver())
        {
            return;
        }
        // Plans only when the vehicle is self-driven, idle and has nothing queued, so a plan is
        // never stacked on top of pending targets.
        if (isSelfDriven && !isMoving && (moveToQueue.Count == 0))
        {
            bool gotMove = false;
            // This loop runs once: every path ends in a break, which lets the branches below leave
            // early.
            while (true)
            {
                // Falls back to looking up the point by navId when no point has been recorded yet.
                NavPoint cnp = currentNavPoint;
                if (cnp == null)
                {
                    cnp = scoring.getNavPoint(direction, route, navId);
                    currentNavPoint = cnp;
                }
                int routeLength = scoring.getRouteLength(direction, route);
                // Applies near the end of a straight route. For example, with routeLength 20 and
                // navId 16, 20 − 16 = 4 < 5, so the code tries to jump straight to the last point
                // if no point ahead is claimed or occupied.
                if (((routeLength - navId) < 5) && (!scoring.isDirectionCurved(direction)))
                {
                    bool canMove = true;
                    NavPoint nextToGo = cnp;
                    while (nextToGo.next[direction] != null)
                    {
                        nextToGo = nextToGo.next[direction];
                        if (nextToGo.isPlanned() || nextToGo.isOccupied())
                        {
                            canMove = false;
                            break;
                        }
                    }
                    // gotMove is set whether or not tryToMove accepted the target.
                    if (canMove && (nextToGo != null))
                    {
                        tryToMove(nextToGo.transform.position);
                        gotMove = true;
                        break;
                    }
                }
                bool allowsRouteChange = ((cnp != null) && (cnp.isRouteChangeAllowed));
                // Skips points whose colliders already overlap the vehicle's collider, so the
                // target is the first point ahead that the vehicle is not yet touching.
                NavPoint next = cnp.next[direction];
                for (; next != null; next = next.next[direction])
                {
                    if (!transform.GetComponent<Collider2D>().bounds.Intersects(next.GetComponent<Collider2D>().bounds))
                    {
                        break;
                    }
                }
                nextNavPoint = next;
                bool isThatWay = false;
                if (next != null)
                {
                    isThatWay = willVehicleCollide(next.transform.position);
                }
                if ((next != null) && (!next.isPlanned()))
                {
                    // Prefers the neighbouring lower lane when checkIfRouteEmpty finds both its
                    // entry and the following point free. The route is switched first and restored
                    // if the move is refused.
                    if (allowsRouteChange)
                    {
                        NavPoint lowerOrHigher = checkIfRouteEmpty(true);
                        if (lowerOrHigher != null)
                        {
                            route = lowerOrHigher.routes[direction];
                            lowerOrHigher.setIsPlanned(true);
                            nextNavPoint = lowerOrHigher;
                            Vector3 otherPoint = lowerOrHigher.transform.position;
                            // tryToMove may enqueue the target before the collision probe runs; a
                            // true result from either call falls through to the plain next point.
                            if (tryToMove(otherPoint) && (!willVehicleCollide(otherPoint)))
                            {
                                break;
                            }
                            else
                            {
                                lowerOrHigher.setIsPlanned(false);
                                route = cnp.routes[direction];
                                currentMinDistance = minDistance;
                            }
                        }
                    }
                    // The point is claimed before the attempt and released if the attempt fails,
                    // so other vehicles see it taken only while this one is heading for it.
                    next.setIsPlanned(true);
                    nextNavPoint = next;
                    Vector3 nextPos = next.transform.position;
                    gotMove = tryToMove(nextPos) && (!willVehicleCollide(nextPos));
                    if (!gotMove)
                    {
                        next.setIsPlanned(false);
                    }
                    else
                    {
                        gotMove = true;
                        break;
                    }
                }
                // After more than four seconds without a move, the vehicle looks back along its
                // route for a point to retreat to.
                if ((!gotMove) && (waitingFor() > 4.0f))
                {
                    // tempID walks back from navId − 1 down to index 0.
                    for (int tempID = 1; (navId - tempID) > -1; tempID++)
                    {
                        NavPoint prev = scoring.getNavPoint(direction, route, (navId - tempID));
                        if (prev == null)
                        {
                            break;
                        }
                        // Points still overlapping the vehicle are skipped. The break below means
                        // only the first earlier point that is not overlapping gets examined.
                        if (transform.GetComponent<Collider2D>().bounds.Intersects(prev.GetComponent<Collider2D>().bounds))
                        {
                            continue;
                        }
                        // Backs up only when that earlier point is free and either neighbouring
                        // lane has room. It then queues a diagonal into the lower lane (checked
                        // first) or the higher lane, plus the point after it.
                        if (allowsRouteChange && (!prev.isPlanned()) && (!prev.isOccupied()))
                        {
                            NavPoint lowerOrHigher = checkIfRouteEmpty(true);
                            if ((lowerOrHigher != null) || ((lowerOrHigher = checkIfRouteEmpty(false)) != null))
                            {
                                prev.setIsPlanned(true);
                                nextNavPoint = prev;
                                Vector3 prevPos = prev.transform.position;
                                gotMove = tryToMove(prevPos);
                                if (!gotMove)
                                {
                                    prev.setIsPlanned(false);
                                }
                                else if (checkIfRouteEmpty(true) != null)
                                {
                                    NavPoint lower = cnp.nextLower[direction];
                                    if (lower != null)
                                    {
                                        tryToMove(lower.transform.position);
                                        if (lower.next[direction] != null)
                                        {
                                            tryToMove(lower.next[direction].transform.position);
                                        }
                                    }
                                }
                                else if (checkIfRouteEmpty(false) != null)
                                {
                                    NavPoint higher = cnp.nextHigher[direction];
                                    if (higher != null)
                                    {
                                        tryToMove(higher.transform.position);
                                        if (higher.next[direction] != null)
                                        {
                                            tryToMove(higher.next[direction].transform.position);
                                        }
                                    }
                                }
                                break;
                            }
                        }
                        break;
                    }
                }
                break;
            }

            // The first failing frame starts the timer; later failures fall to the stuck handling
            // once more than eight seconds have passed.
            if ((!gotMove) && (waitTimeStamp == float.MaxValue))
            {
                waitTimeStamp = Time.time;
            }
            else if ((!gotMove) && (waitingFor() > 8.0f))
            {
                // Trace: cantMove 0 → test 0 > 1 is false, so it reverses; 1 → 1 > 1 is false, so
                // it reverses again; from 2 on, the test is true and the display switches to child
                // 2 instead.
                if (cantMove++ > 1)
                {
                    // This is the same child-display state a clicked vehicle shows when it cannot
                    // rejoin the lanes.
                    transform.GetChild(1).gameObject.SetActive(false);
                    transform.GetChild(2).gameObject.SetActive(true);
                }
                else
                {
                    // Reversing is accepted by tryToMove because a target about 180° off the
                    // heading is allowed.
                    bool gotToMoveReverse = tryToMove(transform.TransformPoint(localReversePos));
                    if ((gotToMoveReverse) && (nextNavPoint != null))
                    {
                        // Moves the follow-up target toward nextNavPoint with its sideways local
                        // offset cut to a third, so the approach is shallower. For example, local
                        // (2, 0.9) becomes (2, 0.3).
                        Vector3 nextPos = transform.InverseTransformPoint(nextNavPoint.transform.position);
                        nextPos.y = nextPos.y / 3;
                        Vector3 nextPosition = transform.TransformPoint(nextPos);
                        gotMove = tryToMove(nextPosition);
                        if (!gotMove)
                        {
                            nextNavPoint.setIsPlanned(false);
                        }
                    }
                    // If reversing was refused, the vehicle tries the point straight ahead
                    // instead.
                    if (!gotToMoveReverse)
                    {
                        tryToMove(transform.TransformPoint(localForwardPos));
                    }
                }
            }
        }
        else if (!isSelfDriven && currentNavs.Count > 0 && Time.time - controlTimeStamp > 10.0f)
        {
            spriteRenderer.sprite = defaultSprite;
            isSelfDriven = true;
            scoring.removeSelectedVehicle(gameObject);
            moveToQueue.Clear();
            angleQueue.Clear();
            if (markerQueue.Count > 0)
            {
                foreach (GameObject marker in markerQueue)
                {
                    Destroy(marker);
                }
                markerQueue.Clear();
            }
            controlTimeStamp = float.MaxValue;
            transform.GetChild(1).gameObject.SetActive(false);
            transform.GetChild(2).gameObject.SetActive(false);
        }
        // Executes the front target whether the vehicle is self-driven or player-driven.
        if (moveToQueue.Count > 0)
        {
            transform.GetChild(2).gameObject.SetActive(false);
            Vector3 currentPos = transform.position;
            moveToward = (Vector3)moveToQueue.Peek();
            targetAngle = (float)angleQueue.Peek();
            float currentToTargetDistance = Vector3.Distance(currentPos, moveToward);
            if (currentToTargetDistance > currentMinDistance)
            {
                bool colliding = false;
                // Self-driven vehicles probe around their current pose. Player-driven vehicles
                // cast rays along the path toward the target, since their paths can cross other
                // traffic.
                if (isSelfDriven)
                {
                    colliding = willVehicleCollide(moveToward);
                }
                else
                {
                    colliding = willVehicleCollideOnPath(moveToward);
                }
                if (!colliding)
                {
                    // Lerp with t = moveSpeed × deltaTime covers a fraction of the remaining gap
                    // each frame, so motion slows near the target. For example, at moveSpeed 1 and
                    // 60 fps, about 1.7% of the gap is covered per frame.
                    transform.position = Vector3.Lerp(currentPos, moveToward, moveSpeed * Time.deltaTime);
                    // Turns only when the heading is within 45° of the target angle, wrap-around
                    // included. For example, z 350 and target 10 give |340| > 315, so the vehicle
                    // turns.
                    if ((Mathf.Abs(transform.eulerAngles.z - targetAngle) < 45.0f) || (Mathf.Abs(transform.eulerAngles.z - targetAngle) > 315.0f))
                    {
                        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0, 0, targetAngle), turnSpeed * Time.deltaTime);
                    }
                    setIsMoving(true);
                }
                else
                {
                    // A blocked self-driven target is dropped and its claim released, so the next
                    // planning pass can choose again.
                    if (isSelfDriven)
                    {
                        currentMinDistance = minDistance;
                        moveToQueue.Dequeue();
                        angleQueue.Dequeue();
                        if (moveToQueue.Count == 0)
                        {
                            setIsMoving(false);
                        }
                        if (nextNavPoint != null)
                        {
                            nextNavPoint.setIsPlanned(false);
                        }
                    }
                    else
                    {
                        // A blocked player path is abandoned completely, including all of its
                        // markers.
                        currentMinDistance = minDistance;
                        moveToQueue.Dequeue();
                        angleQueue.Dequeue();
                        if (markerQueue.Count > 0)
                        {
                            foreach (GameObject marker in markerQueue)
                            {
                                Destroy(marker);
                            }
                            markerQueue.Clear();
                        }
                        setIsMoving(false);
                    }
                }
            }
            else
            {
                // Arrived: the target is popped, and for player paths so is its matching marker,
                // which was queued in the same order.
                currentMinDistance = minDistance;
                moveToQueue.Dequeue();
                angleQueue.Dequeue();
                if (!isSelfDriven && markerQueue.Count > 0)
                {
                    GameObject marker = (GameObject)markerQueue.Dequeue();
                    Destroy(marker);
                }
                if (moveToQueue.Count == 0)
                {
                    setIsMoving(false);
                }
            }
        }
        else
        {
            // Marks the vehicle idle so the wait timer starts, which the four- and eight-second
            // thresholds depend on.
            setIsMoving(false);
        }
    }
    void OnMouseDown()
    {
        // Delete mode releases every NavPoint claim first, so removing the vehicle leaves no point
        // permanently planned or occupied.
        if (scoring.getDeleteMode())
        {
            scoring.removeSelectedVehicle(gameObject);
            clearOccupiedNavPoints();
            Queue markers = getMarkers();
            while (markers.Count > 0)
            {
                GameObject marker = (GameObject)markers.Dequeue();
                Destroy(marker);
            }
            Destroy(gameObject);
            scoring.setDeleteMode(false);
            scoring.resumeGame();
        }
        else if (!scoring.isGamePausedOrOver())
        {
            // The first click takes control. It releases the planned point, clears all queues and
            // starts the ten-second control timer.
            if (isSelfDriven)
            {
                horn.Play();
                isSelfDriven = false;
                setIsMoving(false);
                scoring.setSelectedVehicle(this.gameObject, this);
                currentMinDistance = minDistance;
                if (nextNavPoint != null)
                {
                    nextNavPoint.setIsPlanned(false);
                }
                moveToQueue.Clear();
                angleQueue.Clear();
                if (markerQueue.Count > 0)
                {
                    foreach (GameObject marker in markerQueue)
                    {
                        Destroy(marker);
                    }
                    markerQueue.Clear();
                }
                spriteRenderer.sprite = controlSprite;
                transform.GetChild(1).gameObject.SetActive(true);
                transform.GetChild(2).gameObject.SetActive(false);
                controlTimeStamp = Time.time;
            }
            else
            {
                // A second click hands control back. If the vehicle overlaps no lane point, it
                // first tries to rejoin.
                bool goToScoreCalculation = true;
                if (currentNavs.Count == 0)
                {
                    bool gotTryMove = false;
                    // Rejoin order: the point at navId, then its lower neighbour, then its higher
                    // neighbour, then the point two ahead. The first target tryToMove accepts
                    // wins.
                    NavPoint nearestPoint = scoring.getNavPoint(direction, route, navId);
                    if (nearestPoint != null)
                    {
                        gotTryMove = tryToMove(nearestPoint.transform.position);
                        if (!gotTryMove && nearestPoint.nextLower[direction] != null)
                        {
                            gotTryMove = tryToMove(nearestPoint.nextLower[direction].transform.position);
                        }
                        if (!gotTryMove && nearestPoint.nextHigher[direction] != null)
                        {
                            gotTryMove = tryToMove(nearestPoint.nextHigher[direction].transform.position);
                        }
                        if (!gotTryMove && nearestPoint.next[direction] != null && nearestPoint.next[direction].next[direction] != null)
                        {
                            gotTryMove = tryToMove(nearestPoint.next[direction].next[direction].transform.position);
                        }
                    }
                    // With no acceptable target, the vehicle stays selected and shows the child-2
                    // display instead of returning to self-driving.
                    if (!gotTryMove)
                    {
                        scoring.setSelectedVehicle(this.gameObject, this);
                        spriteRenderer.sprite = controlSprite;
                        transform.GetChild(1).gameObject.SetActive(false);
                        transform.GetChild(2).gameObject.SetActive(true);
                        goToScoreCalculation = false;
                    }
                    else
                    {
                        goToScoreCalculation = true;
                    }
                }
                if (goToScoreCalculation)
                {
                    spriteRenderer.sprite = defaultSprite;
                    isSelfDriven = true;
                    setIsMoving(false);
                    scoring.removeSelectedVehicle(gameObject);
                    moveToQueue.Clear();
                    angleQueue.Clear();
                    if (markerQueue.Count > 0)
                    {
                        foreach (GameObject marker in markerQueue)
                        {
                            Destroy(marker);
                        }
                        markerQueue.Clear();
                    }
                    controlTimeStamp = float.MaxValue;
                    transform.GetChild(1).gameObject.SetActive(false);
                    transform.GetChild(2).gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Stopping starts the timer only if it is not already running, so waitingFor measures from the
    /// first idle frame rather than the latest one.
    /// </summary>
    private void setIsMoving(bool aIsMoving)
    {
        this.isMoving = aIsMoving;
        if (this.isMoving)
        {
            this.waitTimeStamp = float.MaxValue;
        }
        else
        {
            if (this.waitTimeStamp == float.MaxValue)
            {
                this.waitTimeStamp = Time.time;
            }
        }
    }

    /// <summary>
    /// Returns 0 while moving, so the wait thresholds in Update never trigger during motion.
    /// </summary>
    private float waitingFor()
    {
        if (this.waitTimeStamp == float.MaxValue)
        {
            return 0.0f;
        }
        else
        {
            return Time.time - this.waitTimeStamp;
        }
    }

    /// <summary>
    /// With targets queued, this returns the last queued angle, so tryToMove judges new targets
    /// from the end of the planned path rather than from the current pose.
    /// </summary>
    public float getDecisionAngle()
    {
        if (this.moveToQueue.Count == 0)
        {
            return this.transform.eulerAngles.z;
        }
        else
        {
            return this.lastAngle;
        }
    }

    public Vector3 getDecisionPosition()
    {
        if (this.moveToQueue.Count == 0)
        {
            return this.transform.position;
        }
        else
        {
            return this.lastPosition;
        }
    }

    /// <summary>
    /// Returns the live queue; OnMouseDown drains it directly.
    /// </summary>
    public Queue getMarkers()
    {
        return this.markerQueue;
    }

    public float getMinDistance()
    {
        return this.currentMinDistance;
    }

    /// <summary>
    /// Clears both the planned and the occupied flags on every point this vehicle has claimed or
    /// overlapped.
    /// </summary>
    public void clearOccupiedNavPoints()
    {
        if (nextNavPoint != null)
        {
            nextNavPoint.setIsPlanned(false);
            nextNavPoint.setIsOccupied(false);
        }
        foreach (NavPoint point in currentNavs)
        {
            point.setIsPlanned(false);
            point.setIsOccupied(false);
        }
        foreach (NavPoint point in otherNavs)
        {
            point.setIsPlanned(false);
            point.setIsOccupied(false);
        }
    }

    /// <summary>
    /// Requires all three queues to be non-empty; Queue.Dequeue throws InvalidOperationException on
    /// an empty queue.
    /// </summary>
    public void destroyCurrentMarker()
    {
        moveToQueue.Dequeue();
        angleQueue.Dequeue();
        GameObject marker = (GameObject)markerQueue.Dequeue();
        if (marker != null)
        {
            Destroy(marker);
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
    }

    public void addId(int[] ids, int[] routes, NavPoint point)
    {
        int originalRoute = route;
        // An id of −1 means the point is not on this direction. While player-driven, such points
        // are only counted.
        if (!isSelfDriven && ids[direction] == -1)
        {
            notOnRoute++;
            return;
        }

        // navId becomes the largest id among the current points plus the new one. For example, ids
        // 7 and 8 with new 9 give navId 9; with new 6, navId stays 8. An id already in the list
        // leaves navId unchanged.
        ArrayList idList = new ArrayList();
        for (int i = 0; i < this.currentNavs.Count; i++)
        {
            idList.Add(((NavPoint)currentNavs[i]).directionIds[direction]);
        }
        if (!idList.Contains(ids[direction]))
        {
            idList.Add(ids[direction]);
            idList.Sort();
            this.navId = (int)idList[idList.Count - 1];
        }

        // A point becomes current, and sets route, only when it is the first one or directly
        // follows currentNavPoint. Other overlapped points, such as those in a neighbouring lane,
        // go to otherNavs.
        if ((currentNavs.Count == 0) || (this.currentNavPoint == null) || (this.currentNavPoint.next[direction] == point))
        {
            this.currentNavs.Add(point);
            route = point.routes[direction];
            this.currentNavPoint = point;
        }
        else
        {
            this.otherNavs.Add(point);
        }
        // A public vehicle reaching a bus stop halts for five seconds and registers its embarking
        // point for that stop's area.
        if (point.isBusStop && isPublicTransport)
        {
            isWaitingAtBusStop = true;
            StartCoroutine(WaitAndReset(5.0f, point.pdArea));
            scoring.setPublicVehicle(this, getEmbarkingPosition(), point.pdArea);
        }
        if (originalRoute != route)
        {
            changeRoute = false;
        }

    }

    public bool isWaitingForPublic()
    {
        return isWaitingAtBusStop;
    }

    /// <summary>
    /// After the wait, the vehicle resumes, unregisters from the area and destroys every pedestrian
    /// that boarded. The null check skips pedestrians that have already been destroyed.
    /// </summary>
    private IEnumerator WaitAndReset(float waitTime, int pdArea)
    {
        yield return new WaitForSeconds(waitTime);
        isWaitingAtBusStop = false;
        scoring.removePublicVehicle(pdArea);
        if (pedestriansBoarding.Count > 0)
        {
            foreach (PedestrianController pdController in pedestriansBoarding)
            {
                if (pdController != null)
                {
                    Destroy(pdController.gameObject);
                }
            }
            pedestriansBoarding.Clear();
        }
    }
    public void addPedestrianBoarding(PedestrianController pdController)
    {
        pedestriansBoarding.Add(pdController);
    }
    public void removePedestrianBoarding(PedestrianController pdController)
    {
        pedestriansBoarding.Remove(pdController);
    }
    public void removeId(int[] ids, int[] routes, NavPoint point)
    {
        if (!isSelfDriven && ids[direction] == -1)
        {
            notOnRoute--;
            return;
        }
        // Recomputes navId as the largest remaining id. For example, 8 and 9 remaining give 9. If
        // no points remain, navId keeps its last value.
        if (currentNavs != null && currentNavs.Contains(point))
        {
            currentNavs.Remove(point);
            ArrayList idList = new ArrayList();
            for (int i = 0; i < this.currentNavs.Count; i++)
            {
                idList.Add(((NavPoint)currentNavs[i]).directionIds[direction]);
            }
            idList.Remove(ids[direction]);
            if (idList.Count > 0)
            {
                idList.Sort();
                this.navId = (int)idList[idList.Count - 1];
            }
        }
        // When the last current point is left and exactly one other point is overlapped, that
        // point is promoted. This is how a lane change takes effect.
        if ((currentNavs.Count == 0) && (otherNavs.Count == 1))
        {
            currentNavs.Add(otherNavs[0]);
            this.currentNavPoint = (NavPoint)otherNavs[0];
            route = this.currentNavPoint.routes[direction];
            otherNavs.Clear();
        }
        if (otherNavs.Contains(point))
        {
            otherNavs.Remove(point);
        }
    }

    /// <summary>
    /// Returns the neighbouring lane's entry only when both it and the point after it are unclaimed
    /// and unoccupied; otherwise it returns null.
    /// </summary>
    public NavPoint checkIfRouteEmpty(bool isLower)
    {
        bool isEmpty = false;
        if (this.currentNavPoint == null)
        {
            return null;
        }
        NavPoint lowerOrHigher = null, nextPoint = null;
        if (isLower)
        {
            lowerOrHigher = this.currentNavPoint.nextLower[direction];
        }
        else
        {
            lowerOrHigher = this.currentNavPoint.nextHigher[direction];
        }
        if (lowerOrHigher == null)
        {
            return null;
        }
        nextPoint = lowerOrHigher.next[direction];
        if (lowerOrHigher.isPlanned() || lowerOrHigher.isOccupied() || nextPoint == null || nextPoint.isPlanned() || nextPoint.isOccupied())
        {
            isEmpty = false;
        }
        else
        {
            isEmpty = true;
        }
        if (isEmpty)
        {
            return lowerOrHigher;
        }
        return null;
    }

    public bool tryToMove(Vector3 moveToward)
    {
        bool isAccepted = false;
        // Targets inside the arrival radius are refused, because they would be popped as reached
        // at once.
        if (Vector3.Distance(moveToward, transform.position) < getMinDistance())
        {
            return false;
        }
        else
        {
            Vector3 dif = moveToward - transform.position;
            dif.z = 0.0f;
            dif.Normalize();
            // Atan2 yields −180..180; the copy is shifted into 0..360 to compare with euler
            // angles, while ang keeps its raw value.
            float ang = Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg;
            float newAngle = ang;
            if (newAngle < 0.0f) newAngle += 360.0f;
            float diff = newAngle - getDecisionAngle();
            if (diff < 0.0f) diff = 360.0f + diff;
            // Accepts targets within 45° ahead or within 45° behind. For example, with a decision
            // angle of 90: heading 100 gives diff 10, accepted; heading 180 gives diff 90,
            // refused; heading 270 gives diff 180, accepted as a reverse.
            if ((diff < 45.0f) || ((diff > 135.0f) && (diff < 225.0f)) || (diff > 315.0f))
            {
                isAccepted = true;
            }
            else
            {
                isAccepted = false;
            }
            // In a reverse, the target angle is flipped. For example, heading 270 has raw ang −90,
            // plus 180 gives 90, so the vehicle backs up still facing 90.
            if ((diff > 135.0f) && (diff < 225.0f))
            {
                ang += 180.0f;
            }
            if (isAccepted)
            {
                moveTo(moveToward, ang, null);
            }
            return isAccepted;
        }
    }

    /// <summary>
    /// Also used with markers for player-drawn paths; lastPosition and lastAngle always track the
    /// newest target.
    /// </summary>
    public void moveTo(Vector3 moveTo, float aTargetAngle, GameObject marker)
    {
        moveToQueue.Enqueue(moveTo);
        lastPosition = moveTo;
        angleQueue.Enqueue(aTargetAngle);
        lastAngle = aTargetAngle;
        if (marker != null)
        {
            markerQueue.Enqueue(marker);
        }
    }

    /// <summary>
    /// Casts three parallel rays, from the centre probe and both corners at the front (or the rear
    /// when reversing), all toward the target and as long as the distance to it.
    /// </summary>
    public bool willVehicleCollideOnPath(Vector3 moveTow)
    {
        bool isColliding = false;
        Vector2 mainMoveTow = new Vector2(moveTow.x, moveTow.y);
        bool forwardMovement = isForwardMovement(moveTow);
        if (forwardMovement)
        {
            Vector2 frontCirclePos = transform.TransformPoint(localFrontCircle);
            Vector2 dirToTow = mainMoveTow - frontCirclePos;
            float distanceToTow = Vector2.Distance(frontCirclePos, moveTow);
            RaycastHit2D[] collider = Physics2D.RaycastAll(frontCirclePos, dirToTow, distanceToTow);
            isColliding = checkRayCollider(collider);
            if (!isColliding)
            {
                collider = Physics2D.RaycastAll(transform.TransformPoint(localLeftFront), dirToTow, distanceToTow);
                isColliding = checkRayCollider(collider);
            }
            if (!isColliding)
            {
                collider = Physics2D.RaycastAll(transform.TransformPoint(localRightFront), dirToTow, distanceToTow);
                isColliding = checkRayCollider(collider);
            }
        }
        else
        {
            Vector2 rearCirclePos = transform.TransformPoint(localRearCircle);
            Vector2 dirToTow = mainMoveTow - rearCirclePos;
            float distanceToTow = Vector2.Distance(rearCirclePos, moveTow);
            RaycastHit2D[] collider = Physics2D.RaycastAll(rearCirclePos, dirToTow, distanceToTow);
            isColliding = checkRayCollider(collider);
            if (!isColliding)
            {
                collider = Physics2D.RaycastAll(transform.TransformPoint(localLeftRear), dirToTow, distanceToTow);
                isColliding = checkRayCollider(collider);
            }
            if (!isColliding)
            {
                collider = Physics2D.RaycastAll(transform.TransformPoint(localRightRear), dirToTow, distanceToTow);
                isColliding = checkRayCollider(collider);
            }
        }
        return isColliding;
    }

    private bool isForwardMovement(Vector3 moveToward)
    {
        bool forwardMovement = true;
        float diff = getAngleDiff(moveToward);
        // Anything within 91° of the current heading counts as forward. For example, a diff of 100
        // selects the rear probes.
        if (diff < 91.0f || diff > 269.0f)
        {
            forwardMovement = true;
        }
        else
        {
            forwardMovement = false;
        }
        return forwardMovement;
    }

    /// <summary>
    /// Like the angle in tryToMove, but measured against the actual rotation rather than the last
    /// queued angle; the result is in 0..360.
    /// </summary>
    public float getAngleDiff(Vector3 moveToward)
    {
        Vector3 tempToward = moveToward - transform.position;
        tempToward.z = 0.0f;
        tempToward.Normalize();
        float toward = Mathf.Atan2(tempToward.y, tempToward.x) * Mathf.Rad2Deg;
        if (toward < 0.0f)
        {
            toward += 360.0f;
        }
        float currentAngle = transform.eulerAngles.z;
        float diff = toward - currentAngle;
        if (diff < 0.0f) { diff = 360.0f + diff; }
        return diff;
    }

    public bool willVehicleCollide(Vector3 moveToward)
    {
        bool isColliding = false;
        bool forwardMovement = isForwardMovement(moveToward);
        Collider2D[] colliders;
        if (forwardMovement)
        {
            // Circle radius is halfWidth × scale.x × 1.1. For example, halfWidth 0.5 at scale 2
            // gives 1.1.
            colliders = Physics2D.OverlapCircleAll(transform.TransformPoint(localFrontCircle), halfWidth * transform.localScale.x * 1.1f);
            isColliding = checkCollider(colliders);
        }
        else
        {
            colliders = Physics2D.OverlapCircleAll(transform.TransformPoint(localRearCircle), halfWidth * transform.localScale.x * 1.1f);
            isColliding = checkCollider(colliders);
        }


        if (isColliding)
        {
            return isColliding;
        }
        else
        {
            float angleDiff = getAngleDiff(moveToward);
            // Side rays run when the diff exceeds 4°. Because diff lies in 0..360, a target 2°
            // clockwise gives 358 and still triggers them; only targets 0–4° counter-clockwise
            // skip them.
            if (angleDiff > 4.0f)
            {
                RaycastHit2D[] raycastHits = getCollidersForVectors(localLeftCenter, localLeftFront);
                isColliding = checkRayCollider(raycastHits);
                if (isColliding)
                {
                    return isColliding;
                }
                raycastHits = getCollidersForVectors(localRightCenter, localRightFront);
                isColliding = checkRayCollider(raycastHits);
                if (isColliding)
                {
                    return isColliding;
                }
                raycastHits = getCollidersForVectors(localLeftRear, localLeftCenter);
                isColliding = checkRayCollider(raycastHits);
                if (isColliding)
                {
                    return isColliding;
                }
                raycastHits = getCollidersForVectors(localRightRear, localRightCenter);
                isColliding = checkRayCollider(raycastHits);
            }
        }
        return isColliding;
    }

    /// <summary>
    /// Casts a ray from the world position of the first local point to that of the second, covering
    /// exactly the segment between them.
    /// </summary>
    private RaycastHit2D[] getCollidersForVectors(Vector2 first, Vector2 second)
    {
        Vector2 firstRay = transform.TransformPoint(first);
        Vector2 secondRay = transform.TransformPoint(second);
        return Physics2D.RaycastAll(firstRay, secondRay - firstRay, Vector2.Distance(secondRay, firstRay));
    }

    private bool checkCollider(Collider2D[] colliders)
    {
        if (colliders != null && colliders.Length > 0)
        {
            foreach (Collider2D collider in colliders)
            {
                // Any collider whose name equals this vehicle's GameObject name is ignored, which
                // excludes the vehicle's own collider from its probes.
                if (!collider.name.Equals(this.gameObject.name))
                {
                    return true;
                }
            }
        }
        return false;
    }
    private bool checkRayCollider(RaycastHit2D[] colliders)
    {
        if (colliders != null && colliders.Length > 0)
        {
            foreach (RaycastHit2D collider in colliders)
            {
                if (!collider.collider.name.Equals(this.gameObject.name))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void setDefaultSprite()
    {
        spriteRenderer.sprite = defaultSprite;
    }
    /// <summary>
    /// Returns the world point level with the Navigator child along the body, offset sideways by
    /// halfWidth in local units.
    /// </summary>
    public Vector2 getEmbarkingPosition()
    {
        Vector2 trans = frontCollider.localPosition;
        trans.y = halfWidth;
        return transform.TransformPoint(trans);
    }
    public float getHalfWidth()
    {
        return halfWidth;
    }

}
