using UnityEngine;

// A trigger point of a scripted mission route (bank robbery, prison escape): tells the mission flow when
// the player's car drives through it; triggerCount says how often it was passed before.
public class MissionWaypoint : MonoBehaviour
{
	public delegate void WaypointEvent(MissionWaypoint wp);

	public event WaypointEvent WaypointTriggered;

	public int triggerCount;

	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag != "Player") return;

		if (WaypointTriggered != null) WaypointTriggered(this);
		triggerCount++;
	}
}
