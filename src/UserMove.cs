using System;

/// <summary>
/// The player's travel between two cities: where from and to, when it started and ends (UTC),
/// whether it has arrived, the vehicle used, and for autostop the steps still needed.
/// </summary>
public class UserMove
{
    public City FromCity { get; internal set; }
    public City ToCity { get; internal set; }
    public DateTime StartTime { get; internal set; }
    public DateTime EndTime { get; internal set; }
    public bool Arrived { get; internal set; }
    /// <summary>
    /// The vehicle of the move; its own VehicleType says which kind it is.
    /// </summary>
    public Vehicle VehicleType { get; internal set; }
    /// <summary>
    /// Null unless the move is an autostop.
    /// </summary>
    public int? AutostopSteps { get; internal set; }

    /// <summary>
    /// Readable description for the log.
    /// </summary>
    public string GetInfo()
    {
        return $"Move: {FromCity?.Name} -> {ToCity?.Name}\nVehicle: {VehicleType?.VehicleType}\n" +
            $"Start: {StartTime:u}\nEnd: {EndTime:u}\nArrived: {Arrived}\nAutostop steps: {AutostopSteps}";
    }
}
