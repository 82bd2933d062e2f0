// Stand-in for the in-app billing SDK's product definition (UnityEngine.Purchasing.ProductDefinition).
namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public string id { get; }
        public ProductType type { get; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }
}
