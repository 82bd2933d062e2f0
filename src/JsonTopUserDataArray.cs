using System.Collections.Generic;

/// <summary>
/// Server reply holding a list of top users of a level: {"status_code", "message", "data":[{"item":[ ... ]}]}.
/// A non-empty message means the request failed.
/// </summary>
public class JsonTopUserDataArray
{
    public string message;
    public int status_code;
    public List<JsonItemArray> data;
}
