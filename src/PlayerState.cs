/// <summary>
/// Whether the player's marker on the world map stands in a city or travels.
/// </summary>
public enum PlayerState
{
    Stay,
    Move
}
