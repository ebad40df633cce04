// Stand-in for Unity's Application, Screen and Handheld on an Android device: paths from
// GAME_DATA, the player's network switch, and printed lines for what a device would do. Not Unity itself.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, tvOS = 31 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Dutch = 9, English = 10, French = 14, German = 15, Italian = 21, Spanish = 34, Unknown = 42 }
    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

    public static class Application
    {
        static volatile bool networkOn = true;
        static volatile bool quitRequested;

        /// <summary>The device's network switch (the player's `net on` / `net off`).</summary>
        internal static bool NetworkOn { get => networkOn; set => networkOn = value; }
        /// <summary>Set by Quit(): the player ends after the current command.</summary>
        internal static bool QuitRequested { get => quitRequested; set => quitRequested = value; }

        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string version => "1.0";
        public static string bundleIdentifier => "com.example.game";
        public static string productName => "Console Classic";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability =>
            NetworkOn ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        /// <summary>The folder in the env var GAME_DATA, else ./userdata; a full path, created on demand.</summary>
        public static string persistentDataPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("GAME_DATA");
                dir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "userdata" : dir);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static void OpenURL(string url) => Console.WriteLine("[standin] open url " + url);
        public static void Quit()
        {
            Console.WriteLine("[standin] quit");
            QuitRequested = true;
        }
        public static AsyncOperation LoadLevelAsync(string name) => Engine.QueueLoad(Engine.SceneIndex(name), true);
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
        public static float dpi => 320f;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class Handheld
    {
        /// <summary>A device plays the movie over the game; here it is only printed, and returns at once.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            Console.WriteLine("[standin] video " + path);
            return true;
        }
    }
}
