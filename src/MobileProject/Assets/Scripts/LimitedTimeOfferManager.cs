using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The limited-time offer's clock: the offer opens on the first start and stays open for offerTimer's
/// seconds (real time, across restarts); buying it (stopOfferTime) closes it for good.
/// </summary>
public class LimitedTimeOfferManager : MonoBehaviour
{
	public static LimitedTimeOfferManager Singleton { get; private set; }

	public UnbiasedTimer offerTimer = new UnbiasedTimer("limited_time_offer", 48 * 3600);

	private const string takenKey = "LimitedTimeOffer_Taken";

	void Awake()
	{
		Singleton = this;
		offerTimer.awake();
		if (ObscuredPrefs.GetInt(takenKey, 0) == 0 && offerTimer.elapsedTime.Ticks == 0) // never started
			offerTimer.start();
	}

	void OnApplicationPause(bool paused)
	{
		offerTimer.onApplicationPause(paused);
	}

	public bool canGetOffer()
	{
		return ObscuredPrefs.GetInt(takenKey, 0) == 0 && offerTimer.isActive;
	}

	/// <summary>Time left as h:mm:ss (hours may pass 24).</summary>
	public string strTimeLeftForOffer()
	{
		System.TimeSpan left = offerTimer.remaining;
		return string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
	}

	public void stopOfferTime()
	{
		ObscuredPrefs.SetInt(takenKey, 1);
		offerTimer.stop();
	}
}
