/*
 * Switches a track to its reversed layout when reverse is set, and deactivates its own object
 * otherwise. On Awake it hides the opposite-direction paths and points each configured AI boss at
 * the reversed path group, with its own start point and facing. It also turns the player spawn to
 * its start direction and calls Reverse on the race progress path's waypoints.
 */
using System;
using System.Linq;
using UnityEngine;

public class ReversePathDirection : MonoBehaviour
{
    public bool reverse = false;
    public RaceProgressIndicatorPath raceProgressIndicatorPath;
    public AIBossStartPoint[] aiBossStartPoints;
    public string pathGroupName = "Reversed";
    public GameObject oppositePathsParent;
    public PlayerSpawnDirection playerSpawnDirection;
    [Serializable]
    public class AIBossStartPoint
    {
        public WayPoints startPoint;
        public AIBoss aiBoss;
        public Vector3 startDirection;
    }

    [Serializable]
    public class BossStartPoint
    {
        public WayPoints startPoint;
        public AIBoss boss;
    }

    [Serializable]
    public class PlayerSpawnDirection
    {
        public Transform spawnPoint;
        public Vector3 startDirection;
    }

    void Awake()
    {
        // Unity calls Awake even on a disabled component, so this check keeps a disabled instance
        // from changing the scene.
        if (enabled == false) return;
        if (reverse == false)
        {
            gameObject.SetActive(false);
            return;
        }
        oppositePathsParent.SetActive(false);
        foreach (var aiBossStartPoint in aiBossStartPoints)
        {
            // Entries without a boss are skipped.
            if (aiBossStartPoint.aiBoss == null) continue;
            aiBossStartPoint.aiBoss.pathGroupName = pathGroupName;
            aiBossStartPoint.aiBoss.startPoint = aiBossStartPoint.startPoint;
            aiBossStartPoint.aiBoss.transform.eulerAngles = aiBossStartPoint.startDirection;
        }
        playerSpawnDirection.spawnPoint.eulerAngles = playerSpawnDirection.startDirection;
        raceProgressIndicatorPath.waypoints.Reverse();
    }
}
