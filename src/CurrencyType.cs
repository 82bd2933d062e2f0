/// <summary>
/// Currency a price is paid in; the server sends the name.
/// </summary>
public enum CurrencyType
{
    SoftCoin,
    HardCoin,
    Real
}
