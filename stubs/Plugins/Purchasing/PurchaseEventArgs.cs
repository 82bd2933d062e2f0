// Stand-in for the in-app billing SDK's delivered purchase (UnityEngine.Purchasing.PurchaseEventArgs).
namespace UnityEngine.Purchasing
{
    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }
}
