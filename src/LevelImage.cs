/// <summary>
/// One picture of a level: its kind, where to download it and the MD5 hex of its bytes, which
/// FileManager compares with the cached file.
/// </summary>
public class LevelImage
{
    public ImageEntityType Type { get; }
    public string Url { get; }
    public string Hash { get; }

    public LevelImage(ImageEntityType type, string url, string hash)
    {
        Type = type;
        Url = url;
        Hash = hash;
    }
}
