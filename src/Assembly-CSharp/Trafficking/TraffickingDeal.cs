using System.Collections.Generic;
using UnityEngine;

// One trafficking deal as set in a DealSpawnPoint's inspector list: what the player has to do (pick up,
// chase down, smash, or drive to the drop-off point), its money and time, and the texts of its offer and result screens.
[System.Serializable]
public class TraffickingDeal
{
	[System.Serializable]
	public class Chase
	{
		public int count;
		public int earnXP;
		public int smashAmount;
		public GameObject chasePrefab;
		public List<MissionCarChaseTrigger> smashables = new List<MissionCarChaseTrigger>();

		public void show(bool _value)
		{
			foreach (MissionCarChaseTrigger trigger in smashables)
			{
				if (trigger != null) trigger.isActive = _value;
			}
		}
	}

	[System.Serializable]
	public class PickUp
	{
		public int count;
		public MissionPickUpTrigger[] pickUpTriggers = new MissionPickUpTrigger[0];

		public void show(bool _value)
		{
			foreach (MissionPickUpTrigger trigger in pickUpTriggers)
			{
				if (trigger != null) trigger.isActive = _value;
			}
		}
	}

	[System.Serializable]
	public class Smash
	{
		public int count;
		public SmashTrigger[] smashTriggers = new SmashTrigger[0];

		public void show(bool _value)
		{
			foreach (SmashTrigger trigger in smashTriggers)
			{
				if (trigger != null) trigger.isActive = _value;
			}
		}
	}

	[System.Serializable]
	public class Story
	{
		public string title = string.Empty;
		public string description = string.Empty;
		public string picture = string.Empty;
	}

	public Chase chase = new Chase();
	public PickUp pickUp = new PickUp();
	public Smash smash = new Smash();
	public Story offer = new Story();
	public Story completed = new Story();
	public Story failed = new Story();

	public DealDropoffPoint dropoffPoint;
	public string dropoffPointGameObjectName = string.Empty;

	public int investment;
	public float payout;
	public MissionObstructionsGroup missionObstructionsGroup = new MissionObstructionsGroup { obstructions = new GameObject[0] };

	public bool withTime;
	public float time;
	public string trackingTargetIcon = string.Empty;
	public bool withPolice;
}
