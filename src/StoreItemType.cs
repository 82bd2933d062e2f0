/// <summary>
/// What a store container shows: a resource item or a vehicle.
/// </summary>
public enum StoreItemType
{
    Item,
    Vehicle
}
