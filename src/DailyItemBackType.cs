/// <summary>
/// Background of a daily bonus item.
/// </summary>
public enum DailyItemBackType
{
    Blue,
    Gray,
    Yellow,
    BigGray,
    BigYellow
}
