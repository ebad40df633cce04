using UnityEngine;

namespace CaldeZa
{
    /// <summary>
    /// Bridge to the Java HTTPS helper: certificates added here are trusted by the app's HTTPS
    /// calls. Works only on Android.
    /// </summary>
    public static class AndroidHttpsHelper
    {
        public static void AddCertificate(string certificate)
        {
            AndroidJavaClass cls_PluginClass = new AndroidJavaClass("net.caldeza.https.AndroidHttpsHelper");
            cls_PluginClass.CallStatic("addCertificate", new object[] { certificate });
        }
    }
}
