namespace ZalreLia.AdMediation {
    public enum RequestType {
        AD_PRELOAD,
        AD_SHOW
    }
}
