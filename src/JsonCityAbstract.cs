using Newtonsoft.Json.Linq;

/// <summary>
/// A city as the server sends it and as the open-city files store it. Field names are those of the
/// wire object; the country and the coordinates ({x, y}) stay raw JSON and are read by the City
/// built from this object.
/// </summary>
public class JsonCityAbstract
{
    public string name;
    public string abbreviation;
    public string description;
    public JToken country;
    public JToken coordinates;
    public int userLevelCount;
    public int maxLevelCount;
    public int userStarsCount;
    public int maxStarsCount;
    public int needStars;
    public bool? canMove;
    public bool? was;
    public BestUser bestUser;
}
