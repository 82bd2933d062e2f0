using Newtonsoft.Json.Linq;

/// <summary>
/// One entry of the data list of a Json*DataArray reply: the raw entity objects under "item",
/// each turned into an entity by ObjectBuilder.
/// </summary>
public class JsonItemArray
{
    public JToken[] item;
}
