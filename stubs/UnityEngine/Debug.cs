// Stand-in for Unity's Debug log: each call prints one line to standard output (Log plain, warnings
// and errors with a prefix). Console.WriteLine is thread-safe. Not Unity itself.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(Text(message));
        public static void LogWarning(object message) => Console.WriteLine("[warning] " + Text(message));
        public static void LogError(object message) => Console.WriteLine("[error] " + Text(message));
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(CultureInfo.InvariantCulture, format, args));
        /// <summary>The exception's type and message, and where it was thrown, on one line.</summary>
        public static void LogException(Exception exception)
        {
            if (exception == null) { Console.WriteLine("[exception] null"); return; }
            var where = exception.StackTrace?.Split('\n')[0].Trim();
            Console.WriteLine("[exception] " + exception.GetType().Name + ": " + OneLine(exception.Message) + (string.IsNullOrEmpty(where) ? "" : " (" + where + ")"));
        }

        static string Text(object message) => OneLine(message == null ? "Null" : Convert.ToString(message, CultureInfo.InvariantCulture));
        static string OneLine(string s) => s.Replace("\r", "").Replace("\n", "\\n");
    }
}
