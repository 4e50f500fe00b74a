/*
 * A straight waypoint piece running from its transform to endPoint, with optional links to a
 * following straight piece and to left and right curve pieces; RaceFollowPath chooses among these
 * links. Gizmos show its points, the segment and an arrow at the midpoint pointing toward
 * endPoint. When selected, it also highlights the linked pieces. endPoint must be assigned for any
 * of this drawing to work.
 */
using UnityEngine;

public class StraightPoints : WayPoints {
	
	#region NextDirection
	[System.Serializable]
	public class NextDirection {
		public StraightPoints forward;
		public CurvePoints left;
		public CurvePoints right;

		public void draw() {
			if(forward) {
				forward.drawOnSelected();
			}
			if(left) {
				left.drawOnSelected();
			}
			if(right) {
				right.drawOnSelected();
			}
		}
	}
	#endregion


	public Transform endPoint;
	private float _radius = 0.5f;
	public NextDirection nextDirection = new NextDirection();

	private void OnDrawGizmos() {
		Gizmos.color = Color.yellow;
		foreach(Vector3 point in points) {
			Gizmos.DrawWireSphere(point, _radius * 0.5f);
		}
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(transform.position, endPoint.position);
		Gizmos.color = Color.cyan;
		Vector3 p = transform.position;
		// The arrow centre sits half a unit above the midpoint, with the tip one unit further
		// toward endPoint; Cross with up gives a one-unit side offset for the two base corners.
		// From (0,0,0) to (10,0,0) the centre is (5,0.5,0), the tip (6,0.5,0) and the corners
		// (5,0.5,1) and (5,0.5,-1).
		Vector3 pointOnTheCenterLine = p + ((Vector3.Distance(transform.position, endPoint.position) / 2f) * (endPoint.position - transform.position).normalized) + (Vector3.up * 0.5f);
		Vector3 pointPerpendicularLineStart = transform.position + ((Vector3.Distance(transform.position, endPoint.position) / 2f) * (endPoint.position - transform.position).normalized);
		Vector3 pointPerpendicularLineEnd = pointPerpendicularLineStart + (endPoint.position - transform.position).normalized + (Vector3.up * 0.5f);
		//first arrow point
		Gizmos.DrawLine(Vector3.Cross((pointPerpendicularLineEnd - pointOnTheCenterLine).normalized, Vector3.up) + pointOnTheCenterLine, pointPerpendicularLineEnd);
		//second arrow point
		Gizmos.DrawLine(Vector3.Cross(-(pointPerpendicularLineEnd - pointOnTheCenterLine).normalized, Vector3.up) + pointOnTheCenterLine, pointPerpendicularLineEnd);
		//third arrow point
		Vector3 q = Vector3.Cross(-(pointPerpendicularLineEnd - pointOnTheCenterLine).normalized, Vector3.up) + pointOnTheCenterLine;
		Gizmos.DrawLine(q, Vector3.Cross((pointPerpendicularLineEnd - pointOnTheCenterLine).normalized, Vector3.up) + pointOnTheCenterLine);

		Gizmos.color = Color.yellow;
		foreach(Vector3 point in points) {
			Gizmos.DrawWireSphere(point, _radius * 0.5f);
		}

		Color c = Gizmos.color;
		// A fully transparent solid sphere at the arrow centre gives an invisible click target in
		// the Scene view.
		Gizmos.color = new Color(0f, 0f, 0f, 0f);
		Gizmos.DrawSphere(pointOnTheCenterLine, 1f);
		Gizmos.color = c;
	}

	private void OnDrawGizmosSelected() {
		drawOnSelected();
		nextDirection.draw();
	}

	public void drawOnSelected() {
		Gizmos.color = Color.green;
		Vector3 heightOffset = Vector3.up * 0.5f;
		Gizmos.DrawLine(transform.position + heightOffset, endPoint.position + heightOffset);
	}

	/// <summary>
	/// Draws the same line as drawOnSelected, but 5 units up instead of 0.5.
	/// </summary>
	public override void drawFiltered() {
		Gizmos.color = Color.green;
		Vector3 heightOffset = Vector3.up * 5f;
		Gizmos.DrawLine(transform.position + heightOffset, endPoint.position + heightOffset);
	}
}
