using System;
using Newtonsoft.Json;

/// <summary>
/// A list of opened cities as it is kept in a JSON file (the cities opened so far, or those still to
/// be announced). The cities are stored as their wire objects, so that new City(json) rebuilds them.
/// </summary>
public class NewOpenCityEntity
{
    public JsonCityAbstract[] newOpenCities;

    /// <summary>
    /// The list as JSON text for the file.
    /// </summary>
    public string Serialize()
    {
        return JsonConvert.SerializeObject(this);
    }

    /// <summary>
    /// Replaces the list with the one in the text; empty or unreadable text leaves no list (null).
    /// </summary>
    public void Deserialize(string text)
    {
        newOpenCities = null;
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        try
        {
            NewOpenCityEntity loaded = JsonConvert.DeserializeObject<NewOpenCityEntity>(text);
            newOpenCities = loaded?.newOpenCities;
        }
        catch (JsonException e)
        {
            DgLog.Log("<color=yellow>[File Manager]</color> Open city list is unreadable: " + e.Message);
        }
    }

    /// <summary>
    /// Replaces the list with the given cities, in their order.
    /// </summary>
    public void LoadCities(City[] cities)
    {
        newOpenCities = Array.ConvertAll(cities, city => city.JsonData);
    }
}
