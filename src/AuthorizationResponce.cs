/// <summary>
/// Reply of the authorization request. An unknown device gets isNew = true and no token; a non-empty
/// message means the request failed.
/// </summary>
public class AuthorizationResponce
{
    public string message;
    public int status_code;
    public string token;
    public bool isNew;
}
