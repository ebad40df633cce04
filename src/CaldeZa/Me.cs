/*
 * Holds one username string, serializable so it can be filled from JSON.
 */
using System;

namespace CaldeZa
{
    [System.Serializable]
    public class Me
    {
        public string username;
    }

}
