/// <summary>
/// How a purchase through IAPManager ended: the store's failure reasons (same values as
/// UnityEngine.Purchasing.PurchaseFailureReason), or Success, or a manager that is not ready.
/// </summary>
public enum ResultCode
{
    PurchasingUnavailable,
    ExistingPurchasePending,
    ProductUnavailable,
    SignatureInvalid,
    UserCancelled,
    PaymentDeclined,
    DuplicateTransaction,
    Unknown,
    Success,
    IAPManagerNotInitialized,
}
