/*
 * Runs the same waypoint progress and distance logic as the race progress path, but on plain
 * positions for any point the caller passes to update, with no events, lap display or best-lap
 * timing. The Transform constructors copy positions when the object is built, so moving those
 * transforms later has no effect. pathLength must be assigned by the caller, and with the default
 * constructor so must waypoints.
 */
using UnityEngine;

public class DistanceCalculator 
{

    public Vector3[] waypoints;

    public int lapCount;
    public float pathLength;

    /// <summary>
    /// Counts the waypoints passed across all laps and is never wrapped; the index properties take
    /// it modulo the waypoint count.
    /// </summary>
    public int currentIndex = 0;
    public float currentDistance = 0;

    public int currentLap = 0;
    private Vector3 worldPoint;

    public DistanceCalculator(){}

    public DistanceCalculator(Vector3[] _waypoints, int _lapCount)
    {
        // Keeps the caller's array itself, so later changes to that array are seen here.
        waypoints = _waypoints;
        lapCount = _lapCount;
    }

    public DistanceCalculator(Transform[] _waypoints, int _lapCount)
    {
        waypoints = new Vector3[_waypoints.Length];
        for (int x = 0; x < _waypoints.Length; x++)
        {
            waypoints[x] = _waypoints[x].position;
        }
        lapCount = _lapCount;
    }

    public DistanceCalculator(System.Collections.Generic.List<Transform> _waypoints, int _lapCount)
    {
        waypoints = new Vector3[_waypoints.Count];
        for (int x = 0; x < _waypoints.Count; x++)
        {
            waypoints[x] = _waypoints[x].position;
        }
        lapCount = _lapCount;
    }

    /// <summary>
    /// Call once per sample. A single call moves the counter by at most one waypoint, so a point
    /// that jumps several waypoints needs several calls to catch up.
    /// </summary>
    public void update(Vector3 _worldPoint)
    {
        worldPoint = _worldPoint;

        float nextWPAngle = getNextWPDirectionAngle();
        float previewWPAngle = getPreviousWPDirectionAngle();

        Vector3 p = ProjectPointOnLineSegment(getPreviousPoint, getCurrentPoint, worldPoint);
        float dis = Vector3.Distance(p, worldPoint);

        // Moves forward when the point is past the current waypoint towards the next, ahead of the
        // previous one, projected within 1 unit of the current waypoint and under 40 units from
        // the segment. The forward and backward tests exclude each other through previewWPAngle.
        if (nextWPAngle > 0.00001f && previewWPAngle >= 0.0f && Vector3.Distance(getCurrentPoint, p) < 1.0f && dis < 40)
        {
            currentIndex++;
            // With 8 waypoints, a counter of 17 gives lap 2.
            currentLap = currentIndex / waypoints.Length;
        }

        if (previewWPAngle < 0.00000f && Vector3.Distance(getPreviousPoint, p) < 1.0f && dis < 40)
        {
            currentIndex--;
            currentLap = currentIndex / waypoints.Length;
        }

        calcDistance();
    }

    Vector3 getPreviousPoint
    {
        get { return waypoints[getPreviousIndex]; }
    }
    Vector3 getCurrentPoint
    {
        get { return waypoints[getCurrentIndex]; }
    }
    Vector3 getNextPoint
    {
        get { return waypoints[getNextIndex]; }
    }

    int getNextIndex
    {
        get { return (currentIndex + 1) % (waypoints.Length); }
    }
    int getCurrentIndex
    {
        get { return (currentIndex) % (waypoints.Length); }
    }
    int getPreviousIndex
    {
        get
        {
            int previewIndex = currentIndex - 1;
            // At counter 0 the previous and current points are the same, so the backward test sees
            // a dot product of 0 and never takes the counter negative.
            if (previewIndex < 0) previewIndex = 0;
            return (previewIndex) % (waypoints.Length);
        }
    }

    /// <summary>
    /// Positive when the point lies beyond the current waypoint on the side of the next one.
    /// </summary>
    float getNextWPDirectionAngle()
    {
        Vector3 a = getCurrentPoint - getNextPoint;
        Vector3 b = getCurrentPoint - (worldPoint);
        float angle = Vector3.Dot(a.normalized, b.normalized);
        return angle;
    }

    /// <summary>
    /// Negative when the point lies behind the previous waypoint, away from the current one.
    /// </summary>
    float getPreviousWPDirectionAngle()
    {
        Vector3 a = getPreviousPoint - getCurrentPoint;
        Vector3 b = getPreviousPoint - (worldPoint);
        float angle = Vector3.Dot(a.normalized, b.normalized);
        return angle;
    }

    public float distanceInPercent
    {
        get { return Calculator.Map(currentDistance, 0, pathLength * lapCount, 0, 1); }
    }

    public void calcDistance()
    {
        if (waypoints.Length < 3 && waypoints.Length > 0)
        {
            // With fewer than three waypoints, the distance is pathLength minus the straight gap
            // to the last one, clamped to plus or minus pathLength and made positive.
            currentDistance = Mathf.Abs( Mathf.Clamp(pathLength - Vector3.Distance(waypoints[waypoints.Length - 1], worldPoint), -pathLength, pathLength));
            return;
        }

        int lap = currentLap;
        int segmentEnd = getCurrentIndex;
        // Right after a lap the wrapped index is 0, so this is counted as a full previous lap.
        // Example: with 8 waypoints and counter 16, lap 2 becomes 1, segments up to waypoint 7 are
        // summed, then the gap from waypoint 7 to the point is added.
        if (segmentEnd == 0 && currentIndex > 0)
        {
            lap--;
            segmentEnd = waypoints.Length;
        }

        currentDistance = pathLength * lap;

        Vector3 p = waypoints[0];
        for (int i = 0; i < segmentEnd; i++)
        {
            currentDistance += Vector3.Distance(p, waypoints[i]);
            p = waypoints[i];
        }

        currentDistance += Vector3.Distance(p, worldPoint);
    }

    public Vector3 ProjectPointOnLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point)
    {
        Vector3 vector = linePoint2 - linePoint1;

        // A zero-length segment yields linePoint1.
        Vector3 projectedPoint = ProjectPointOnLine(linePoint1, vector.normalized, point);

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

        // Returns 0 on the segment, 2 beyond linePoint2, and 1 at or before linePoint1.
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

    /// <summary>
    /// Correct only for a unit lineVec, where t is the signed distance along it.
    /// </summary>
    public Vector3 ProjectPointOnLine(Vector3 linePoint, Vector3 lineVec, Vector3 point)
    {
        //get vector from point on line to point in space
        Vector3 linePointToPoint = point - linePoint;

        float t = Vector3.Dot(linePointToPoint, lineVec);

        return linePoint + lineVec * t;
    }
}
