/*
 * One tile of a store list, filled either from a StoreItem or from a Vehicle. The matching
 * LoadItem overload records the kind and finds the modal that will handle the purchase. It then
 * fills the texts and icon and adds a currency icon and a resource icon from the prefab arrays.
 * BuyButtonClick later passes the stored item to that modal, so LoadItem must run before a click.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoreItemContainer : MonoBehaviour
{
    public Text buyText;
    public Text countText;
    public Text priceText;
    public Image itemIcon;

    public StoreItemType type;

    public GameObject[] ResourceTypeObjects;
    public GameObject[] CurrencyTypeObjects;

    public Transform currencyIconContainer;
    public Transform resourceIconContainer;

    public StoreItem storeItem;
    public Vehicle vehicleItem;

    private StoreModalWindow storeModal;
    private VehicleStoreModalScript vehicleStoreModal;

    private void Start()
    {
        buyText.text = GameManagersScript.Localization.storeModal_buy;
    }

    private void Update()
    {
    }

    public void LoadItem(StoreItem item, Sprite sprite)
    {
        storeModal = FindObjectOfType<StoreModalWindow>();
        type = StoreItemType.Item;

        storeItem = item;
        countText.text = "+" + item.Value;
        priceText.text = item.Price.ToString();
        itemIcon.sprite = sprite;
        // SetNativeSize resizes the image to the new sprite's own pixel size.
        itemIcon.SetNativeSize();

        SetResourceType(item.Resource);
        SetCurrencyType(item.Currency);
    }

    public void LoadItem(Vehicle item, Sprite sprite = null)
    {
        vehicleStoreModal = FindObjectOfType<VehicleStoreModalScript>();
        type = StoreItemType.Vehicle;

        vehicleItem = item;
        countText.text = GameManagersScript.Localization.other_2days;
        priceText.text = item.Price.ToString();

        // A null sprite keeps whatever icon the prefab already shows.
        if (sprite != null)
        {
            itemIcon.sprite = sprite;
            itemIcon.SetNativeSize();
        }

        // Vehicles are always priced in HardCoin and shown with the Time resource icon.
        SetCurrencyType(CurrencyType.HardCoin);
        SetResourceType(ResourceType.Time);
    }

    public void PlayClickAnimation()
    {
        GetComponent<Animator>().Play("Item_Container_Click");
    }

    /// <summary>
    /// The parameter hides the type field, so the tile's kind is not changed here.
    /// </summary>
    public void SetCurrencyType(CurrencyType type)
    {
        GameObject iconPrefab = null;
        // Indices follow SoftCoin, HardCoin, Real, so CurrencyTypeObjects needs at least three
        // entries; any other currency falls back to the first icon.
        switch (type)
        {
            case CurrencyType.SoftCoin:
                iconPrefab = CurrencyTypeObjects[0];
                break;
            case CurrencyType.HardCoin:
                iconPrefab = CurrencyTypeObjects[1];
                break;
            case CurrencyType.Real:
                iconPrefab = CurrencyTypeObjects[2];
                break;
            default:
                iconPrefab = CurrencyTypeObjects[0];
                break;
        }

        // Each call adds a new icon under the container.
        Object.Instantiate(iconPrefab, currencyIconContainer);
    }

    public void SetResourceType(ResourceType type)
    {
        GameObject iconPrefab = null;
        // ResourceTypeObjects needs at least four entries, in the order Life, SoftCoin, HardCoin,
        // Time.
        switch (type)
        {
            case ResourceType.Life:
                iconPrefab = ResourceTypeObjects[0];
                break;
            case ResourceType.SoftCoin:
                iconPrefab = ResourceTypeObjects[1];
                break;
            case ResourceType.HardCoin:
                iconPrefab = ResourceTypeObjects[2];
                break;
            case ResourceType.Time:
                iconPrefab = ResourceTypeObjects[3];
                break;
        }

        Object.Instantiate(iconPrefab, resourceIconContainer);
    }

    public void BuyButtonClick()
    {
        // The modal used here is the one found by the LoadItem overload that set type.
        switch (type)
        {
            case StoreItemType.Item:
                storeModal.BuyItem(storeItem);
                break;
            case StoreItemType.Vehicle:
                vehicleStoreModal.BuyItem(vehicleItem);
                break;
        }
    }
}
