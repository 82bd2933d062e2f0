// Stands in for the game server's catalogue: countries, cities, levels, vehicles, shop and bonus items, read from data.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    /// <summary>The content of data.json: start values and everything the server offers.</summary>
    public sealed class GameData
    {
        public string version;
        public StartValues start;
        public Dictionary<string, int> coinsPerStar;
        public List<CountryData> countries;
        public List<CityData> cities;
        public List<VehicleData> vehicles;
        public List<ItemData> shop;
        public List<ItemData> daily;
        public List<ItemData> quest;
        public ItemData video;
        public ItemData share;

        public static GameData Load(string path)
        {
            var options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
            GameData data = JsonSerializer.Deserialize<GameData>(File.ReadAllText(path), options);
            foreach (CityData city in data.cities)
            {
                foreach (LevelData level in city.levels)
                {
                    level.city = city.abbreviation;
                }
            }
            return data;
        }

        public CityData City(string abbr) => cities.FirstOrDefault(c => c.abbreviation == abbr);
        public CountryData Country(string abbr) => countries.FirstOrDefault(c => c.abbreviation == abbr);
        public LevelData Level(string name) => cities.SelectMany(c => c.levels).FirstOrDefault(l => l.name == name);
        public VehicleData Vehicle(string name) => vehicles.FirstOrDefault(v => v.name == name);
        public VehicleData VehicleOfType(string type) => vehicles.First(v => v.type == type);
    }

    public sealed class StartValues
    {
        public int energy, softCoin, hardCoin, energyCap, carHours, autostopSteps;
    }

    public sealed class CountryData
    {
        public string name, abbreviation;
    }

    public sealed class CityData
    {
        public string name, abbreviation, description, country;
        public float x, y;
        public int needStars;
        public List<LevelData> levels;
    }

    /// <summary>A puzzle: x columns by y rows; for SWITCH and SLIDE minSteps is also the number of shuffle moves.</summary>
    public sealed class LevelData
    {
        public string name, display, description, type, complexity, city;
        public string[] facts;
        public int maxSteps, minSteps, continueCost, continueSteps, x, y;
    }

    /// <summary>A way to travel: time and price of a trip grow with the distance; the car's price is its purchase price in gems.</summary>
    public sealed class VehicleData
    {
        public string name, type;
        public double seconds, secondsPerUnit;
        public int price, pricePerUnit;
    }

    /// <summary>A shop item (price in currency) or a bonus item (value of resource).</summary>
    public sealed class ItemData
    {
        public string name, resource, currency;
        public int value, price;
    }
}
