using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using GameAnalytics;

/// <summary>
/// Store modal for lives, coins, gems and time: it loads the store items from the server and shows
/// the items of one resource page. Items priced in coins or gems are bought on the server, gem packs
/// for real money through the billing (Market). Start registers it as an open modal and as a cancel
/// action, and OnDestroy removes both. Close it through CloseWindow so the close animation plays.
/// </summary>
public class StoreModalWindow : MonoBehaviour
{
    public bool isInitiated = false;

    public Animator animator;
    public Text headerText;

    /// <summary>
    /// Cell prefab instantiated once per item of the page, under itemsContainer.
    /// </summary>
    public StoreItemContainer itemContainerPrefab;
    public Transform itemsContainer;

    private GameObject loadingShadow;
    private ResourceType currentPage;

    /// <summary>
    /// Item images in the order of ServerInteractionScript.StoreItems.
    /// </summary>
    private List<Sprite> itemImages = new List<Sprite>();
    private List<StoreItemContainer> containers = new List<StoreItemContainer>();

    /// <summary>
    /// The real-money item whose purchase the billing is handling, or null.
    /// </summary>
    private StoreItem pendingRealItem;

    private void Start()
    {
        EventManager.onModalWindowOpen.Call(gameObject);
        GameManagersScript.AddCancelAction(CloseWindow);
        headerText.text = GameManagersScript.Localization.storeModal_header;
        // The billing reports to this window while it is open.
        Market.Init(OnRealPurchaseSuccess, OnRealPurchaseFail);
    }

    private void OnDestroy()
    {
        EventManager.onModalWindowClose.Call(gameObject);
        GameManagersScript.RemoveCancelAction(CloseWindow);
        Market.ResetHandlers();
    }

    /// <summary>
    /// The contents stay hidden under a loading shadow until the items of the page are shown.
    /// </summary>
    public IEnumerator Init(ResourceType page)
    {
        currentPage = page;
        GetComponent<ModalWindowBlocker>().SetChildRenderer(false);
        loadingShadow = LoadingShadow.CreateLoadingShadow();
        yield return StartCoroutine(GetStoreItems());
    }

    public void CloseWindow()
    {
        StartCoroutine(WaitAndClose());
    }

