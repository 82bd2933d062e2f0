using UnityEngine;

/// <summary>
/// A city of the world map as the server describes it for the current player: where it lies, how
/// many of its levels and stars the player has, how many stars open it, whether the player can
/// travel there and has been there, and its best player.
/// </summary>
public class City
{
    public string Name { get; }
    public string Abbreviation { get; }
    public string Description { get; }
    public Country RelatedCountry { get; }
    /// <summary>
    /// Position of the city's marker on the world map.
    /// </summary>
    public Vector2 Coordinates { get; }
    public int UserLevelCount { get; }
    public int MaxLevelCount { get; }
    public int UserStarsCount { get; }
    public int MaxStarsCount { get; }
    /// <summary>
    /// Stars the player needs in total for the city to open.
    /// </summary>
    public int NeedStars { get; }
    public bool? CanMove { get; }
    public bool? Was { get; }
    public BestUser RelatedBestUser { get; }
    /// <summary>
    /// Stars still missing to open the city, counted from the player's stars when this entity was
    /// built (NeedStars when no progress was known). CityPlacement compares an old entity's value with
    /// the current stars to find the cities opened since.
    /// </summary>
    public int CurrentStartsToShow { get; }
    /// <summary>
    /// The wire object this city was built from; NewOpenCityEntity stores it.
    /// </summary>
    public JsonCityAbstract JsonData { get; }

    public City(JsonCityAbstract json)
    {
        JsonData = json;
        Name = json.name;
        Abbreviation = json.abbreviation;
        Description = json.description;
        if (json.country != null && json.country.HasValues)
        {
            RelatedCountry = ObjectBuilder.BuildCountry(json.country);
        }
        if (json.coordinates != null && json.coordinates.HasValues)
        {
            Coordinates = new Vector2((float)json.coordinates["x"], (float)json.coordinates["y"]);
        }
        UserLevelCount = json.userLevelCount;
        MaxLevelCount = json.maxLevelCount;
        UserStarsCount = json.userStarsCount;
        MaxStarsCount = json.maxStarsCount;
        NeedStars = json.needStars;
        CanMove = json.canMove;
        Was = json.was;
        RelatedBestUser = json.bestUser;

        int? userStars = ServerInteractionScript.CurrentUser?.Progress?.stars;
        CurrentStartsToShow = userStars.HasValue ? NeedStars - userStars.Value : NeedStars;
    }

    /// <summary>
    /// Short description for the log.
    /// </summary>
    public string GetInfo()
    {
        return $"City: {Name} ({Abbreviation})\nCountry: {RelatedCountry?.Name}\nCoordinates: {Coordinates.x}, {Coordinates.y}\nCan move: {CanMove}\nWas: {Was}";
    }

    /// <summary>
    /// Full description for the log: the short one with the description, counts and best player.
    /// </summary>
    public string GetFullInfo()
    {
        string bestUser = RelatedBestUser != null ? RelatedBestUser.name : "none";
        return $"{GetInfo()}\nDescription: {Description}\nLevels: {UserLevelCount}/{MaxLevelCount}\nStars: {UserStarsCount}/{MaxStarsCount}\nNeed stars: {NeedStars}\nBest user: {bestUser}";
    }
}
