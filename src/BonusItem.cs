/// <summary>
/// A bonus (daily, first-win, video or share): what it is, how much it gives, and whether it is the
/// prize the player gets.
/// </summary>
public class BonusItem
{
    public string Name { get; internal set; }
    public string Image { get; internal set; }
    public int Value { get; internal set; }
    public bool Prize { get; internal set; }

    /// <summary>
    /// Readable description for the log.
    /// </summary>
    public string GetInfo()
    {
        return $"Bonus item: {Name}\nValue: {Value}\nPrize: {Prize}";
    }
}
