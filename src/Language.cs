/// <summary>
/// Interface language; the localization file is named after the value.
/// </summary>
public enum Language
{
    RU,
    EN
}
