using System;
using System.IO;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>A fresh device for each test: its own data folder, optionally the backend stand-in, then the game's start.</summary>
    public static class World
    {
        static GameServer.Server server;

        /// <summary>A new empty persistentDataPath (or the given one: that device started again), PlayerPrefs read from it.</summary>
        public static string NewDevice(string dir = null)
        {
            Engine.Reset();   // the old device's game ends first, so its last writes stay on it
            dir = dir ?? Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA", dir);
            PlayerPrefs.Reload();
            Application.NetworkOn = true;
            // A new process: the game's own singletons that keep the old device's folders start empty.
            foreach (var type in new[] { typeof(GameSave), typeof(ControllerConfig) })
                type.GetField("mInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            // ... and the ad SDKs' static callbacks hold none of the old device's handlers.
            foreach (var type in new[] { typeof(MoPubManager), typeof(Tapdaq.TDCallbacks), typeof(FyberPlugin.FyberCallback) })
                foreach (var f in type.GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static))
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
            NativeAdPlugin.Showing.Clear();     // no native banner on screen before the new game shows one
            Facebook.Unity.FB.LogOut();         // nor a Facebook log-in of the old device
            return dir;
        }

        /// <summary>The backend stand-in on a free local port; every request of the game goes there.</summary>
        public static GameServer.Server Server()
        {
            if (server == null)
            {
                server = new GameServer.Server();
                Environment.SetEnvironmentVariable("GAME_SERVER", server.Start(0));
            }
            return server;
        }

        /// <summary>A new device with the game started as the player starts it (first scene loaded, one frame run).</summary>
        public static void Boot(bool withServer = true, string dir = null)
        {
            if (withServer) Server();
            NewDevice(dir);
            Player.GameHost.Boot();
        }

        /// <summary>Runs frames until the condition holds; fails the test after the timeout.</summary>
        public static void RunUntil(Func<bool> done, float seconds = 10f, string what = "condition")
        {
            if (!Engine.RunUntil(done, seconds)) throw new TimeoutException("timed out waiting for " + what + "\n" + Player.GameHost.Screen());
        }
    }
}
