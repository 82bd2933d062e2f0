// Stand-in for the in-app billing SDK's entry point (UnityEngine.Purchasing.UnityPurchasing): the store initialises at once and answers every purchase unpaid, unless a test has paid the next one.
using System;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        private static bool payNextPurchase;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStoreController controller = new StandInStoreController(listener, builder);
            Console.Error.WriteLine("[Billing stand-in] Store initialised with " + builder.products.Count + " products");
            listener.OnInitialized(controller, controller);
        }

        /// <summary>
        /// Stand-in only, for tests: the next purchase is paid and delivered to the listener.
        /// </summary>
        public static void PayNextPurchaseForTest()
        {
            payNextPurchase = true;
        }

        /// <summary>
        /// True once for each PayNextPurchaseForTest call.
        /// </summary>
        internal static bool TakePayment()
        {
            bool paid = payNextPurchase;
            payNextPurchase = false;
            return paid;
        }
    }
}
