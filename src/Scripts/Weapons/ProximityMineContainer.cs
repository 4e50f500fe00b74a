/*
 * Respawns a group of child proximity mines together. Start subscribes to the Detonated event of
 * every child mine and counts them. Once as many detonations have been counted as there are mines,
 * Update waits respawnTime seconds and then calls Respawn on all of them. When checkPlayerDistance
 * is set, it also waits until the player car is out of range. Respawning never happens in Race
 * mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProximityMineContainer : MonoBehaviour
{
	public bool canRespawn = true;
	public float respawnTime = 3f;
	public bool checkPlayerDistance = false;
	private float respawnTimer = 0f;
	private float playerOutsideRange = 100;
	private bool respawn = false;
	private int childCount = 0;
	private int deactivatedChildrenCount = 0;
	private List<ProximityMineObject> mineObjects = new List<ProximityMineObject>();

	void Start()
	{
		foreach (ProximityMineObject o in transform.GetComponentsInChildren<ProximityMineObject>())
		{
			// Detonated is raised only by mines with disableOnDetonate set, so the group respawns
			// only after all of them have detonated. With no child mines, the group never
			// respawns.
			o.Detonated += new ProximityMineObject.DetonateEvent(o_Detonated);
			childCount++;
			mineObjects.Add(o);
		}
	}

	void o_Detonated(GameObject o)
	{
		deactivatedChildrenCount++;
		if (deactivatedChildrenCount == childCount)
		{
			respawn = true;
		}
	}
	void Update()
	{
		if (respawn && GameManager.getMode() != GameManager.Mode.Race)
		{
			// The timer keeps counting while the player is near. If it is already past respawnTime
			// when the player leaves, the respawn happens on that same frame.
			respawnTimer += Time.deltaTime;
			if (checkPlayerDistance && !isPlayerOutsideOfTheRange ) {
				return;
			}
			if (respawnTimer >= respawnTime)
			{
				respawnNow();
				respawn = false;
				respawnTimer = 0f;
			}
		}
	}

	public void respawnNow()
	{
		foreach (ProximityMineObject o in mineObjects)
		{
			o.Respawn();
		}
		deactivatedChildrenCount = 0;
	}

	private bool isPlayerOutsideOfTheRange {
		get{
			if (GameManager.Singleton != null && GameManager.Player != null && GameManager.Player.car != null) {
				// The player counts as out of range only in Cruise or Race mode and beyond 100
				// units. In every other mode this returns false.
				if (GameManager.getMode() == GameManager.Mode.Cruise && Vector3.Distance(transform.position, GameManager.Player.car.transform.position) > playerOutsideRange) {
					return true;
				} else if (GameManager.getMode() == GameManager.Mode.Race && Vector3.Distance(transform.position, GameManager.Player.car.transform.position) > playerOutsideRange) {
					return true;
				}
			}
			return false;
		}
	}
}
