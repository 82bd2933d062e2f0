/// <summary>
/// Means of travel between cities; the server sends the name.
/// </summary>
public enum TransportType
{
    Bus,
    Train,
    Plane,
    Car,
    Autostop
}
