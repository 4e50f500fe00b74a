using UnityEngine;
using ZalreLia.AdMediation;

/// <summary>
/// Shows an interstitial ad between scenes: placed in a scene it shows one when the scene loads; buttons that
/// change scene (MainMenuButton, LoadSceneAction with showAds) call ShowAdNow. Only in ad sessions.
/// </summary>
public class ShowAdOnSceneLoad : MonoBehaviour
{
	public const string placement = "Scene_Load";

	void Start()
	{
		ShowAdNow();
	}

	public static void ShowAdNow()
	{
		if (!AdsManager.GetisAdShowLaunchSession()) return;
		RGAdMediationManager.PreloadInterstitialAd(placement);
		RGAdMediationManager.ShowInterstitialAd(placement);
	}
}
