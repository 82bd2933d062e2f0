// Stand-in for the in-app billing SDK's purchase failure reasons (UnityEngine.Purchasing.PurchaseFailureReason).
namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined,
        Unknown
    }
}
