// Stand-in for the mobile analytics SDK (AppMetrica): events and their data are logged to standard error.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AppMetrica
{
    public static AppMetrica Instance { get; } = new AppMetrica();

    public void ReportEvent(string message, Dictionary<string, object> parameters)
    {
        Console.Error.WriteLine("[Metrics stand-in] " + message + " " + Format(parameters));
    }

    /// <summary>
    /// Writes nested dictionaries as {key: value, ...}.
    /// </summary>
    private static string Format(object value)
    {
        if (value is IDictionary dictionary)
        {
            IEnumerable<string> pairs = dictionary.Keys.Cast<object>().Select(key => key + ": " + Format(dictionary[key]));
            return "{" + string.Join(", ", pairs) + "}";
        }
        return value == null ? "null" : value.ToString();
    }
}
