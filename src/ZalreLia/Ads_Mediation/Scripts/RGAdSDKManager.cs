using System;

namespace ZalreLia.AdMediation {
    public static class RGAdSDKManager {
        // Registers an RGAdSDK for each network; RegisterAdSDK keeps only those the config enables.
        public static void Initialize() {
            foreach (AdSdk sdk in Enum.GetValues(typeof(AdSdk))) {
                if (!RGAdMediationManager.IsSDKInitializedAlready(sdk)) {
                    RGAdMediationManager.RegisterAdSDK(sdk, new RGAdSDK(sdk));
                }
            }
        }
    }
}
