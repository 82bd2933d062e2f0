// Stand-in for the in-app billing SDK's product kinds (UnityEngine.Purchasing.ProductType).
namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }
}
