/*
 * Reports whether a car tier is open and hands out each newly opened tier once. isUnlocked and
 * getCarTierLock use the first lock whose tier matches. getUnlockedCarTier returns a locked tier
 * whose required level is the last completed one, and marks it in ObscuredPrefs before returning
 * it.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

public class CarTierManager : MonoBehaviour 
{
	public List<CarTierLock> locks = new List<CarTierLock>();

	public static CarTierManager Singleton { get; private set; } 

	void Awake()
	{
		Singleton = this;
	}

	public bool isUnlocked(Car.Tier tier)
	{
		for(int i = 0; i < locks.Count; i++)
		{
			if(locks[i].tier == tier)
			{
				if(locks[i].isUnlocked)
					return true;
				else
					return LevelManager.isLevelCompleted(locks[i].completeLevelToUnlock);
			}
		}
		return false;
	}

	public CarTierLock getCarTierLock(Car.Tier tier)
	{
		for(int i = 0; i < locks.Count; i++)
		{
			if(locks[i].tier == tier)
			{
				return locks[i];
			}
		}
		
		return null;
	}

	public void setTierTriggerd(Car.Tier tier)
	{
		ObscuredPrefs.SetInt("Car_Tier_" + tier.ToString() + "_Unlocked_Is_Triggerd", 1);
	}

	public bool isTierTriggerd(Car.Tier tier)
	{
		// A missing key reads as -1, so any stored value counts as triggered, including the 1
		// written by setTierTriggerd.
		return !(ObscuredPrefs.GetInt("Car_Tier_" + tier.ToString() + "_Unlocked_Is_Triggerd", -1) == -1);
	}

	public CarTierLock getUnlockedCarTier()
	{
		for(int i = 0; i < locks.Count; i++)
		{
			if(!locks[i].isUnlocked && locks[i].completeLevelToUnlock == LevelManager.LastCompletedLevelID && !isTierTriggerd(locks[i].tier))
			{
				setTierTriggerd(locks[i].tier);
				return locks[i];
			}
		}

		return null;
	}

}
