using System;

/// <summary>An ad provider (see AAdProvider): loads an ad of a type, shows it, reports how it ended.</summary>
public interface IAdProvider
{
    AdType LoadedType { get; }
    bool HasLoadedAd { get; }

    event Action<IAdProvider, bool> OnAdLoadFinished;
    event Action<IAdProvider, AdAction> OnAdFinished;

    void LoadAd(AdType type);
    void ShowAd();
    bool IsSupportedAdType(AdType type);
}
