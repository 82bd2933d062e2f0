/// <summary>
/// A purchase the server has made for the player and what it cost.
/// </summary>
public class Purchase
{
    public string Name { get; internal set; }
    public int Cost { get; internal set; }

    /// <summary>
    /// Readable description for the log.
    /// </summary>
    public string GetInfo()
    {
        return $"Purchase: {Name}\nCost: {Cost}";
    }
}
