// Global: the FenreVan ad providers use it too.
public enum AdType {
    AD_INTERSTITIAL,
    AD_REWARD_VIDEO
}
