/*
 * Each public Build method reads one JSON element of a server reply into one entity, field by
 * field, through the private helpers, which turn an absent or JSON-null field into 0, false, null
 * or no date. Nested objects go through the other builders: BuildUserMove calls BuildCity and
 * BuildVehicle, and BuildGameSession calls BuildLevel. A few parts are handed whole to Json.NET's
 * ToObject instead. No state is kept between calls, so the builders can run in any order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Turns the raw JSON objects of server replies into entities. Field names are the camelCase of the
/// entity members, dates ISO-8601 UTC, enums their names. A missing or null field gives the member's
/// default (null for the nullable ones).
/// </summary>
public static class ObjectBuilder
{
    /// <summary>
    /// Reads the "time" field of a time reply element as UTC.
    /// </summary>
    public static DateTime BuildDateTime(JToken element)
    {
        // Unlike the other dates, which fall back to a default DateTime, a missing or null server
        // time throws a FormatException.
        return ReadDate(element["time"]) ?? throw new FormatException("The server time is missing.");
    }

    public static City BuildCity(JToken element)
    {
        return new City(element.ToObject<JsonCityAbstract>());
    }

    public static Country BuildCountry(JToken element)
    {
        return new Country
        {
            Name = (string)element["name"],
            Abbreviation = (string)element["abbreviation"],
            Flag = (string)element["flag"],
            FlagMD5 = (string)element["flagMD5"]
        };
    }

    public static User BuildUser(JToken element)
    {
        JToken progress = element["progress"];
        return new User
        {
            Name = (string)element["name"],
            Image = (string)element["image"],
            ImageHash = (string)element["imageHash"],
            Energy = ReadInt(element["energy"]),
            SoftCoin = ReadInt(element["softCoin"]),
            HardCoin = ReadInt(element["hardCoin"]),
            TutorialStep = ReadInt(element["tutorialStep"]),
            IsTutorialCompleted = ReadBool(element["isTutorialCompleted"]),
            InCity = ReadBool(element["inCity"]),
            InMove = ReadBool(element["inMove"]),
            InGame = ReadBool(element["inGame"]),
            DailyBonus = ReadBool(element["dailyBonus"]),
            Progress = IsPresent(progress) ? progress.ToObject<UserProgress>() : null
        };
    }

    public static UserMove BuildUserMove(JToken element)
    {
        JToken fromCity = element["fromCity"];
        JToken toCity = element["toCity"];
        JToken vehicle = element["vehicle"];
        // A nested city or vehicle that is absent or JSON null leaves its member null without
        // calling its builder; AutostopSteps uses a nullable cast, so a missing count stays null
        // where ReadInt would give 0.
        return new UserMove
        {
            FromCity = IsPresent(fromCity) ? BuildCity(fromCity) : null,
            ToCity = IsPresent(toCity) ? BuildCity(toCity) : null,
            StartTime = ReadDate(element["startTime"]) ?? new DateTime(),
            EndTime = ReadDate(element["endTime"]) ?? new DateTime(),
            Arrived = ReadBool(element["arrived"]),
            VehicleType = IsPresent(vehicle) ? BuildVehicle(vehicle) : null,
            AutostopSteps = (int?)element["autostopSteps"]
        };
    }

    public static GameSession BuildGameSession(JToken element)
    {
        JToken level = element["level"];
        JToken result = element["result"];
        // TimeInGame counts whole seconds, so a timeInGame of 90 gives one minute thirty; IsFirst
        // keeps null when the field is missing, unlike IsContinued, which reads it as false.
        return new GameSession
        {
            Steps = ReadInt(element["steps"]),
            StartTime = ReadDate(element["startTime"]) ?? new DateTime(),
            TimeInGame = TimeSpan.FromSeconds(ReadInt(element["timeInGame"])),
            IsFirst = (bool?)element["isFirst"],
            IsContinued = ReadBool(element["isContinued"]),
            RelatedLevel = IsPresent(level) ? BuildLevel(level) : null,
            Result = IsPresent(result) ? result.ToObject<GameSessionResult>() : null
        };
    }

    public static UserTop BuildUserTop(JToken element)
    {
        return new UserTop
        {
            Name = (string)element["name"],
            Rate = ReadInt(element["rate"])
        };
    }

    public static BonusItem BuildBonusItem(JToken element)
    {
        return new BonusItem
        {
            Name = (string)element["name"],
            Image = (string)element["image"],
            Value = ReadInt(element["value"]),
            Prize = ReadBool(element["prize"])
        };
    }

    public static Vehicle BuildVehicle(JToken element)
    {
        TransportType? type = ReadEnum<TransportType>(element["type"]);
        // An unknown or missing type name is logged and then falls back to the enum's default, its
        // first member Bus, so the vehicle is still built.
        if (!type.HasValue)
        {
            DgLog.Log($"<color=red>[Entity]</color> Unknown vehicle type: {element["type"]}");
        }
        return new Vehicle
        {
            Name = (string)element["name"],
            VehicleType = type.GetValueOrDefault(),
            Image = (string)element["image"],
            Price = ReadInt(element["price"]),
            TimeInMove = ReadInt(element["timeInMove"]),
            ExpiryTime = ReadDate(element["expiryTime"]) ?? new DateTime()
        };
    }

    /// <summary>
    /// An unknown type or complexity is kept as unknown, so that Level.IsValid() rejects the level.
    /// </summary>
    public static Level BuildLevel(JToken element)
    {
        JToken ratio = element["ratio"];
        JToken bestUser = element["bestUser"];
        JToken facts = element["facts"];
        // Collects the images; an element whose type is missing or names no ImageEntityType is
        // skipped, and a missing list gives an empty array rather than null.
        List<LevelImage> images = new List<LevelImage>();
        JToken imageArray = element["images"];
        if (IsPresent(imageArray))
        {
            foreach (JToken image in imageArray)
            {
                ImageEntityType? imageType = ReadEnum<ImageEntityType>(image["type"]);
                if (imageType.HasValue)
                {
                    images.Add(new LevelImage(imageType.Value, (string)image["url"], (string)image["hash"]));
                }
            }
        }

        // Type and complexity are passed as nullable values; ratio becomes a Vector2 from its x
        // and y fields only when the ratio object is present.
        return new Level(
            (string)element["name"],
            (string)element["display"],
            (string)element["description"],
            IsPresent(facts) ? facts.ToObject<string[]>() : null,
            ReadEnum<LevelType>(element["type"]),
            ReadEnum<LevelComplexity>(element["complexity"]),
            ReadInt(element["maxSteps"]),
            ReadInt(element["minSteps"]),
            ReadInt(element["continueCost"]),
            ReadInt(element["continueSteps"]),
            IsPresent(ratio) ? new Vector2((float)ratio["x"], (float)ratio["y"]) : (Vector2?)null,
            IsPresent(bestUser) ? bestUser.ToObject<BestUser>() : null,
            images.ToArray());
    }

    public static StoreItem BuildStoreItem(JToken element)
    {
        // A resource or currency name that is missing or unknown falls back to the enum's default
        // value, which for ResourceType is Life.
        return new StoreItem
        {
            Name = (string)element["name"],
            Image = (string)element["image"],
            Value = ReadInt(element["value"]),
            Price = ReadInt(element["price"]),
            Resource = ReadEnum<ResourceType>(element["resource"]).GetValueOrDefault(),
            Currency = ReadEnum<CurrencyType>(element["currency"]).GetValueOrDefault()
        };
    }

    public static Purchase BuildPurchase(JToken element)
    {
        return new Purchase
        {
            Name = (string)element["name"],
            Cost = ReadInt(element["cost"])
        };
    }

    /// <summary>
    /// True when the field is there and not JSON null.
    /// </summary>
    private static bool IsPresent(JToken token)
    {
        // The indexer gives a C# null for an absent field, while a field sent as null is a token
        // of type Null; both count as not present.
        return token != null && token.Type != JTokenType.Null;
    }

    private static int ReadInt(JToken token)
    {
        // Absent and null both read as 0, so a field the server sent as 0 cannot be told from a
        // missing one.
        return IsPresent(token) ? (int)token : 0;
    }

    private static bool ReadBool(JToken token)
    {
        return IsPresent(token) && (bool)token;
    }

    /// <summary>
    /// The enum value of the given name, or null when the field is missing or names no value.
    /// </summary>
    private static T? ReadEnum<T>(JToken token) where T : struct, Enum
    {
        T value;
        // TryParse is case-sensitive, so "bus" never matches Bus, and it also accepts numeric
        // text, so "7" parses to value 7; IsDefined then rejects any value that no member has.
        if (IsPresent(token) && Enum.TryParse((string)token, false, out value) && Enum.IsDefined(typeof(T), value))
        {
            return value;
        }
        return null;
    }

    /// <summary>
    /// Reads an ISO-8601 date as UTC; a date without a zone is taken as UTC. Null when missing.
    /// </summary>
    private static DateTime? ReadDate(JToken token)
    {
        if (!IsPresent(token))
        {
            return null;
        }
        // Json.NET may already have parsed the text into a Date token; a local time is converted
        // to UTC, while a UTC or zoneless one only gets its kind set, so 12:00 stays 12:00.
        if (token.Type == JTokenType.Date)
        {
            DateTime date = (DateTime)token;
            return date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : DateTime.SpecifyKind(date, DateTimeKind.Utc);
        }
        // For text, AssumeUniversal reads a zoneless time as UTC and AdjustToUniversal shifts an
        // offset one, so 10:00+03:00 becomes 07:00 UTC; text that is no date throws a
        // FormatException.
        return DateTime.Parse((string)token, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
    }
}
