// Stand-in for the in-app billing SDK's answer to a delivered purchase (UnityEngine.Purchasing.PurchaseProcessingResult).
namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete
    }
}
