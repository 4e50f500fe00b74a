using System.Collections.Generic;
using ZalreLia.Utilities;

namespace ZalreLia.AdMediation {
    // One ad request: goes down the placement's network order until a network has an ad.
    public class RGAdRequest {
        private const string CLASS_NAME = "RGAdRequest.";

        private readonly RGAdPlacement placement;
        private int sdkIndex = 0;

        public AdRequestInfo AdReqInfo { get; private set; }
        public RGAdMediationManager.OnAdRequestResult Callback { get; private set; }

        public RGAdRequest(AdRequestInfo info, RGAdPlacement placement, RGAdMediationManager.OnAdRequestResult callback) {
            AdReqInfo = info;
            this.placement = placement;
            Callback = callback;
        }

        List<AdSdk> SdkOrder {
            get {
                if (placement.SdkOrder != null && placement.SdkOrder.Count > 0) {
                    return placement.SdkOrder;
                }
                return AdReqInfo.AdTypeEnum == AdType.AD_INTERSTITIAL
                    ? RGAdMediationManager.defaultSdkOrderForInterstitialAds
                    : RGAdMediationManager.defaultSdkOrderForVideoRewardAds;
            }
        }

        public bool IsAdAvailable(string placementName) {
            if (SdkOrder == null) {
                return false;
            }
            foreach (AdSdk sdk in SdkOrder) {
                RGAdSDK sdkInstance = RGAdMediationManager.GetSdkInstance(sdk);
                if (sdkInstance != null && sdkInstance.IsAdAvailable(placement.GetPlacementKeyForSDK(sdk), AdReqInfo.AdTypeEnum)) {
                    return true;
                }
            }
            ZalreLiaLogs.Log(CLASS_NAME + "IsAdAvailable()->>No ad for " + placementName);
            return false;
        }

        public void ProcessAdRequest() {
            if (AdReqInfo.AdRequestType == RequestType.AD_PRELOAD) {
                bool available = IsAdAvailable(AdReqInfo.PlacementKey);
                AdReqInfo.IsRequestSuccessfull = available;
                AdReqInfo.IsRequestFailed = !available;
                if (Callback != null) {
                    Callback(AdReqInfo);
                }
                return;
            }
            sdkIndex = 0;
            ShowOnNextSdk();
        }

        // A network failed to show: try the next one.
        public void OnAdRequestFailed() {
            ShowOnNextSdk();
        }

        void ShowOnNextSdk() {
            List<AdSdk> order = SdkOrder;
            while (order != null && sdkIndex < order.Count) {
                AdSdk sdk = order[sdkIndex++];
                RGAdSDK sdkInstance = RGAdMediationManager.GetSdkInstance(sdk);
                string placementKey = placement.GetPlacementKeyForSDK(sdk);
                if (sdkInstance != null && sdkInstance.IsAdAvailable(placementKey, AdReqInfo.AdTypeEnum)) {
                    ZalreLiaLogs.Log(CLASS_NAME + "ShowOnNextSdk()->>Showing through " + sdk + ": " + placementKey);
                    sdkInstance.ShowAd(placement, placementKey, AdReqInfo.AdTypeEnum);
                    return;
                }
            }
            ZalreLiaLogs.Log(CLASS_NAME + "ShowOnNextSdk()->>No network could show the ad: " + ToString());
            AdReqInfo.IsRequestFailed = true;
            AdReqInfo.IsRequestSuccessfull = false;
            if (Callback != null) {
                Callback(AdReqInfo);
            }
        }

        public override string ToString() {
            return "{\"AdReqInfo\":" + AdReqInfo + ",\"Placement\":" + placement + "}";
        }
    }
}
