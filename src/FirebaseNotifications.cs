using UnityEngine;

/// <summary>
/// The game's push wrapper: gives the device token and prints each call as "[firebase] ...".
/// </summary>
public static class FirebaseNotifications
{
    public static string Token = "local-fcm-token";

    public static string GetToken()
    {
        Debug.Log("[firebase] GetToken " + Token);
        return Token;
    }

    public static void SubscribeToTopic(string topic)
    {
        Debug.Log("[firebase] SubscribeToTopic " + topic);
    }

    public static void UnsubscribeToTopic(string topic)
    {
        Debug.Log("[firebase] UnsubscribeToTopic " + topic);
    }

    public static void TogglePushNotificationStatus(bool isEnabled)
    {
        Debug.Log("[firebase] TogglePushNotificationStatus " + isEnabled);
    }
}
