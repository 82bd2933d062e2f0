/// <summary>
/// A country of the world map. Flag is the URL of its flag picture and FlagMD5 the MD5 of that
/// picture, which FileManager.LoadFlag uses to decide whether the cached file is current.
/// </summary>
public class Country
{
    public string Name { get; internal set; }
    public string Abbreviation { get; internal set; }
    public string Flag { get; internal set; }
    public string FlagMD5 { get; internal set; }

    /// <summary>
    /// Readable description for the log.
    /// </summary>
    public string GetInfo()
    {
        return $"Country: {Name} ({Abbreviation})\nFlag: {Flag}\nFlag MD5: {FlagMD5}";
    }
}
