/*
 * Shows an ad for a zone a fixed delay after that zone is reported available. Each availability
 * event arms every AdSettings entry whose zoneName matches, and Update advances each armed
 * countdown by frame time. Once showDelay is passed, the ad is shown only if FuseManager's current
 * zone still has that name. Events are received only while the component is enabled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NonPayingUserAds : MonoBehaviour
{
	[Serializable]
	public class AdSettings
	{
		public string zoneName;
		public float showDelay;

		private float timeSpent;
		private bool countDelay;

		public void show()
		{
			countDelay = true;
		}

		public void update()
		{
			if (countDelay)
			{
				if(timeSpent <= showDelay)
				{
					timeSpent += Time.deltaTime;
				}
				else
				{
					timeSpent = 0;
					countDelay = false;

					if(FuseManager.Singleton != null && FuseManager.Singleton.currentZone.name ==  zoneName)
					{
						FuseManager.Singleton.currentZone.showAd();
					}
				}

			}
		}
	}

	public List<AdSettings> adSettings = new List<AdSettings>();

	void OnEnable()
	{
		Events.instance.AddListener<FuseAdAvailabilityResponseEvent>(OnFuseAdAvailabilityResponse);
	}

	void OnDisable()
	{
		Events.instance.RemoveListener<FuseAdAvailabilityResponseEvent>(OnFuseAdAvailabilityResponse);
	}

	private void Update()
	{
		foreach (AdSettings adSetting in adSettings)
		{
			adSetting.update();
		}
	}

	void OnFuseAdAvailabilityResponse(FuseAdAvailabilityResponseEvent e)
	{
		foreach(AdSettings adSetting in adSettings)
		{
			if (e.zone.name == adSetting.zoneName)
			{
				adSetting.show();
			}
		}
	}
}
