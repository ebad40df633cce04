/*
 * Opens a URL by calling the static ShowCustomTab method of an Android Java class, whose handle is
 * created on first use and kept in a static field.
 */
using UnityEngine;

public class PhoenixWebview : MonoBehaviour {
    static AndroidJavaClass jc;

    public static void ShowWebPage(string url) {
        if (jc == null) {
            Initialise();
        }
        jc.CallStatic("ShowCustomTab", url);
    }

    static void Initialise() {
        jc = new AndroidJavaClass("net.caldeza.customtab.ChromeCustomTabs");
    }
}
