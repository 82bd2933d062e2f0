using System.Collections.Generic;

/// <summary>
/// Server reply holding a list of store items: {"status_code", "message", "data":[{"item":[ ... ]}]}.
/// A non-empty message means the request failed.
/// </summary>
public class JsonStoreItemDataArray
{
    public string message;
    public int status_code;
    public List<JsonItemArray> data;
}
