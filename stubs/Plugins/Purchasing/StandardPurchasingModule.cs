// Stand-in for the in-app billing SDK's default store module (UnityEngine.Purchasing.StandardPurchasingModule).
namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule
    {
        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }
}
