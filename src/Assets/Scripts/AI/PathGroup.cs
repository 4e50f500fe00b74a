/*
 * Holds a named list of spawn points and waypoints, and in the editor draws each spawn point as a
 * wire sphere with a vertical stem and a direction line.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using System.Runtime;

public class PathGroup : MonoBehaviour
{
	public string name = "Default";
	public Color gizmosColor = Color.red;
	
	[HideInInspector]
	public List<SpawnPointManager.SpawnPoint> spawnPoints = new List<SpawnPointManager.SpawnPoint>();
	[HideInInspector]
	public List<WayPoints> wayPoints = new List<WayPoints>();
	
	private void OnDrawGizmos () 
	{
		Gizmos.color = Color.yellow;
		
		foreach(var sp in spawnPoints)
		{
			Gizmos.DrawWireSphere (sp.position, 1);

			Gizmos.color = Color.blue;
			// The direction line starts 3 units up, above the top of the radius-1 sphere.
			Vector3 upVector = Vector3.up * 3f;
			Gizmos.DrawLine(sp.position, sp.position + upVector);
			Gizmos.color = gizmosColor;
			Gizmos.DrawLine(sp.position + upVector, sp.position + upVector + sp.direction);
			
		}
	}
}
