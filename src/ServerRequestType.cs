/// <summary>
/// HTTP method of a request to the game server.
/// </summary>
public enum ServerRequestType
{
    Get,
    Post,
    Put,
    Delete
}
