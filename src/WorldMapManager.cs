/// <summary>
/// Holds the world map's shared types; CityScript and ChunkScript import it with using static.
/// </summary>
public class WorldMapManager
{
    /// <summary>
    /// City marker background: Gray travellable but not visited, Red not travellable yet, Blue
    /// visited, BlueChecked visited with every level done. CityScript.citiesBack holds the
    /// prefabs in this order.
    /// </summary>
    public enum CityBackType
    {
        Gray,
        Red,
        Blue,
        BlueChecked
    }
}
