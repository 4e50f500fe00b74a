/*
 * Holds the cash amount a drop pays when it is collected.
 */
using UnityEngine;

[System.Serializable]
public class DropsReward
{
	public bool isUsed = false;
	
	public float cash = 1000;
}
