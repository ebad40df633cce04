/*
 * Turns each analytics call into a single Unity log line, and LogEvent flattens its parameters
 * into one list inside braces.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's analytics wrapper: prints each call as "[firebase] ...".
/// </summary>
public static class FirebaseAnalytics
{
    public static void Init()
    {
        Debug.Log("[firebase] analytics Init");
    }

    public static void SetProperty(string name, string value)
    {
        Debug.Log("[firebase] SetProperty " + name + "=" + value);
    }

    public static void LogEvent(string eventName, Dictionary<string, string> parameters)
    {
        List<string> pairs = new List<string>();
        // A null map gives no pairs, so the event still logs, with "{}".
        if (parameters != null)
        {
            foreach (KeyValuePair<string, string> pair in parameters)
            {
                pairs.Add(pair.Key + "=" + pair.Value);
            }
        }
        // For example, eventName "win" with level=3 and mode=hard logs "[firebase] LogEvent win
        // {level=3, mode=hard}", with the pairs in the dictionary's enumeration order.
        Debug.Log("[firebase] LogEvent " + eventName + " {" + string.Join(", ", pairs.ToArray()) + "}");
    }
}
