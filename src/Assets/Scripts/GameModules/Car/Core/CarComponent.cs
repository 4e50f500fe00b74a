/*
 * Serializable data for one upgrade step in a component group: the stats Car reads, its cost, lock
 * and upgrade flags, and an optional research topic.
 */
using System;
using UnityEngine;

[Serializable]
public class CarComponent
{
	[HideInInspector]
	public bool isFoldOut;
	public bool isDefault;
	public bool isUpgraded;
	public bool isLocked;
	public string description;
	public int cash;
	public float power;
	public float weight;
	public float smashPower;
	public float smashResistance;
	public float motorMax;
	public float maxSpeed;
	public float friction;
	public float grip;
	public float maxImpact;
	public float maxDamage;
	public float armor;
	public NitroProperties nitroProperties = new NitroProperties ();
	public int researchPoints;
	public ResearchTopic researchTopic;
	public Price price;

	/// <summary>
	/// A component with no research topic counts as both researched and unlocked.
	/// </summary>
	public bool isResearched {
		get {
			if (researchTopic == null) {
				return true;
			}

			return researchTopic.isResearched;
		}
	}

	public bool isResearchUnlocked {
		get {
			if (researchTopic == null) {
				return true;
			}

			return researchTopic.isUnlocked;
		}
	}
}
