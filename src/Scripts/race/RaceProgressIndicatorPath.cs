/*
 * Tracks how far the player's car has travelled along a looping waypoint path and which lap it is
 * on, feeding the lap display and a best-lap time. Each frame, Update projects the car onto the
 * segment from the previous to the current waypoint. It moves a running waypoint counter forward
 * or back when the car passes a waypoint, and the lap is that counter divided by the waypoint
 * count. calcDistance then adds whole laps of pathLength to the path walked up to the last passed
 * waypoint, plus the straight line to the car.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class RaceProgressIndicatorPath : MonoBehaviour
{
    public List<Transform> waypoints = new List<Transform>();
    /// <summary>
    /// Replaced whenever a SetLapCountEvent arrives while the component is enabled.
    /// </summary>
    public int lapCount = 3;
    public int currentLap = 0;

    /// <summary>
    /// Not computed in this class; lap offsets in calcDistance are zero until something else sets
    /// it.
    /// </summary>
    public float pathLength = 0;
    private Player player;

    public float currentDistance;

    /// <summary>
    /// Counts the waypoints passed across all laps without wrapping; the index properties wrap it
    /// by the waypoint count.
    /// </summary>
    private int currentIndex = 0;

    private float bestLapTime = float.PositiveInfinity;
    private float startbestLapTime = 0;
    private float bestLapIndex = 0;

    public static RaceProgressIndicatorPath Singleton { get; private set; }
    /// <summary>
    /// Returns 0 without an instance, and positive infinity until the first lap completes.
    /// </summary>
    public static float BestLapTime
    {
        get
        {
            if (Singleton == null)
            {
                return 0;
            }
            return Singleton.bestLapTime;
        }
    }



    void Awake()
    {
        Singleton = this;
    }

    // Use this for initialization
    void Start()
    {
        player = GameManager.Player;
        currentLap = 0;
	}




    void OnEnable()
    {
        Events.instance.AddListener<SetLapCountEvent>(OnSetLapCount);
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<SetLapCountEvent>(OnSetLapCount);
    }

    void OnSetLapCount(SetLapCountEvent e)
    {
        lapCount = e.lapCount;
    }

    // Update is called once per frame
    void Update()
    {
        if (player.car == null)
        {
            return;
        }
        float nextWPAngle = getNextWPDirectionAngle();
        float previewWPAngle = getPreviewWPDirectionAngle();

        Vector3 p = ProjectPointOnLineSegment(waypoints[getPreviewIndex].position, waypoints[getCurrentIndex].position, player.car.transform.position);
        float dis = Vector3.Distance(p, player.car.transform.position);

        // Advances when the car is past the current waypoint towards the next one, still ahead of
        // the previous one, projected within 1 unit of the current waypoint and under 40 units
        // from the segment. Example: previous (0,0,0), current (10,0,0), next (20,0,0) and car
        // (11,2,0): the projection clamps to (10,0,0), the car is about 2.2 away and both dot
        // products are positive, so the counter rises.
        if (nextWPAngle > 0.00001f && previewWPAngle >= 0.0f && Vector3.Distance(waypoints[getCurrentIndex].position, p) < 1.0f && dis < 40)
        {
            currentIndex++;
            // Integer division: with 10 waypoints, a counter of 23 means lap 2.
            currentLap = currentIndex / waypoints.Count;
            if (LapInfo.Singleton != null)
                LapInfo.Singleton.setLapInfo(currentLap, lapCount);

            calcBestLapTime();
        }

        // Steps back when the car is behind the previous waypoint and near it. At counter 0 the
        // previous and current waypoints coincide and the dot product is 0, so the counter never
        // drops below 0.
        if (previewWPAngle < 0.00000f && Vector3.Distance(waypoints[getPreviewIndex].position, p) < 1.0f && dis < 40)
        {
            currentIndex--;
            currentLap = currentIndex / waypoints.Count;
            if (LapInfo.Singleton != null)
                LapInfo.Singleton.setLapInfo(currentLap, lapCount);
        }

        calcDistance();

        checkBestLapTime();
	}

    /// <summary>
    /// Runs only when a lap number higher than any seen before is reached, so driving back and
    /// forth over the line records nothing. The first lap is timed from level load, because the
    /// start time begins at 0.
    /// </summary>
    void calcBestLapTime()
    {
        if (bestLapIndex < currentLap)
        {
            bestLapIndex = currentLap;
            float timeDiff = Time.timeSinceLevelLoad - startbestLapTime;
            startbestLapTime = Time.timeSinceLevelLoad;
            if (bestLapTime > timeDiff)
                bestLapTime = timeDiff;
        }
    }

    void checkBestLapTime()
    {

    }

    public void calcDistance()
    {
        if (waypoints.Count < 3 && waypoints.Count > 0)
        {
            // With one or two waypoints, the distance is pathLength minus the straight gap to the
            // last waypoint, clamped to plus or minus pathLength and made positive.
            currentDistance = Mathf.Abs( Mathf.Clamp(pathLength - Vector3.Distance(waypoints[waypoints.Count - 1].position, player.car.transform.position), -pathLength, pathLength));
            return;
        }

        int lap = currentLap;
        int segmentEnd = getCurrentIndex;
        // Just after a lap the wrapped index is 0 while the lap has already advanced, so this is
        // counted as the end of the previous lap. Example: with 10 waypoints and counter 20, lap 2
        // becomes 1, all ten waypoints are summed, then the gap from waypoint 9 to the car is
        // added.
        if (segmentEnd == 0 && currentIndex > 0)
        {
            lap--;
            segmentEnd = waypoints.Count;
        }

        currentDistance = pathLength * (lap);

        Vector3 prevWaypoint = waypoints[0].position;
        // The first pass adds zero, since it measures waypoint 0 to itself.
        for (int i = 0; i < segmentEnd; i++)
        {
            currentDistance += Vector3.Distance(prevWaypoint, waypoints[i].position);
            prevWaypoint = waypoints[i].position;
        }

        currentDistance += Vector3.Distance(prevWaypoint, player.car.transform.position);
    }

    public float distanceInPercent
    {
        get { return Calculator.Map(currentDistance, 0, pathLength * lapCount, 0, 1); }
    }

    float getNextWPDirectionAngle()
    {
        Vector3 a = waypoints[getCurrentIndex].position - (waypoints[getNextIndex].position);
        Vector3 b = waypoints[getCurrentIndex].position - (player.car.transform.position);
        float angle = Vector3.Dot(a.normalized, b.normalized);
        return angle;
    }

    float getPreviewWPDirectionAngle()
    {
        Vector3 a = waypoints[getPreviewIndex].position - (waypoints[getCurrentIndex].position);
        Vector3 b = waypoints[getPreviewIndex].position - (player.car.transform.position);
        float angle = Vector3.Dot(a.normalized, b.normalized);
        return angle;
    }

    int getNextIndex
    {
        get { return (currentIndex + 1 ) % (waypoints.Count);}
    }

    int getCurrentIndex
    {
        get { return (currentIndex) % (waypoints.Count); }
    }

    int getPreviewIndex
    {
        get 
        
        { 
            // Clamped at 0, so at the start the previous and current waypoints are both waypoint 0
            // and the tracked segment has zero length.
            int previewIndex =  currentIndex - 1 ;
            if (previewIndex < 0)
                previewIndex = 0;

            return (previewIndex) % (waypoints.Count);
        }
    }

    /// <summary>
    /// Gives the foot of the perpendicular only when lineVec has unit length, since t is used as a
    /// distance along it; ProjectPointOnLineSegment passes a normalized vector.
    /// </summary>
    public Vector3 ProjectPointOnLine(Vector3 linePoint, Vector3 lineVec, Vector3 point)
    {
        //get vector from point on line to point in space
        Vector3 linePointToPoint = point - linePoint;

        float t = Vector3.Dot(linePointToPoint, lineVec);

        return linePoint + lineVec * t;
    }

    public Vector3 ProjectPointOnLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point)
    {
        Vector3 vector = linePoint2 - linePoint1;

        Vector3 projectedPoint = ProjectPointOnLine(linePoint1, vector.normalized, point);

        // A zero-length segment normalizes to a zero vector, so the projection is linePoint1, and
        // side 1 returns linePoint1 as well.
        int side = PointOnWhichSideOfLineSegment(linePoint1, linePoint2, projectedPoint);

        //The projected point is on the line segment
        if (side == 0)
        {
            return projectedPoint;
        }

        if (side == 1)
        {
            return linePoint1;
        }

        if (side == 2)
        {
            return linePoint2;
        }

        //output is invalid
        return Vector3.zero;
    }

    public int PointOnWhichSideOfLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point)
    {
        Vector3 lineVec = linePoint2 - linePoint1;
        Vector3 pointVec = point - linePoint1;

        // Returns 0 within the segment, 2 beyond linePoint2, and 1 at or before linePoint1,
        // including a point exactly on linePoint1.
        float dot = Vector3.Dot(pointVec, lineVec);

        //point is on side of linePoint2, compared to linePoint1
        if (dot > 0)
        {
            //point is on the line segment
            if (pointVec.magnitude <= lineVec.magnitude)
            {
                return 0;
            }

            //point is not on the line segment and it is on the side of linePoint2
            else
            {
                return 2;
            }
        }

        //Point is not on side of linePoint2, compared to linePoint1.
        //Point is not on the line segment and it is on the side of linePoint1.
        else
        {
            return 1;
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        Vector3 prevVec = (waypoints.Count > 0 ? waypoints[0].position : Vector3.zero);
        for (int i = 0; i < waypoints.Count; i++)
        {
            Transform currentWP = waypoints[i];
            Gizmos.DrawWireSphere(currentWP.position, 0.3f);
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(prevVec, currentWP.position);
            if (i < waypoints.Count - 1)
            {
                Vector3 nextVec = waypoints[i + 1].position;
                Vector3 prev = prevVec - currentWP.position;
                Vector3 next = currentWP.position - nextVec;
                float angle = Vector3.Dot(next.normalized, prev.normalized);

                // A negative dot product marks a turn sharper than 90 degrees between consecutive
                // segments. The 40-unit wire sphere below matches the distance limit used in
                // Update.
                if (angle < 0)
                {
                    Gizmos.color = Color.red;
                    Gizmos.DrawSphere(currentWP.position, 3.0f);
                }

                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(currentWP.position, 40);

            }

            prevVec = currentWP.position;

        }

        Gizmos.color = Color.red;
        Gizmos.DrawLine(waypoints[getPreviewIndex].position, waypoints[getCurrentIndex].position);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(waypoints[getCurrentIndex].position, waypoints[getNextIndex].position);

         if (player == null || player.car == null)
             return;

         Gizmos.color = Color.blue;
         Gizmos.DrawWireSphere(ProjectPointOnLineSegment(waypoints[getPreviewIndex].position, waypoints[getCurrentIndex].position, player.car.transform.position), 1);
    }

}
