namespace ZalreLia {
    public enum Plateform {
        Android,
        IOS
    }
}
