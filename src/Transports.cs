/*
 * Maps each of five transport types to a string identifier, filled once by the static constructor
 * on first use of the class.
 */
using System.Collections.Generic;
public static class Transports
{
    public static Dictionary<TransportType, string> TransportDictionaryType;

    static Transports()
    {
        // Looking up a type that is not added here through the indexer raises
        // KeyNotFoundException.
        TransportDictionaryType = new Dictionary<TransportType, string>();
        TransportDictionaryType.Add(TransportType.Bus, "ticket_bus");
        TransportDictionaryType.Add(TransportType.Train, "ticket_train");
        TransportDictionaryType.Add(TransportType.Plane, "ticket_plain");
        TransportDictionaryType.Add(TransportType.Car, "car");
        TransportDictionaryType.Add(TransportType.Autostop, "bus_autostop");
    }
}
