// Stand-in for the AppsFlyer attribution SDK's Unity plugin: each tracked event and receipt validation is
// printed as "[standin] appsflyer <event> <values>". Nothing is sent. Not the SDK.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
        => Record(eventName, eventValues);

    public static void validateReceipt(string publicKey, string purchaseData, string signature, string price, string currency, Dictionary<string, string> additionalParameters)
        => Record("validateReceipt", new Dictionary<string, string> { { "price", price }, { "currency", currency }, { "purchaseData", purchaseData } });

    static void Record(string name, Dictionary<string, string> values)
    {
        Console.WriteLine("[standin] appsflyer " + name + " " + string.Join(", ", (values ?? new Dictionary<string, string>()).Select(kv => kv.Key + "=" + kv.Value)));
    }
}

/// <summary>The SDK's callback receiver component: the game only names the type.</summary>
public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
}
