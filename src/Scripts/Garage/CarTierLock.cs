/*
 * Links a tier to a preset unlock flag or a required level.
 */
using UnityEngine;

[System.Serializable]
public class CarTierLock
{
	public Car.Tier tier;
	public bool isUnlocked;
	public string completeLevelToUnlock;
}
