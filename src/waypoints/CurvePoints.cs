/*
 * Draws editor gizmos for one curved waypoint segment defined by four transforms: a start, two
 * control points and an end. Each drawing routine samples Calculator.PointOnTheBezierCurve at t
 * steps of 0.1 and joins consecutive samples with lines. OnDrawGizmos adds end markers, control
 * handles, a direction arrow and the inherited points. The selection and filtered views redraw the
 * curve raised above it.
 */
using System;
using UnityEngine;

public class CurvePoints : WayPoints
{
    public Transform startPoint;
    public Transform controlePoint1;
    public Transform controlePoint2;
    public Transform endPoint;

    /// <summary>
    /// This class is serializable so the linked StraightPoints segment can be set in the inspector,
    /// and its curve is drawn when this curve is selected.
    /// </summary>
    [Serializable]
    public class NextDirection
    {
        public StraightPoints forward;

        public void draw()
        {
            if (forward)
            {
                forward.drawOnSelected();
            }
        }
    }

    public NextDirection nextDirection = new NextDirection();

    /// <summary>
    /// This value is the sphere radius for the end points and the edge length of the control-point
    /// cubes; it is halved for the dividing points.
    /// </summary>
    private float _radius = .5f;

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(startPoint.position, _radius);
        Gizmos.DrawWireSphere(endPoint.position, _radius);
        Gizmos.color = Color.red;
        Gizmos.DrawLine(startPoint.position, controlePoint1.position);
        Gizmos.DrawLine(endPoint.position, controlePoint2.position);
        Gizmos.DrawWireCube(controlePoint1.position, new Vector3(_radius, _radius, _radius));
        Gizmos.DrawWireCube(controlePoint2.position, new Vector3(_radius, _radius, _radius));


        float t = 0;
        float tInterval = 0.1f;
        // draw bezier curve
        Gizmos.color = Color.blue;
        Vector3 prev = Calculator.PointOnTheBezierCurve(startPoint.position, controlePoint1.position, controlePoint2.position, endPoint.position, t);
        // t goes 0, 0.1, 0.2 and so on, so roughly ten line segments approximate the curve.
        while (t < 1)
        {
            t += tInterval;
            Vector3 curr = Calculator.PointOnTheBezierCurve(startPoint.position, controlePoint1.position, controlePoint2.position, endPoint.position, t);
            Gizmos.DrawLine(prev, curr);
            prev = curr;
        }


        // draw arrow
        Gizmos.color = Color.cyan;

        // The arrow base is at t 0.5 and the tip at t 0.55, both lifted 0.5 so they sit above the
        // curve line.
        Vector3 center = Calculator.PointOnTheBezierCurve(startPoint.position, controlePoint1.position, controlePoint2.position, endPoint.position, 0.5f) + Vector3.up * 0.5f;
        Vector3 origin = Calculator.PointOnTheBezierCurve(startPoint.position, controlePoint1.position, controlePoint2.position, endPoint.position, 0.55f) + Vector3.up * 0.5f;
        // Crossing the tangent with up gives a unit horizontal side vector. The two sides and the
        // base line form a triangle that points along the curve from start to end.
        Gizmos.DrawLine(Vector3.Cross((origin - center).normalized, Vector3.up) + center, origin);
        Gizmos.DrawLine(Vector3.Cross((origin - center).normalized * -1, Vector3.up) + center, origin);
        Gizmos.DrawLine(Vector3.Cross((origin - center).normalized * -1, Vector3.up) + center, Vector3.Cross((origin - center).normalized, Vector3.up) + center);

        // draw dividing points
        Gizmos.color = Color.yellow;
        foreach (Vector3 point in points)
        {
            Gizmos.DrawWireSphere(point, _radius * 0.5f);
        }

        // draw distance checker
        Color originalColor = Gizmos.color;
        // An alpha of 0 makes the one-unit sphere at the arrow base invisible, and the previous
        // colour is restored afterwards.
        Gizmos.color = new Color(0, 0, 0, 0);
        Gizmos.DrawSphere(center, 1);
        Gizmos.color = originalColor;
    }

    private void OnDrawGizmosSelected()
    {
        drawOnSelected();
        nextDirection.draw();
    }

    public void drawOnSelected()
    {
        float t = 0;
        float tInterval = 0.1f;
        // draw bezier curve
        Gizmos.color = Color.green;
        Vector3 prev = Calculator.PointOnTheBezierCurve(startPoint.position, controlePoint1.position, controlePoint2.position, endPoint.position, t);
        while (t < 1)
        {
            t += tInterval;
            Vector3 curr = Calculator.PointOnTheBezierCurve(startPoint.position, controlePoint1.position, controlePoint2.position, endPoint.position, t);
            // The offset is applied only when drawing, so prev keeps the raw curve point for the
            // next sample.
            Gizmos.DrawLine(prev + Vector3.up * 0.5f, curr + Vector3.up * 0.5f);
            prev = curr;
        }
    }

    public override void drawFiltered()
    {
        float t = 0;
        float tInterval = 0.1f;
        // draw bezier curve
        Gizmos.color = Color.green;
        Vector3 prev = Calculator.PointOnTheBezierCurve(startPoint.position, controlePoint1.position, controlePoint2.position, endPoint.position, t);
        while (t < 1)
        {
            t += tInterval;
            Vector3 curr = Calculator.PointOnTheBezierCurve(startPoint.position, controlePoint1.position, controlePoint2.position, endPoint.position, t);
            // The filtered view lifts the curve 5 units, well above the 0.5 selection line.
            Gizmos.DrawLine(prev + Vector3.up * 5, curr + Vector3.up * 5);
            prev = curr;
        }
    }
}
