// Stand-in for the Fuse Powered SDK (FuseSDK and the FuseMisc types) as the game calls it: ads and analytics.
// The session starts when a FuseSDK object starts in the scene. Every zone has an ad: a preload answers
// AdAvailabilityResponse(true); an ad shown plays to its end at once and reports AdDidShow, then
// RewardedAdCompletedWithObject and AdWillClose. No zone carries an IAP offer. Register* tracking calls are
// kept in memory (RegisteredEvents) and sent nowhere.
using System;
using System.Collections;
using System.Collections.Generic;
using FuseMisc;
using UnityEngine;

namespace FuseMisc
{
	public enum FuseError { NONE }

	public enum IAPState { PURCHASED }

	public struct Product
	{
		public string ProductId;
		public float Price;
	}

	public struct IAPOfferInfo
	{
		public string ProductId;
		public float ProductPrice;
		public string ItemName;
		public int ItemAmount;
		public DateTime StartTime;
		public DateTime EndTime;
		public string Metadata;

		public override string ToString()
		{
			return "IAPOfferInfo(" + ProductId + ", " + ProductPrice + ", " + ItemName + " x" + ItemAmount + ")";
		}
	}

	public struct RewardedInfo
	{
	}
}

public class FuseSDK : MonoBehaviour
{
	// Fuse reports which ad network served the ad and its media type; this stand-in serves its own "network".
	const int StandInNetworkId = 0;
	const int MediaTypeVideo = 1;

	public static event System.Action SessionStartReceived;
	public static event System.Action<FuseError> SessionLoginError;
	public static event System.Action<bool, FuseError> AdAvailabilityResponse;
	public static event System.Action<int, int> AdDidShow;
	public static event System.Action AdWillClose;
	public static event System.Action AdFailedToDisplay;
	public static event System.Action<RewardedInfo> RewardedAdCompletedWithObject;
	public static event System.Action<IAPOfferInfo> IAPOfferAcceptedWithObject;

	/// <summary>The tracking calls received, newest last: event name and its parameters.</summary>
	public static readonly List<string> RegisteredEvents = new List<string>();

	void Start()
	{
		if (SessionStartReceived != null) SessionStartReceived();
	}

	public static void PreloadAdForZoneID(string zoneId)
	{
		if (AdAvailabilityResponse != null) AdAvailabilityResponse(true, FuseError.NONE);
	}

	public static bool ZoneHasIAPOffer(string zoneId)
	{
		return false;
	}

	public static void ShowAdForZoneID(string zoneId, Dictionary<string, object> options)
	{
		if (AdDidShow != null) AdDidShow(StandInNetworkId, MediaTypeVideo);
		if (RewardedAdCompletedWithObject != null) RewardedAdCompletedWithObject(new RewardedInfo());
		if (AdWillClose != null) AdWillClose();
	}

	public static void RegisterEvent(string name, string paramName, string paramValue, string variableName, double variableValue)
	{
		RegisteredEvents.Add(name + ": " + paramName + "=" + paramValue + ", " + variableName + "=" + variableValue);
	}

	public static void RegisterEvent(string name, string paramName, string paramValue, Hashtable variables)
	{
		List<string> parts = new List<string>();
		if (variables != null)
			foreach (DictionaryEntry e in variables) parts.Add(e.Key + "=" + e.Value);
		RegisteredEvents.Add(name + ": " + paramName + "=" + paramValue + ", " + string.Join(", ", parts.ToArray()));
	}

	public static void RegisterIOSInAppPurchase(string productId, string transactionId, byte[] transactionReceipt, IAPState transactionState)
	{
		RegisteredEvents.Add("IAP: " + productId + ", " + transactionState);
	}
}
