/// <summary>
/// Look of the error modal: an information or an error message.
/// </summary>
public enum ErrorModalType
{
    Info,
    Error
}
