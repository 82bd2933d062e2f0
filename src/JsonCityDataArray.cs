using System.Collections.Generic;

/// <summary>
/// Server reply holding a list of cities: {"status_code", "message", "data":[{"item":[ ... ]}]}.
/// A non-empty message means the request failed.
/// </summary>
public class JsonCityDataArray
{
    public string message;
    public int status_code;
    public List<JsonItemArray> data;
}
