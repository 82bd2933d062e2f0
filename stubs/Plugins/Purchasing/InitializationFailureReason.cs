// Stand-in for the in-app billing SDK's initialisation failure reasons (UnityEngine.Purchasing.InitializationFailureReason); the stand-in store always initialises.
namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }
}
