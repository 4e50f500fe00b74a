/*
 * Base for waypoint pieces: it holds a group name, world positions, and a direction from the first
 * two points, which is zero when there are fewer than two.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class WayPoints : MonoBehaviour {
	public string group = string.Empty;
	public List<Vector3> points = new List<Vector3>();
	public Vector3 direction { get { 
			Vector3 d = Vector3.zero;
			if(points.Count >= 2) {
				d = (points[1] - points[0]).normalized;
			}
			return d;
		} 
	}

	public virtual void drawFiltered() {

	}
}
