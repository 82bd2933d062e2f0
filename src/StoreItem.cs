/// <summary>
/// A store offer: how much of which resource it gives and its price in which currency.
/// </summary>
public class StoreItem
{
    public string Name { get; internal set; }
    public string Image { get; internal set; }
    public int Value { get; internal set; }
    public int Price { get; internal set; }
    public ResourceType Resource { get; internal set; }
    public CurrencyType Currency { get; internal set; }

    /// <summary>
    /// Readable description for the log.
    /// </summary>
    public string GetInfo()
    {
        return $"Store item: {Name}\nGives: {Value} {Resource}\nPrice: {Price} {Currency}";
    }
}
