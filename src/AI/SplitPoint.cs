/*
 * Editor-only markers that show a facing arrow and link to following SplitPoint objects.
 * OnDrawGizmos always draws the transform's own arrow. When the object is selected, draw() keeps
 * points[0] matched to the transform, draws the other stored Points and draws lines to each linked
 * SplitPoint. NextPoints.draw then runs draw() on each linked one, one level deep, which also
 * resyncs their first entry.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SplitPoint : MonoBehaviour {
	
	#region NextPoints
	[System.Serializable]
	public class NextPoints {
		public List<SplitPoint> points = new List<SplitPoint>();

		public void draw() {
			foreach(SplitPoint p in points) {
				p.draw();
			}
		}
	}
	#endregion

	#region Point
	[System.Serializable]
	public class Point {
		public Vector3 direction;
		public Vector3 position;

		public Point() {
			position = Vector3.zero;
			direction = Vector3.zero;
		}

		public Point(Vector3 _position, Vector3 _direction) {
			position = _position;
			direction = _direction;
		}

		public void draw() {
			SplitPoint.DrawDirection(position, direction, Color.green, Color.red, 0.52f);
		}
	}
	#endregion


	public List<Point> points = new List<Point>();
	public NextPoints nextPoints = new NextPoints();

	private void OnDrawGizmos() {
		DrawDirection(transform.position, transform.forward, Color.yellow, Color.cyan, 0.5f);
	}

	private void OnDrawGizmosSelected() {
		draw();
		nextPoints.draw();
	}

	/// <summary>
	/// Index 0 mirrors the transform and is created when the list is empty, so it is never drawn
	/// here; the arrow from OnDrawGizmos stands for it.
	/// </summary>
	public void draw() {
		if (points.Count == 0) {
			points.Add(new Point(this.transform.position, this.transform.forward));
		}
		if (points[0].direction != this.transform.forward) {
			points[0].direction = this.transform.forward;
		}
		if (points[0].position != this.transform.position) {
			points[0].position = this.transform.position;
		}

		foreach (var p in this.points) {
			if (this.points.IndexOf(p) != 0) {
				p.draw();
			}
		}

		if(nextPoints.points.Count > 0)
		{
			// Lines start half a unit along forward, at the tip of the 0.5-radius arrow from
			// OnDrawGizmos; entries whose transform is null are skipped.
			Vector3[] positions = nextPoints.points.Where(p => p.transform != null).Select(p => p.transform.position).ToArray();
			foreach(var position in positions)
				Gizmos.DrawLine(transform.position + transform.forward * 0.5f, position);
		}
	}


	/// <summary>
	/// Draws a flat triangle arrow and a wire sphere, then restores the previous Gizmos.color. The
	/// base corners sit at ±Cross(direction*radius, up) from position and the tip at position +
	/// direction*radius: direction (0,0,1) with radius 0.5 gives corners (-0.5,0,0) and (0.5,0,0)
	/// and tip (0,0,0.5). A vertical direction makes the cross product zero, so the arrow collapses
	/// to a single line.
	/// </summary>
	public static void DrawDirection(Vector3 position, Vector3 direction, Color posColor, Color dirColor, float radius = 0.5f) {
		Color c = Gizmos.color;

		Gizmos.color = dirColor;

		Vector3 arrowPosition = position;
		Vector3 arrowDirection = position + direction * radius;
		Gizmos.DrawLine(Vector3.Cross(direction * radius, Vector3.up) + arrowPosition, arrowDirection);
		Gizmos.DrawLine(Vector3.Cross(-direction * radius, Vector3.up) + arrowPosition, arrowDirection);
		Gizmos.DrawLine(Vector3.Cross(-direction * radius, Vector3.up) + arrowPosition, Vector3.Cross(direction * radius, Vector3.up) + arrowPosition);

		Gizmos.color = posColor;
		Gizmos.DrawWireSphere(position, radius);
		Gizmos.color = c;
	}
}
