// Stand-in for the in-app billing SDK's product list (UnityEngine.Purchasing.ProductCollection).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ProductCollection
    {
        private readonly Dictionary<string, Product> products = new Dictionary<string, Product>();

        internal void Add(Product product)
        {
            products[product.definition.id] = product;
        }

        /// <summary>
        /// Null for an id that was not configured.
        /// </summary>
        public Product WithID(string id)
        {
            Product product;
            return products.TryGetValue(id, out product) ? product : null;
        }
    }
}
