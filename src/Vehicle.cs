using System;

/// <summary>
/// A means of travel offered by the server: its name, kind, picture and price, how long a move
/// with it takes, and for an owned car when the ownership ends.
/// </summary>
public class Vehicle
{
    public string Name { get; internal set; }
    public TransportType VehicleType { get; internal set; }
    public string Image { get; internal set; }
    public int Price { get; internal set; }
    /// <summary>
    /// Length of a move with this vehicle, in seconds.
    /// </summary>
    public int TimeInMove { get; internal set; }
    /// <summary>
    /// UTC end of ownership; the default DateTime when the vehicle is not owned.
    /// </summary>
    public DateTime ExpiryTime { get; internal set; }

    /// <summary>
    /// Readable description for the log.
    /// </summary>
    public string GetInfo()
    {
        string expiry = ExpiryTime != new DateTime() ? ExpiryTime.ToString("u") : "none";
        return $"Vehicle: {Name}\nType: {VehicleType}\nPrice: {Price}\nTime in move: {TimeInMove} s\nExpiry: {expiry}";
    }
}
