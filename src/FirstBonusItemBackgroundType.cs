/// <summary>
/// Background of a first-win bonus item.
/// </summary>
public enum FirstBonusItemBackgroundType
{
    Blue,
    Gray,
    Yellow,
    GrayArrow,
    YellowArrow
}
