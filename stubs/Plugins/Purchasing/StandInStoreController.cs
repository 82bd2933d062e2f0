// Stand-in for the in-app billing SDK's store (what UnityPurchasing.Initialize hands to the listener).
using System;

namespace UnityEngine.Purchasing
{
    internal sealed class StandInStoreController : IStoreController, IExtensionProvider
    {
        private readonly IStoreListener listener;

        public ProductCollection products { get; } = new ProductCollection();

        public StandInStoreController(IStoreListener listener, ConfigurationBuilder builder)
        {
            this.listener = listener;
            foreach (ProductDefinition definition in builder.products)
            {
                products.Add(new Product(definition));
            }
        }

        /// <summary>
        /// Unpaid: the listener hears PaymentDeclined. Paid (after PayNextPurchaseForTest): the
        /// product gets a new transaction id and is delivered through ProcessPurchase.
        /// </summary>
        public void InitiatePurchase(Product product)
        {
            if (!UnityPurchasing.TakePayment())
            {
                Console.Error.WriteLine("[Billing stand-in] Purchase of " + product.definition.id + " not paid");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }

            product.transactionID = "standin-" + Guid.NewGuid().ToString("N");
            Console.Error.WriteLine("[Billing stand-in] Purchase of " + product.definition.id + " paid, transaction " + product.transactionID);
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}
