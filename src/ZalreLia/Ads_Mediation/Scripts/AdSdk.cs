namespace ZalreLia.AdMediation {
    // Ad networks, named in rg_ad_mediation_config.txt
    public enum AdSdk {
        AdMob,
        UnityAds
    }
}
