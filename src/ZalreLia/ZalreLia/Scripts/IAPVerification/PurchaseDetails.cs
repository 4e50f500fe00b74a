namespace ZalreLia.IAPVerification {
    // Details of a store purchase handed to the receipt check; the check reads none of them.
    public class PurchaseDetails {
    }
}
