// Stand-in for the unity-webview plugin's WebViewObject component: no page is drawn; it prints the URL it
// would open ("[standin] webview <what> <url>"), keeps a back/forward history and reports the page loaded
// on the next frame (an http(s) page reports an error instead while the device network is off). Not the plugin.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    Action<string> onError, onLoaded;
    readonly List<string> history = new List<string>();
    int current = -1;

    string Url => current >= 0 ? history[current] : "";

    public void Init(Action<string> cb, bool transparent, string ua, Action<string> err, Action<string> ld, bool enableWKWebView)
    {
        onError = err;
        onLoaded = ld;
    }

    public void LoadURL(string url)
    {
        history.RemoveRange(current + 1, history.Count - current - 1);
        history.Add(url);
        current = history.Count - 1;
        Open("load");
    }

    public bool CanGoBack() => current > 0;
    public bool CanGoForward() => current < history.Count - 1;

    public void GoBack()
    {
        if (!CanGoBack()) return;
        current--;
        Open("back");
    }

    public void GoForward()
    {
        if (!CanGoForward()) return;
        current++;
        Open("forward");
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
    }

    public void SetVisibility(bool visible)
    {
        Console.WriteLine("[standin] webview " + (visible ? "show " : "hide ") + Url);
    }

    void Open(string what)
    {
        var url = Url;
        Console.WriteLine("[standin] webview " + what + " " + url);
        Engine.Post(() =>
        {
            if (this == null) return;
            bool offline = url.StartsWith("http", StringComparison.OrdinalIgnoreCase) && !Application.NetworkOn;
            if (offline) onError?.Invoke("net::ERR_INTERNET_DISCONNECTED " + url);
            else onLoaded?.Invoke(url);
        });
    }
}
