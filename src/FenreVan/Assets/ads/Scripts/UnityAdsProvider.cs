using ZalreLia.AdMediation;

/// <summary>
/// The Unity Ads provider: interstitial and rewarded video ads, requested through the studio's ad mediation
/// (RGAdMediationManager) under the placement "Unity_Ads".
/// </summary>
public class UnityAdsProvider : AAdProvider
{
    public string placement = "Unity_Ads";

    public override AdType[] GetSupportedAdTypes()
    {
        return new AdType[] { AdType.AD_INTERSTITIAL, AdType.AD_REWARD_VIDEO };
    }

    protected override void Load(AdType type)
    {
        LoadedType = type;
        if (type == AdType.AD_REWARD_VIDEO)
            RGAdMediationManager.PreloadVideoAd(placement, OnLoaded);
        else
            RGAdMediationManager.PreloadInterstitialAd(placement, OnLoaded);
    }

    protected override void Show()
    {
        if (LoadedType == AdType.AD_REWARD_VIDEO)
            RGAdMediationManager.ShowVideoAd(placement, OnShown);
        else
            RGAdMediationManager.ShowInterstitialAd(placement, OnShown);
    }

    void OnLoaded(AdRequestInfo info)
    {
        RaiseLoadFinished(!info.IsRequestFailed);
    }

    void OnShown(AdRequestInfo info)
    {
        if (info.IsRequestFailed)
            RaiseAdFinished(AdAction.FAILED);
        else
            RaiseAdFinished(info.ShouldReleaseReward ? AdAction.REWARD_COMPLETED : AdAction.DISMISSED);
    }
}
