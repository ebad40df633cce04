// Stand-in helper for the ad SDK stand-ins (MoPub, Tapdaq, Fyber, the native-ad plugin): runs their answers on a
// later frame or after a short wait in unscaled game time, the way an SDK calls back into Unity. Not part of any SDK.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class AdTimer : MonoBehaviour
{
    static AdTimer runner;
    readonly List<(int frame, float at, Action action)> pending = new List<(int, float, Action)>();

    /// <summary>Runs the action on the main thread, no sooner than the next frame and that many seconds on.</summary>
    internal static void After(float seconds, Action action)
    {
        if (runner == null)
        {
            var go = new GameObject("[standin] ad timer");
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            runner = go.AddComponent<AdTimer>();
        }
        runner.pending.Add((Time.frameCount, Time.unscaledTime + seconds, action));
    }

    void Update()
    {
        var due = pending.FindAll(p => Time.frameCount > p.frame && Time.unscaledTime >= p.at);
        pending.RemoveAll(due.Contains);
        foreach (var p in due)
        {
            try { p.action(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }
    }
}
