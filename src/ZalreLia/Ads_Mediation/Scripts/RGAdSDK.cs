using ZalreLia.Utilities;

namespace ZalreLia.AdMediation {
    // The plugin's side of one ad network: asks the network for ads and reports the result to RGAdMediationManager.
    public class RGAdSDK {
        private readonly AdSdk sdk;

        public RGAdSDK(AdSdk sdk) {
            this.sdk = sdk;
        }

        internal bool IsAdAvailable(string placementKey, AdType adType) {
            return AdNetwork.IsAdReady(sdk.ToString(), placementKey, adType == AdType.AD_REWARD_VIDEO);
        }

        internal void ShowAd(RGAdPlacement placement, string placementKey, AdType adType) {
            bool rewarded = adType == AdType.AD_REWARD_VIDEO;
            AdNetwork.ShowAd(sdk.ToString(), placementKey, rewarded, watched => {
                ZalreLiaLogs.Log(ToString() + ".ShowAd()->>" + placementKey + " watched: " + watched);
                if (!watched) {
                    RGAdMediationManager.OnAdRequestFailed();
                } else if (rewarded) {
                    RGAdMediationManager.OnAdRequestSuccess(placement.RewardCurrency, placement.RewardQuantity);
                } else {
                    RGAdMediationManager.OnAdRequestSuccess();
                }
            });
        }

        public override string ToString() {
            return "RGAdSDK(" + sdk + ")";
        }
    }
}
