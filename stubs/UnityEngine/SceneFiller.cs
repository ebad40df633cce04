// Stand-in for Unity's scene and prefab data: fills the serialized fields a scene would have set,
// by the rule in DESIGN.md ("Scenes: the stand-in of scene data"). Not Unity itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class SceneFiller
    {
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<(Type, string), GameObject> prefabs = new Dictionary<(Type, string), GameObject>();
        static readonly HashSet<Component> filled = new HashSet<Component>();

        /// <summary>The start's own answer for a field the rule cannot guess (null: use the rule).</summary>
        public static Func<Component, FieldInfo, object> Preset;
        /// <summary>What Preset answers for a field the scene leaves empty.</summary>
        public static readonly object LeaveEmpty = new object();

        internal static void Reset() { prefabs.Clear(); filled.Clear(); }

        /// <summary>Fills every component of the object and its children, once each.</summary>
        public static void Fill(GameObject go)
        {
            var list = new List<Component>();
            Engine.Walk(go.transform, t => true, t => list.AddRange(t.gameObject.components));
            foreach (var c in list) Fill(c, 0);
        }

        static void Fill(Component c, int depth)
        {
            if (c.destroyed || !filled.Add(c) || IsEngine(c.GetType()) || depth > 6) return;
            for (var t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                    if (Engine.IsSerialized(f) && f.GetValue(c) == null && !(f.IsDefined(typeof(Zenject.InjectAttributeBase), true) && Zenject.ProjectContext.Container?.Binds(f.FieldType) == true))
                    {
                        var v = Preset?.Invoke(c, f) ?? Make(c, f.FieldType, f.Name, depth);
                        if (v != LeaveEmpty) f.SetValue(c, v);
                    }
        }

        static object Make(Component owner, Type type, string field, int depth)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType && !type.IsAbstract) return Activator.CreateInstance(type);
            // Unity leaves a GameObject or component reference null when the scene assigns none;
            // here it gets one of three things: a component already on the object or its root, a
            // prefab shared by each owner type and field name, or a new child.
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract || type.IsInterface)
                    return owner.gameObject.GetComponent(type) ?? owner.transform.root.gameObject.GetComponent(type);
                var lower = field.ToLowerInvariant();
                if (lower.Contains("prefab") || lower.Contains("template") || IsDialog(type))
                    return Prefab(owner.GetType(), field, type, depth);
                if (type == typeof(GameObject)) return Child(owner, field, null, depth).gameObject;
                var mine = owner.gameObject.GetComponent(type) ?? owner.transform.root.gameObject.GetComponent(type);
                if (mine != null) return mine;
                if (type == typeof(Transform) || type == typeof(RectTransform)) return Child(owner, field, null, depth).transform;
                return Child(owner, field, type, depth).GetComponent(type);
            }
            // Other asset references, which Unity also leaves null when unassigned, get a new
            // instance named after the field.
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (type.IsAbstract) return null;
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = field;
                return asset;
            }
            if (type.IsClass && type.IsSerializable && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(AnyInstance, null, Type.EmptyTypes, null) != null)
            {
                var o = Activator.CreateInstance(type, true);
                foreach (var f in type.GetFields(AnyInstance))
                    if (Engine.IsSerialized(f) && f.GetValue(o) == null && f.FieldType != type)
                        f.SetValue(o, Make(owner, f.FieldType, f.Name, depth + 1));
                return o;
            }
            return null;
        }

        static bool IsEngine(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
        static bool IsDialog(Type t)
        {
            for (var b = t; b != null; b = b.BaseType) if (b.Name == "BaseGameScene") return true;
            return false;
        }

        static GameObject Child(Component owner, string field, Type type, int depth)
        {
            var go = new GameObject(field, false, typeof(RectTransform));
            go.transform.SetParent(owner.transform, false);
            if (type != null)
            {
                var c = go.AddComponent(type);
                Fill(c, depth + 1);
            }
            return go;
        }

        static object Prefab(Type ownerType, string field, Type type, int depth)
        {
            if (!prefabs.TryGetValue((ownerType, field), out var asset))
            {
                asset = Engine.MakePrefab(type == typeof(GameObject) ? field : type.Name);
                prefabs[(ownerType, field)] = asset;
                if (type != typeof(GameObject) && type != typeof(Transform) && type != typeof(RectTransform))
                {
                    var c = asset.AddComponent(type);
                    Fill(c, depth + 1);
                }
            }
            if (type == typeof(GameObject)) return asset;
            return asset.GetComponent(type);
        }
    }
}
