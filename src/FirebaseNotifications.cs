using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's push wrapper: keeps the subscribed topics and whether push is on, and prints each
/// call as "[firebase] ...".
/// </summary>
public static class FirebaseNotifications
{
    public static string Token = "local-fcm-token";
    public static bool IsPushNotificationEnabled = true;
    public static readonly HashSet<string> Topics = new HashSet<string>();

    public static string GetToken()
    {
        Debug.Log("[firebase] GetToken " + Token);
        return Token;
    }

    public static void SubscribeToTopic(string topic)
    {
        Topics.Add(topic);
        Debug.Log("[firebase] SubscribeToTopic " + topic);
    }

    public static void UnsubscribeToTopic(string topic)
    {
        Topics.Remove(topic);
        Debug.Log("[firebase] UnsubscribeToTopic " + topic);
    }

    public static void TogglePushNotificationStatus(bool isEnabled)
    {
        IsPushNotificationEnabled = isEnabled;
        Debug.Log("[firebase] TogglePushNotificationStatus " + isEnabled);
    }
}
