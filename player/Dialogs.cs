// The start's data for the dialog prefabs: what a dialog's prefab holds that the filling rule cannot guess.
using System.Reflection;
using UnityEngine;

namespace Player
{
    public static partial class GameHost
    {
        /// <summary>A dialog prefab's field the rule cannot guess (null: use the rule).</summary>
        static object DialogField(Component owner, FieldInfo field)
        {
            return null;
        }

        /// <summary>Settings a dialog prefab holds beyond its fields' objects.</summary>
        static void DialogMade(GameObject asset)
        {
        }
    }
}