    /// <summary>
    /// On a general error the error dialog gets TryGetStoreItems as its retry and CloseWindow as its
    /// cancel. A ServerInteractionException is only logged, the server error dialog is already up.
    /// </summary>
    private IEnumerator GetStoreItems()
    {
        yield return StartCoroutine(ServerInteractionScript.GetStoreItems());
        List<UnityEngine.Events.UnityAction> actions = new List<UnityEngine.Events.UnityAction>();
        actions.Add(TryGetStoreItems);

        try
        {
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.StoreItem, CloseWindow, actions);
            StartCoroutine(InitFields());
        }
        catch (ServerInteractionException exception)
        {
            DgLog.Log("[Store modal] Error in GetStoreItems: " + exception);
        }
        catch (System.Exception e)
        {
            DgLog.Log("[Store modal] Error in GetStoreItems: " + e.Message);
            EventManager.onError.Call(0, e.Message, CloseWindow, actions);
        }
    }

    /// <summary>
    /// Loads the item images, shows the page and plays the open animation; buying is possible
    /// only afterwards.
    /// </summary>
    private IEnumerator InitFields()
    {
        yield return StartCoroutine(FileManager.LoadStoreImages());
        itemImages = FileManager.GetLoadedSprites();

        ShowPage(currentPage);

        loadingShadow.GetComponent<LoadingShadow>().CloseLoadingShadow();
        GetComponent<ModalWindowBlocker>().SetChildRenderer(true);
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal_Store_Open"));

        isInitiated = true;
        DgLog.Log("[Store modal] store modal initiated on page " + currentPage);
    }

    /// <summary>
    /// Replaces the shown cells by one cell per store item that gives the page's resource, in the
    /// server's order.
    /// </summary>
    private void ShowPage(ResourceType page)
    {
        currentPage = page;
        for (int i = 0; i < containers.Count; i++)
        {
            Destroy(containers[i].gameObject);
        }
        containers.Clear();

        StoreItem[] items = ServerInteractionScript.StoreItems;
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].Resource != page)
            {
                continue;
            }
            StoreItemContainer container = Instantiate(itemContainerPrefab, itemsContainer);
            container.LoadItem(items[i], i < itemImages.Count ? itemImages[i] : null);
            containers.Add(container);
        }
    }

    /// <summary>
    /// Called by a cell's buy button. Does nothing until InitFields has finished, and nothing again
    /// once WaitAndClose has started.
    /// </summary>
    public void BuyItem(StoreItem item)
    {
        if (!isInitiated)
        {
            return;
        }

        if (item.Currency == CurrencyType.Real)
        {
            BuyForRealMoney(item);
            return;
        }

        // Coins and gems are checked here first, as the vehicle store does, and a shortage offers
        // the page that sells the missing currency.
        bool isSoftCoin = item.Currency == CurrencyType.SoftCoin;
        int balance = isSoftCoin ? ServerInteractionScript.CurrentUser.SoftCoin : ServerInteractionScript.CurrentUser.HardCoin;
        if (balance < item.Price)
        {
            ResourceType missingPage = isSoftCoin ? ResourceType.SoftCoin : ResourceType.HardCoin;
            Dictionary<ModalWindowsParameters, object> parameters = new Dictionary<ModalWindowsParameters, object>();
            parameters.Add(ModalWindowsParameters.Message, isSoftCoin ? GameManagersScript.Localization.info_notEnoughCoins : GameManagersScript.Localization.info_notEnoughGems);
            parameters.Add(ModalWindowsParameters.TryButtonText, GameManagersScript.Localization.commonModal_buyFood);
            UnityEngine.Events.UnityAction pageAction = () => ShowPage(missingPage);
            parameters.Add(ModalWindowsParameters.TryAction, pageAction);
            ModalWindowsManager.CreateModalWindow(ModalWindowsType.InfoModal, transform.parent, parameters);
            return;
        }

        StartCoroutine(BuyForCoins(item));
    }

    /// <summary>
    /// The server takes the price and gives the resource; the purchase reply reloads the user, which
    /// shows the changed balances.
    /// </summary>
    private IEnumerator BuyForCoins(StoreItem item)
    {
        yield return StartCoroutine(ServerInteractionScript.BuyStoreItem(item.Name));
        List<UnityEngine.Events.UnityAction> actions = new List<UnityEngine.Events.UnityAction>();
        actions.Add(() => StartCoroutine(BuyForCoins(item)));

        try
        {
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Purchase, CloseWindow, actions);

            int cost = ServerInteractionScript.LastPurchase.Cost;
            Analytics.SpentCurrency(item.Currency, cost);
            Analytics.ShopBought(item.Name, item.Value);
            AnalyticsV2.Currency(item.Currency == CurrencyType.SoftCoin ? AnalyticsV2.CurrencyType.SoftCoin : AnalyticsV2.CurrencyType.HardCoin, cost);
            AnalyticsV2.Item(item.Name, item.Value);
            DgLog.Log("[Store modal] bought " + item.Name + " for " + cost + " " + item.Currency);
        }
        catch (ServerInteractionException exception)
        {
            DgLog.Log("[Store modal] Error in BuyForCoins: " + exception.Message);
        }
        catch (System.Exception e)
        {
            DgLog.Log("[Store modal] Error in BuyForCoins: " + e.Message);
            EventManager.onError.Call(0, e.Message, CloseWindow, actions);
        }
    }

    /// <summary>
    /// Real-money items are the gem packs of the billing catalogue; their tier is their place among
    /// the real-money items in the server's order (the first one buys the first pack).
    /// </summary>
    private void BuyForRealMoney(StoreItem item)
    {
        int tier = 0;
        StoreItem[] items = ServerInteractionScript.StoreItems;
        for (int i = 0; i < items.Length && items[i] != item; i++)
        {
            if (items[i].Currency == CurrencyType.Real)
            {
                tier++;
            }
        }

        pendingRealItem = item;
        DgLog.Log("[Store modal] buying " + item.Name + " for real money, tier " + tier);
        Market.BuyMoney(tier);
    }

    /// <summary>
    /// The billing has validated the purchase on the server and reloaded the user.
    /// </summary>
    private void OnRealPurchaseSuccess(Product product)
    {
        if (pendingRealItem != null)
        {
            Analytics.SpentCurrency(CurrencyType.Real, pendingRealItem.Price);
            Analytics.ShopBought(pendingRealItem.Name, pendingRealItem.Value);
            AnalyticsV2.Currency(AnalyticsV2.CurrencyType.Real, pendingRealItem.Price);
            AnalyticsV2.Item(pendingRealItem.Name, pendingRealItem.Value);
            DgLog.Log("[Store modal] bought " + pendingRealItem.Name + " for real money");
        }
        pendingRealItem = null;
    }

    /// <summary>
    /// A failed or cancelled billing purchase is reported in an info dialog.
    /// </summary>
    private void OnRealPurchaseFail(Product product, PurchaseFailureReason reason)
    {
        string itemName = pendingRealItem != null ? pendingRealItem.Name : "unknown item";
        pendingRealItem = null;
        DgLog.Log("[Store modal] purchase of " + itemName + " failed: " + reason);
        Analytics.ShopError(reason.ToString());
        AnalyticsV2.Error(reason.ToString());

        Dictionary<ModalWindowsParameters, object> parameters = new Dictionary<ModalWindowsParameters, object>();
        parameters.Add(ModalWindowsParameters.Message, reason.ToString());
        ModalWindowsManager.CreateModalWindow(ModalWindowsType.InfoModal, transform.parent, parameters);
    }

    private void TryGetStoreItems()
    {
        StartCoroutine(GetStoreItems());
    }

    private IEnumerator WaitAndClose()
    {
        // Cleared first so buy taps during the close animation are ignored.
        isInitiated = false;
        animator.Play("Modal Close");
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Close"));
        Destroy(gameObject);
    }
}
