/// <summary>
/// Kind of a level image: the full picture or its album preview.
/// </summary>
public enum ImageEntityType
{
    FULL_HD,
    PREVIEW_HD
}
