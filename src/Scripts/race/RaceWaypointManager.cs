using System.Collections.Generic;
using UnityEngine;

// The ordered waypoints of a multiplayer race track (MPReversePathDirection reverses them with the
// RaceProgressIndicatorPath's own list when the track is driven backwards).
public class RaceWaypointManager : MonoBehaviour
{
	public List<Transform> waypoints = new List<Transform>();
}
