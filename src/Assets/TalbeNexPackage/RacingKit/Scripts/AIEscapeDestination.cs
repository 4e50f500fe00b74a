/*
 * Holds the scene's escape destination paths and waypoints: Awake publishes the latest instance as
 * Singleton, and in the editor each waypoint draws itself through drawFiltered.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIEscapeDestination : MonoBehaviour {

	public static AIEscapeDestination Singleton
	{
		get;
		private set;
	}

	[System.Serializable]
	public class Path
	{
		public WayPoints startPoint;
		public List<WayPoints> points = new List<WayPoints>();
	}

	public List<AIEscapeDestination.Path> paths;

	public WayPoints startPoint;

	public List<WayPoints> points;
	// Use this for initialization
	void Awake () {
		Singleton = this;
	}
		

	void OnDrawGizmos()
	{
		foreach(WayPoints point in points)
		{
			point.drawFiltered ();
		}
	}
}
