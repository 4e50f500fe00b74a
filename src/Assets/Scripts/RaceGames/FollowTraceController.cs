/*
 * Steers a follower rigidbody toward the farthest-indexed point of a CarTrace it can see, or
 * straight at the traced car when that is visible. init sets follower and trace; followTrace then
 * picks the target and applies a yaw turn, with canFollow telling whether any target was visible.
 */
using UnityEngine;

[System.Serializable]
public class FollowTraceController
{
	private Transform follower;
	private Rigidbody followerRigidbody;
	private CarTrace playerCarTrace;
	
	public LayerMask layers = 1 << 2;

	private Vector3 targetPoint = Vector3.zero;
	[HideInInspector]
	public bool canFollow = false;

	public void init(Transform _follower, CarTrace _carTrace)
	{
		setFollower(_follower);
		setCarTrace(_carTrace);
	}

	public void setCarTrace(CarTrace _carTrace)
	{
		playerCarTrace = _carTrace;
	}

	public void setFollower(Transform _follower)
	{
		follower = _follower;
		followerRigidbody = _follower.GetComponent<Rigidbody>();
	}

	public void followTrace()
	{
		canFollow = false;
		if(playerCarTrace == null)
		{
			canFollow = true;
			return;
		}

		// Each trace point with a clear line from both side origins (one unit either side in world
		// x, half a unit up) replaces the target, so the highest visible index wins; the traced
		// car itself overrides all.
		targetPoint = (playerCarTrace.traces.Count > 0) ? playerCarTrace.traces[0] : playerCarTrace.transform.position;
		for(int i = 0; i < playerCarTrace.traces.Count; i++) 
		{ 
			if(!checkRaycast(follower.position + new Vector3(1,0.5f,0), playerCarTrace.traces[i]) && !checkRaycast(follower.position + new Vector3(-1,0.5f,0), playerCarTrace.traces[i]))
			{	
				targetPoint = playerCarTrace.traces[i];
				canFollow = true;
			}
		}

		if(!checkRaycast(follower.position + new Vector3(1,0.5f,0), playerCarTrace.transform.position) && 
		   !checkRaycast(follower.position + new Vector3(-1,0.5f,0), playerCarTrace.transform.position))
		{
			targetPoint = playerCarTrace.transform.position;
			canFollow = true;
		}

		chasePlayer();
	}

	public void setOnTrace(int index = 25)
	{
		// Needs more than index points in the trace.
		follower.position = playerCarTrace.traces[index];
	}

	bool checkRaycast(Vector3 from, Vector3 to)
	{		
		RaycastHit hit;
		Vector3 direction = to - from;
		return Physics.Raycast(from, direction.normalized, out hit, direction.magnitude, layers);
	}

	void chasePlayer()
	{
		//First goal is to rotate and face the player:
		float dotProduct = Vector3.Dot(follower.right, (targetPoint - follower.position).normalized);
		// Dot with the right axis gives turn direction and strength: target straight right yields
		// 8, straight ahead 0.
		followerRigidbody.angularVelocity = new Vector3(0, dotProduct * 8, 0);
	}
}
