using UnityEngine;

namespace MyClasses
{
    /// <summary>
    /// Tagged debug log with one global switch. Off by default; EnableDebugLog turns it on.
    /// </summary>
    public static class MyLogger
    {
        public static bool ENABLE_LOG = false;

        /// <summary>
        /// Writes "[tag] message" to the debug log, only while ENABLE_LOG is on.
        /// </summary>
        public static void Log(string tag, string message)
        {
            if (ENABLE_LOG)
            {
                Debug.Log("[" + tag + "] " + message);
            }
        }
    }
}
