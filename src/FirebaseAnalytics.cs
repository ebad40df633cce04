using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's analytics wrapper: keeps the user properties and the logged events, and prints each
/// call as "[firebase] ...".
/// </summary>
public static class FirebaseAnalytics
{
    public static bool IsInitialized { get; private set; }
    public static readonly Dictionary<string, string> Properties = new Dictionary<string, string>();
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

    public static void Init()
    {
        IsInitialized = true;
        Debug.Log("[firebase] analytics Init");
    }

    public static void SetProperty(string name, string value)
    {
        Properties[name] = value;
        Debug.Log("[firebase] SetProperty " + name + "=" + value);
    }

    /// <summary>
    /// The parameters are copied, so later changes by the caller do not alter the logged event.
    /// </summary>
    public static void LogEvent(string eventName, Dictionary<string, string> parameters)
    {
        Dictionary<string, string> copy = parameters != null ? new Dictionary<string, string>(parameters) : new Dictionary<string, string>();
        Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, copy));
        List<string> pairs = new List<string>();
        foreach (KeyValuePair<string, string> pair in copy)
        {
            pairs.Add(pair.Key + "=" + pair.Value);
        }
        Debug.Log("[firebase] LogEvent " + eventName + " {" + string.Join(", ", pairs.ToArray()) + "}");
    }
}
