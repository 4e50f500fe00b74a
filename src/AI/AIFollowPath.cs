/*
 * Drives an AI car along a randomly chosen chain of waypoint pieces. On start, init walks from
 * startPoint through up to maxPathPartsCount WayPoints and flattens their points into one list of
 * positions. Where a straight piece has several exits, the next piece is picked by weighted
 * chance. Each physics step, nextPointController advances the target index along that list, and
 * then sensorDetected gets first say. When an AISensor or the forward raycasts report an obstacle,
 * it steers and sets the vehicle inputs itself; otherwise follow turns the car toward the path.
 * Calling reset clears progress and builds a new route.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class AIFollowPath : MGBaseClass
{
    public string pathGroupName;
    public WayPoints startPoint;
    /// <summary>
    /// Flat list of every point from the chosen WayPoints, in route order; every direction property
    /// below reads from it through the index.
    /// </summary>
    List<Vector3> _path = new List<Vector3>();
    [HideInInspector] public WayPoints[] wayPoints;
    /// <summary>
    /// Index of the point the car is heading to; it can briefly equal _path.Count before
    /// nextPointController clamps it, so reads go through currentIndex.
    /// </summary>
    int _currentIndex;
    /// <summary>
    /// Set once the index runs past the last point; follow then cuts motor and steering and brakes
    /// fully.
    /// </summary>
    bool _endOfThePath;
    protected bool _crashed;

    public string carType = string.Empty;
    public float motorInput = 0.5f;
    public int maxPathPartsCount = 20;
    EVP.VehicleController _vehicleController;
    EVP.VehicleController _playerVehicleController;
    public PickChanceController pickChanceController = new PickChanceController();

    /// <summary>
    /// Weighted picker for the next exit of a straight piece. Call reset, then the countXIn method
    /// for each exit that exists, in forward, left, right order, so the returned index matches the
    /// order in which findPath adds candidates.
    /// </summary>
    [Serializable]
    public class PickChanceController
    {
        public float forwardChance = 20;
        public float leftChance = 20;
        public float rightChance = 20;
        float _total = 0f;
        bool _hasForward, _hasLeft, _hasRight;

        public void reset()
        {
            _total = 0;
            _hasForward = _hasLeft = _hasRight = false;
        }

        public void countForwardIn()
        {
            _total += forwardChance;
            _hasForward = true;
        }

        public void countLeftIn()
        {
            _total += leftChance;
            _hasLeft = true;
        }
        public void countRightIn()
        {
            _total += rightChance;
            _hasRight = true;
        }

        public int getSelectedRandomIndex
        {
            get
            {
                // Unity's float Random.Range can return _total itself. Each present exit takes a
                // slice as wide as its chance. With forward and right at 20 each, _total is 40; a
                // roll of 25 passes forward (25 - 20 = 5, index 1) and lands on right, index 1.
                float result = Random.Range(0, _total);
                int index = 0;
                if (_hasForward)
                {
                    if (result < forwardChance) return index;
                    result -= forwardChance;
                    index++;
                }
                if (_hasLeft)
                {
                    if (result < leftChance) return index;
                    result -= leftChance;
                    index++;
                }
                if (_hasRight)
                {
                    return index;
                }
                // Reached only when right is absent and the roll was not below the last slice, as
                // when it equals _total; it returns the last present exit, so forward and left
                // with a roll of 40 give index 1.
                return Mathf.Max(index - 1, 0);
            }
        }
    }

    private AISensor _aiSensor;

    public AISensor aiSensor
    {
        get
        {
            if (_aiSensor == null)
            {
                _aiSensor = GetComponent<AISensor>();
            }
            return _aiSensor;
        }
    }

    public virtual void Start()
    {
        init();
    }

    /// <summary>
    /// Turn-rate base used by follow; each follow call overwrites it.
    /// </summary>
    float damping = 10;

    public virtual void FixedUpdate()
    {
        // The index properties read _path, so nothing runs until a path exists. When the sensor
        // check reports an obstacle, it replaces path following for this step.
        if (_path.Count > 0)
        {
            nextPointController();
            if (!sensorDetected())
            {
                follow(10);
            }
        }
    }

    public EVP.VehicleController vehicleController
    {
        get
        {
            if (_vehicleController == null)
            {
                _vehicleController = GetComponent<EVP.VehicleController>();
            }

            return _vehicleController;
        }
    }

    public EVP.VehicleController playerVehicleController
    {
        get
        {
            // Cached only once GameManager and the player's car are available; returns null until
            // then.
            if (_playerVehicleController == null && GameManager.Singleton != null && GameManager.Player != null && GameManager.Player.car.vehicleController != null)
            {
                _playerVehicleController =  GameManager.Player.car.vehicleController;
            }

            return _playerVehicleController;
        }
    }

    void init()
    {
        // With no AISensor on the object, avoidance is switched off, so sensorDetected returns
        // before reading aiSensor.
        if (aiSensor == null)
        {
            isAISensorActive = false;
        }

        wayPoints = findPath();

        for (int i = 0; i < wayPoints.Length; i++)
        {
            // Points are appended, so reset must clear _path before calling init again.
            _path.AddRange(wayPoints[i].points);
        }

        vehicleController.frontSidewaysGrip = sidewaysGrip;
        vehicleController.rearSidewaysGrip = sidewaysGrip;

        vehicleController.brakeInput = 0;
        vehicleController.handbrakeInput = 0;
        // The car runs at a constant throttle; on the path, follow only rotates the body and does
        // not set motorInput.
        vehicleController.motorInput = motorInput;
    }

    public void reset()
    {
        _currentIndex = 0;
        _endOfThePath = false;
        _crashed = false;
        _path.Clear();
        // findPath runs again here, so the new route can differ from the last one.
        init();
    }

    /// <summary>
    /// Scratch lists reused by findPath; ToArray returns a new array, so later calls don't change a
    /// route already returned.
    /// </summary>
    List<WayPoints> loc_wayPoints = new List<WayPoints>();
    List<WayPoints> loc_randomPoints = new List<WayPoints>();
    public WayPoints[] findPath()
    {
        loc_wayPoints.Clear();
        WayPoints loc_currentWayPoint = startPoint;

        // Each pass adds the current piece and chooses its successor, so the route holds at most
        // maxPathPartsCount pieces and ends early when there is no successor.
        for (int i = 0; i < maxPathPartsCount; i++)
        {
            if (loc_currentWayPoint == null)
            {
                return loc_wayPoints.ToArray();
            }


            loc_wayPoints.Add(loc_currentWayPoint);
            StraightPoints loc_straightPoint = loc_currentWayPoint.transform.GetComponent<StraightPoints>();
            CurvePoints loc_curvePoint = loc_currentWayPoint.transform.GetComponent<CurvePoints>();

            // A straight piece may offer forward, left and right exits. Only the exits that are
            // set join the candidates and the chance total, which keeps the picker's index aligned
            // with loc_randomPoints.
            if (loc_straightPoint)
            {
               
                loc_randomPoints.Clear();
                pickChanceController.reset();
                if (loc_straightPoint.nextDirection.forward)
                {
                    loc_randomPoints.Add(loc_straightPoint.nextDirection.forward);
                    pickChanceController.countForwardIn();   
                }

                if (loc_straightPoint.nextDirection.left)
                {
                    loc_randomPoints.Add(loc_straightPoint.nextDirection.left);
                    pickChanceController.countLeftIn();
                }

                if (loc_straightPoint.nextDirection.right)
                {
                    loc_randomPoints.Add(loc_straightPoint.nextDirection.right);
                    pickChanceController.countRightIn();
                }

                if (loc_randomPoints.Count > 0)
                {
                 
                    loc_currentWayPoint = loc_randomPoints[pickChanceController.getSelectedRandomIndex];
                }
                else
                {
                    loc_currentWayPoint = null;
                }

               
            }
            else if (loc_curvePoint != null && loc_curvePoint.nextDirection.forward)
            {
                
                // A curve piece continues only forward; a piece with neither component, or with no
                // next piece, ends the route.
                loc_currentWayPoint = loc_curvePoint.nextDirection.forward;
            }
            else
            {
                loc_currentWayPoint = null;
            }
        }

        return loc_wayPoints.ToArray();
    }

    public virtual void follow(float _damping = 10)
    {
        damping = _damping;
        if (!_endOfThePath)
        {
            // The turn rate drops as the car strays from the line: the distance is clamped to
            // damping × current throttle and subtracted from damping + 1. With damping 10 and
            // throttle 0.5, the rate is 11 on the line, 9 at 2 units off, and 6 at 5 or more units
            // off.
            var damp = Mathf.Clamp(linePointToCarDistance, 0, damping*vehicleController.motorInput);
            damp = damping + 1 - damp;
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(lookAtDirection, Vector3.up), Time.fixedDeltaTime*damp);
            // Clears the handbrake that sensorDetected may have set.
            vehicleController.brakeInput = 0;
            vehicleController.handbrakeInput = 0;
        }
        else
        {
            // The car stays stopped until reset clears the flag or endOfThePath is set to false.
            vehicleController.motorInput = 0;
            vehicleController.steerInput = 0;
            vehicleController.brakeInput = 1;
        }
    }

    public bool isAISensorActive = true;

    public virtual bool sensorDetected()
    {
        if (!isAISensorActive)
        {
            return false;
        }

        var detectorOnHit = onHit();
        if (aiSensor.onHitOneOfAll || detectorOnHit)
        {
            if (!detectorOnHit)
            {
                // Only the AISensor fired, so the car yaws around its centre of mass at steerInput
                // × 100 × motorInput degrees per second; steer 0.5 at throttle 0.5 gives 25
                // degrees per second.
                vehicleController.transform.RotateAround(vehicleController.centerOfMass.position, Vector3.up, aiSensor.steerInput * Time.fixedDeltaTime * 100f*motorInput);
            }
            else
            {
                // The path raycast fired, so the car keeps turning toward the path, but at a slow
                // fixed rate of 0.3.
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(lookAtDirection, Vector3.up), Time.fixedDeltaTime * (0.3f));
            }

            vehicleController.steerInput = 0;
            vehicleController.motorInput = motorInput;
            vehicleController.brakeInput = 0;
            // The sensor's braking strength goes to the handbrake while the throttle stays at its
            // set value.
            vehicleController.handbrakeInput = aiSensor.brakeInput;
            

            return true;
        }


        return false;
    }

    public virtual bool onHit()
    {
        // With the car on the line, the ray length would be zero, so no obstacle is reported.
        if (linePointToCarDistance < 0.001f)
        {
            return false;
        }

        RaycastHit hitInfo;
        // Two rays toward the look-at point, each as long as the car's distance from the line: one
        // starts 1.5 units ahead along the segment and one starts at the centre of mass, both
        // raised 0.1. A hit on any collider in the default raycast layers counts.
        if (Physics.Raycast(vehicleController.centerOfMass.position + Vector3.up * 0.1f + pathDirection * 1.5f, lookAtDirection, out hitInfo, linePointToCarDistance))
        {
            return true;
        }

        if (Physics.Raycast(vehicleController.centerOfMass.position + Vector3.up * 0.1f, lookAtDirection, out hitInfo, linePointToCarDistance))
        {

            return true;
        }

        return false;
    }

    public bool endOfThePath
    {
        get { return _endOfThePath; }
        set { _endOfThePath = value; }
    }

    public List<Vector3> path
    {
        get { return _path; }
    }

    public Vector3 lookAtDirection
    {
        // Unit vector from the car to a point one unit ahead of its point on the current segment;
        // pathDirection is normalized, which gives that one-unit lead.
        get { return (pointOnTheLine + pathDirection - transform.position).normalized; }
    }

    public Vector3 currentPointDirection
    {
        get { return (currentPoint - transform.position).normalized; }
    }

    public float sidewaysGrip = 1.5f;

    public bool onChangeNextPoint
    {
        // True at index 0, where the segment has zero length. Also true whenever the direction
        // from the car's point on the line to the current point stops matching the segment
        // direction, as when that point is reached or passed. Unity's Vector3 != compares
        // approximately.
        get { return pointDirection != pathDirection || currentIndex == 0; }
    }

    public void nextPointController()
    {
        if (onChangeNextPoint)
        {
            _currentIndex++;
            // Running past the last point sets the end flag, and the index is clamped back so
            // _path reads stay valid; with 3 points, index 3 becomes 2.
            if (_currentIndex == _path.Count)
            {
                _endOfThePath = true;
            }

            _currentIndex = Mathf.Clamp(_currentIndex, 0, _path.Count - 1);
            // Skips a point that repeats the previous one, because a zero-length segment would
            // make pathDirection zero; only one repeat is skipped per call.
            if (Vector3.Distance(currentPoint, previewPoint) < 0.001f) _currentIndex++;
            _currentIndex = Mathf.Clamp(_currentIndex, 0, _path.Count - 1);
        }
    }

    public float linePointToEndPointDistance
    {
        get { return Vector3.Distance(pointOnTheLine, currentPoint); }
    }

    public float linePointToCarDistance
    {
        get { return Vector3.Distance(pointOnTheLine, transform.position); }
    }

    Vector3 pointToCarDirection
    {
        get { return (transform.position - pointOnTheLine).normalized; }
    }

    public Vector3 pointDirection // bu path icindeki sonraki noktanin yonu
    {
        get { return (currentPoint - pointOnTheLine).normalized; }
    }

    public Vector3 pathDirection // cizginin yonu
    {
        get { return (currentPoint - previewPoint).normalized; }
    }

    Vector3 pointOnTheLine
    {
        get { return Calculator.PointOnTheLine(previewPoint, currentPoint, transform.position); }
    }

    int currentIndex
    {
        // The clamp keeps reads inside the list, but an empty list has no valid index, which is
        // why callers need a non-empty path.
        get { return Mathf.Clamp(_currentIndex, 0, _path.Count - 1); }
    }

    int previewIndex
    {
        // At index 0 this is also 0, so previewPoint equals currentPoint.
        get { return Mathf.Clamp(_currentIndex - 1, 0, _path.Count - 1); }
    }

    Vector3 currentPoint
    {
        get { return _path[currentIndex]; }
    }

    Vector3 previewPoint
    {
        get { return _path[previewIndex]; }
    }

    void OnDrawGizmos()
    {
    }
}
