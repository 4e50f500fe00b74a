/*
 * When reverse is set, Awake switches the track to its reversed layout: hide and show objects swap
 * visibility, spawn points take their start directions, and both waypoint lists are reversed in
 * place. Without reverse it only sets visibility and disables its own GameObject.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class MPReversePathDirection : MonoBehaviour
{
    [Serializable]
    public class PlayerSpawnDirection
    {
        public Transform spawnPoint;
        public Vector3 startDirection;
    }

    public bool reverse;
    public RaceProgressIndicatorPath raceProgressIndicatorPath;
    public PlayerSpawnDirection[] playerSpawnDirections;
    public RaceWaypointManager raceWaypointManager;
    public GameObject[] show, hide;
    
    void Awake()
    {
        foreach (GameObject o in hide)
            o.SetActive(!reverse);
        foreach (GameObject o in show)
            o.SetActive(reverse);

        if (!reverse)
        {
            gameObject.SetActive(false);
            return;
        }

        foreach (PlayerSpawnDirection playerSpawnDirection in playerSpawnDirections)
        {
            playerSpawnDirection.spawnPoint.localEulerAngles = playerSpawnDirection.startDirection;
        }

        // The lists are reversed in place, so other components reading them see the new order, and
        // a second reversal would restore the old one.
        raceProgressIndicatorPath.waypoints.Reverse();
        raceWaypointManager.waypoints.Reverse();
    }

    void Update()
    {
    }
}
