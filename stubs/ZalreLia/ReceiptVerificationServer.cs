// Stand-in for the studio's receipt verification server: no receipt is authentic here.
namespace ZalreLia.IAPVerification {
    public static class ReceiptVerificationServer {
        public static bool IsReceiptAuthentic(string productIdentifier, string purchaseToken, int timeoutInSeconds) {
            return false;
        }
    }
}
