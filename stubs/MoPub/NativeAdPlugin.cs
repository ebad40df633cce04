// Stand-in for the game's Java native-ad plugin (net.caldeza.gogamemopubnativead.CaldeZaMopubNativeAd), which the
// Java bridge stand-in hands that class's calls to: InitNativeAd remembers the object to tell; a slot loads on a
// later frame (fails while the device network is off) and the plugin then sends that object
// "onAdBannerLoadedEvent"; IsAdsLoaded answers from the loaded slots; ShowAds shows or hides a loaded slot. Each
// step prints "[standin] ad native ...". Not the plugin.
using System;
using System.Collections.Generic;
using UnityEngine;

internal static class NativeAdPlugin
{
    internal const string JavaClass = "net.caldeza.gogamemopubnativead.CaldeZaMopubNativeAd";
    static string receiver;
    static readonly HashSet<int> loaded = new HashSet<int>();
    /// <summary>The slots on screen now.</summary>
    internal static readonly HashSet<int> Showing = new HashSet<int>();

    /// <summary>A static call on the plugin class; the answer for IsAdsLoaded, null for the others.</summary>
    internal static object CallStatic(string method, object[] args)
    {
        switch (method)
        {
            case "InitNativeAd": Init((string)args[0], (string[])args[1]); break;
            case "LoadNativeAd": Load((int)args[0]); break;
            case "IsAdsLoaded": return loaded.Contains((int)args[0]);
            case "ShowAds": Show((bool)args[0], (int)args[1]); break;
        }
        return null;
    }

    static void Init(string goName, string[] adUnitIds)
    {
        receiver = goName;
        loaded.Clear();
        Showing.Clear();
        Console.WriteLine("[standin] ad native init " + goName + " units " + string.Join(",", adUnitIds));
    }

    static void Load(int index)
    {
        Console.WriteLine("[standin] ad native load " + index);
        AdTimer.After(0f, () =>
        {
            if (!Application.NetworkOn)
            {
                Console.WriteLine("[standin] ad native " + index + " failed: no connection");
                return;
            }
            loaded.Add(index);
            Console.WriteLine("[standin] ad native " + index + " loaded");
            GameObject.Find(receiver)?.SendMessage("onAdBannerLoadedEvent", index.ToString());
        });
    }

    static void Show(bool show, int index)
    {
        if (!show)
        {
            if (Showing.Remove(index)) Console.WriteLine("[standin] ad native hide " + index);
            return;
        }
        if (!loaded.Contains(index))
        {
            Console.WriteLine("[standin] ad native show " + index + ": not loaded");
            return;
        }
        Showing.Add(index);
        Console.WriteLine("[standin] ad native show " + index);
    }
}
