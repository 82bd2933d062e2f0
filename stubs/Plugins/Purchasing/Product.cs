// Stand-in for the in-app billing SDK's product (UnityEngine.Purchasing.Product): every configured product is on sale.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        public ProductDefinition definition { get; }
        public bool availableToPurchase { get; }
        /// <summary>
        /// Set when a purchase of the product is paid; null before.
        /// </summary>
        public string transactionID { get; internal set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            availableToPurchase = true;
        }
    }
}
