/// <summary>
/// Icon shown for the player's marker on the world map.
/// </summary>
public enum PlayerIcon
{
    Stay,
    Bus,
    Train,
    Plane,
    Car,
    Autostop
}
