// Stand-in for the ad networks' SDKs behind the studio's ad mediation (RGAdSDK):
// every network always has an ad; an ad shown plays to its end at once and is reported watched.
using System;
using UnityEngine;

namespace ZalreLia.AdMediation {
    public static class AdNetwork {
        public static bool IsAdReady(string network, string placementKey, bool rewarded) {
            return true;
        }

        public static void ShowAd(string network, string placementKey, bool rewarded, Action<bool> onAdClosed) {
            Debug.Log("AdNetwork " + network + ": " + (rewarded ? "rewarded video " : "interstitial ") + placementKey + " played to its end");
            onAdClosed(true);
        }
    }
}
