// Stand-in for the in-app billing SDK's store controller interface (UnityEngine.Purchasing.IStoreController).
namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }
}
