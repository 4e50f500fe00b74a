/*
 * Editor gizmo that draws the segment point1–point2, a red line from point1 to pointQ, and a green
 * line from pointQ to Calculator.PointOnTheLine's result for it. All three transforms must be
 * assigned.
 */
using UnityEngine;

public class AIPath : MonoBehaviour
{
    public Transform[] waypoints;
    public Transform point1;
    public Transform point2;
    public Transform pointQ;

    void Start()
    {
    }
 
    void Update()
    {
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawLine(point1.position, point2.position);
        Gizmos.color = Color.red;
        Gizmos.DrawLine(point1.position, pointQ.position);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(pointQ.position, Calculator.PointOnTheLine(point1.position, point2.position, pointQ.position));
    }
}
