/// <summary>
/// Resource a store item gives. The order is that of the store pages (UpperPanelUIController.StoreClick casts the page number) and of StoreItemContainer.ResourceTypeObjects.
/// </summary>
public enum ResourceType
{
    Life = 0,
    SoftCoin = 1,
    HardCoin = 2,
    Time = 3
}
