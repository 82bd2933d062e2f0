/// <summary>
/// Scenes of the game; GameManagersScript.scenes maps each to its scene name.
/// </summary>
public enum Scenes
{
    WorldMap,
    Album,
    GameLevel,
    Map = WorldMap
}
