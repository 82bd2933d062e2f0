/// <summary>
/// One row of a level's top list: the player's name and place.
/// </summary>
public class UserTop
{
    public string Name { get; internal set; }
    public int Rate { get; internal set; }

    /// <summary>
    /// Readable description for the log.
    /// </summary>
    public string GetInfo()
    {
        return $"Top user: {Name}\nRate: {Rate}";
    }
}
