/*
 * Wraps Unity IAP behind static calls for buying gem packs. Init creates one listener instance and
 * starts UnityPurchasing. Once OnInitialized stores the controller and extensions, BuyMoney can
 * start a purchase. The store then calls ProcessPurchase, which hands the product to a
 * server-validation coroutine run on ServerInteractionScript, and the result reaches the static
 * success or failure handler. The handlers are shared static state, replaced by SetHandlers,
 * ResetHandlers and the handler-taking Init.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.Purchasing;

public class Market : IStoreListener
{
    /// <summary>
    /// Order matters: BuyMoney's tier is an index into this array, so 0 to 2 pick the three packs
    /// and any other tier throws.
    /// </summary>
    private static string[] _consumableProducts =
    {
        "gems_pack1",
        "gems_pack2",
        "gems_pack3"
    };

    private static string[] _nonConsumableProducts =
    {

    };

    //Instance Attributes

    private static IStoreController _storeController;
    private static IExtensionProvider _extensionProvider;
    private static Market _instance;

    private static Action<Product> OnPurchaseSuccess;
    private static Action<Product, PurchaseFailureReason> OnPurchaseFail;
    private static Action<InitializationFailureReason> OnInitializeFail;

    /// <summary>
    /// Stays false until the store calls OnInitialized. A failed initialisation leaves it false and
    /// reports through OnInitializeFail.
    /// </summary>
    public static bool PurchasingInitialised =>
    _storeController != null && _extensionProvider != null;

    /// <summary>
    /// Method calls before using the Market class, resolves dependencies
    /// </summary>
    public static void Init()
    {
        // A call to Init() with no arguments binds to this overload and keeps the existing
        // handlers.
        if (PurchasingInitialised) return;
        _instance = new Market();
        _instance.InitializePurchasing();
    }

    /// <summary>
    /// Method calls before using the Market class, resolves dependencies
    /// </summary>
    public static void Init(Action<Product> OnPurchaseSuccess = null,
        Action<Product, PurchaseFailureReason> OnPurchaseFail = null,
        Action<InitializationFailureReason> OnInitializeFail = null)
    {
        // Handlers are replaced even when purchasing is already initialised, and any that are left
        // out become null.
        SetHandlers(OnPurchaseSuccess, OnPurchaseFail, OnInitializeFail);
        if (PurchasingInitialised) return;
        _instance = new Market();
        _instance.InitializePurchasing();
    }

    public static void ResetHandlers()
    {
        OnPurchaseSuccess = null;
        OnPurchaseFail = null;
        OnInitializeFail = null;
    }

    public static void SetHandlers(Action<Product> OnPurchaseSuccess = null,
        Action<Product, PurchaseFailureReason> OnPurchaseFail = null,
        Action<InitializationFailureReason> OnInitializeFail = null)
    {
        Market.OnPurchaseSuccess = OnPurchaseSuccess;
        Market.OnPurchaseFail = OnPurchaseFail;
        Market.OnInitializeFail = OnInitializeFail;
    }

    private void InitializePurchasing()
    {
        var generatedBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (var productId in _consumableProducts)
            generatedBuilder.AddProduct(productId, ProductType.Consumable);

        foreach (var productId in _nonConsumableProducts)
            generatedBuilder.AddProduct(productId, ProductType.Consumable);

        // Initialisation is asynchronous: the store answers through OnInitialized or
        // OnInitializeFailed on this instance.
        UnityPurchasing.Initialize(this, generatedBuilder);
    }

    public static void BuyMoney(int tier)
    {
        BuyProductID(_consumableProducts[tier]);
    }

    private static void BuyProductID(string productId)
    {
        if (PurchasingInitialised)
        {
            var product = _storeController.products.WithID(productId);
            // A product ID the controller does not know gives null. That fails this pattern and is
            // reported as ProductUnavailable with a null product.
            if (product is { availableToPurchase: true })
            {
                _storeController.InitiatePurchase(product);
            }
            else
            {
                OnPurchaseFail?.Invoke(product, PurchaseFailureReason.ProductUnavailable);
            }
        }
        else
        {
            OnPurchaseFail?.Invoke(null, PurchaseFailureReason.Unknown);
        }
    }

    #region CALLBACKS

    /// <summary>
    /// Calls when initialization of purchasing is failed
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        OnInitializeFail?.Invoke(error);
    }

    /// <summary>
    /// Calls when purchase is succeed
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        if (e == null || e.purchasedProduct == null)
        {
            OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
            // Complete is returned at once while validation runs in the coroutine, which marks the
            // transaction finished for the store. The outcome arrives later through the handlers.
            return PurchaseProcessingResult.Complete;
        }

        var productId = e.purchasedProduct.definition.id;
        if (_consumableProducts.Contains(productId) ||
            _nonConsumableProducts.Contains(productId))
        {
            ServerInteractionScript.instance.StartCoroutine(ValidatePurchase(e.purchasedProduct, e));
        }
        else
        {
            OnPurchaseFailed(e.purchasedProduct, PurchaseFailureReason.ProductUnavailable);
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        if (OnPurchaseFail == null) return;
        OnPurchaseFail(i, p);
    }

    public void OnPurchaseSucceed(Product i)
    {
        // Reloads the user from the server before the success handler runs.
        ServerInteractionScript.instance.StartCoroutine(ServerInteractionScript.GetUser());
        if (OnPurchaseSuccess == null) return;
        OnPurchaseSuccess(i);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _storeController = controller;
        _extensionProvider = extensions;
    }

    /// <summary>
    /// Check if purchase is valid on server
    /// </summary>
    public IEnumerator ValidatePurchase(Product product, PurchaseEventArgs e)
    {
        // Waits for the server's validation request for this product and transaction ID to finish
        // before reading the response.
        yield return ServerInteractionScript.instance.StartCoroutine(ServerInteractionScript.ValidatePurchase(product.definition.id, product.transactionID));

        // Passed to the response parser as its network-error callback. It restarts this whole
        // validation, which sends the request again.
        var actions = new List<UnityEngine.Events.UnityAction>
        {
            () => { ServerInteractionScript.instance.StartCoroutine(ValidatePurchase(product, e)); } //Network error callback
        };

        try
        {
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.ValidatePurchase, null, actions);

            // Read from shared server state that the parse above fills, so it must come after
            // DeserializeServerResponse.
            if (ServerInteractionScript.IsPurchaseValid)
            {
                OnPurchaseSucceed(e.purchasedProduct);
            }
            else
            {
                OnPurchaseFailed(e.purchasedProduct, PurchaseFailureReason.Unknown);
            }
        }
        catch (ServerInteractionException exception)
        {
            OnPurchaseFailed(e.purchasedProduct, PurchaseFailureReason.Unknown);
            DgLog.Log("[Market] Error in ValidatePurchase: " + exception.Message);
        }
    }

    #endregion
}
