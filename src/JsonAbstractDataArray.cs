using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// Server reply whose data list holds entity objects directly: {"status_code", "message", "data":[ ... ]}.
/// What each index holds depends on the request (e.g. user, then city or move, then game session).
/// A non-empty message means the request failed.
/// </summary>
public class JsonAbstractDataArray
{
    public string message;
    public int status_code;
    public List<JToken> data;
}
