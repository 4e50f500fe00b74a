using System;
using static EventTrackingManager;
using UnityEngine;

/// <summary>
/// Sets application values like session starttimes for the event tracking system
/// </summary>
public class SetGameTimeStamps : MonoBehaviour
{
	public static bool playSessionStartDateTimeIsSet;
	
	private void Awake()
	{
		DateTime gameStartTime = FuseEventTracking.GameStartTime;
		if(!playSessionStartDateTimeIsSet)
		FuseEventTracking.PlaySessionStartTime = FuseEventTracking.CurrentDateTime;
		DateTime installTime = FuseEventTracking.InstallTime;
	}
	
}
