// Stand-in for Unity's JsonUtility: Unity's rules (public and [SerializeField] fields, nested
// [Serializable] classes, arrays and lists, enums as numbers; properties and dictionaries ignored),
// read with System.Text.Json by reflection over the fields. Not Unity itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        const int MaxDepth = 10;

        /// <summary>A new T with the fields the JSON names; nested serializable objects and lists are never null, as in Unity.</summary>
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type.IsAbstract || type.IsPrimitive || type == typeof(string) || typeof(IEnumerable).IsAssignableFrom(type) || typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
            catch (JsonException ex) { throw new ArgumentException("JSON parse error: " + ex.Message); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                var obj = New(type);
                ReadInto(obj, doc.RootElement, 0);
                return obj;
            }
        }

        // ---------- which fields ----------
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                    if (!f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Supported(f.FieldType, true))
                        yield return f;
        }
        static bool IsSerializableClass(Type t) =>
            (t.IsClass || (t.IsValueType && !t.IsPrimitive && !t.IsEnum)) && t.IsSerializable && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
            && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !typeof(IEnumerable).IsAssignableFrom(t) && t.Namespace != "System";
        static Type ElementType(Type t) =>
            t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        static bool Supported(Type t, bool allowList)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            var e = ElementType(t);
            if (e != null) return allowList && Supported(e, false);
            return IsSerializableClass(t);
        }
        static object New(Type t) => t.IsValueType ? Activator.CreateInstance(t)
            : t.GetConstructor(AnyInstance, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        // ---------- reading ----------
        static void ReadInto(object obj, JsonElement json, int depth)
        {
            var fields = Fields(obj.GetType()).ToList();
            if (json.ValueKind == JsonValueKind.Object)
                foreach (var p in json.EnumerateObject())
                {
                    var f = fields.FirstOrDefault(x => x.Name == p.Name);
                    if (f == null) continue;
                    var have = f.GetValue(obj);
                    if (TryRead(p.Value, f.FieldType, have, depth + 1, out var v)) f.SetValue(obj, v);
                }
            if (depth < MaxDepth)
                foreach (var f in fields)
                    if (f.GetValue(obj) == null && f.FieldType != typeof(string))
                    {
                        var e = ElementType(f.FieldType);
                        object made = f.FieldType.IsArray ? Array.CreateInstance(e, 0) : New(f.FieldType);
                        if (e == null) ReadInto(made, default(JsonElement), depth + 1);
                        f.SetValue(obj, made);
                    }
        }
        static bool TryRead(JsonElement j, Type t, object have, int depth, out object value)
        {
            value = null;
            switch (j.ValueKind)
            {
                case JsonValueKind.Null:
                    return t == typeof(string);
                case JsonValueKind.String when t == typeof(string):
                    value = j.GetString(); return true;
                case JsonValueKind.Number when t == typeof(string):
                case JsonValueKind.True when t == typeof(string):
                case JsonValueKind.False when t == typeof(string):
                    value = j.GetRawText(); return true;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    if (t == typeof(bool)) { value = j.GetBoolean(); return true; }
                    if (t.IsPrimitive || t.IsEnum) { value = Number(j.GetBoolean() ? 1m : 0m, t); return true; }
                    return false;
                case JsonValueKind.Number:
                    if (t == typeof(bool)) { value = j.GetDecimal() != 0; return true; }
                    if (t == typeof(float)) { value = (float)j.GetDouble(); return true; }
                    if (t == typeof(double)) { value = j.GetDouble(); return true; }
                    if (t.IsPrimitive || t.IsEnum || t == typeof(decimal))
                    {
                        try { value = Number(j.TryGetDecimal(out var d) ? d : (decimal)j.GetDouble(), t); return true; }
                        catch (OverflowException) { return false; }
                    }
                    return false;
                case JsonValueKind.String:
                    if (t == typeof(char)) { var s = j.GetString(); value = s.Length > 0 ? s[0] : '\0'; return true; }
                    if ((t.IsPrimitive || t.IsEnum || t == typeof(decimal)) && decimal.TryParse(j.GetString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var n))
                    {
                        try { value = Number(n, t); return true; } catch (OverflowException) { return false; }
                    }
                    return false;
                case JsonValueKind.Array:
                    var e = ElementType(t);
                    if (e == null) return false;
                    var items = new List<object>();
                    foreach (var x in j.EnumerateArray())
                        items.Add(TryRead(x, e, null, depth, out var xv) ? xv : (e.IsValueType ? Activator.CreateInstance(e) : e == typeof(string) ? null : New(e)));
                    if (t.IsArray)
                    {
                        var arr = Array.CreateInstance(e, items.Count);
                        for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                        value = arr;
                    }
                    else
                    {
                        var list = (IList)Activator.CreateInstance(t);
                        foreach (var x in items) list.Add(x);
                        value = list;
                    }
                    return true;
                case JsonValueKind.Object:
                    if (ElementType(t) != null || t.IsPrimitive || t.IsEnum || t == typeof(string)) return false;
                    var target = have ?? New(t);
                    ReadInto(target, j, depth);
                    value = target;
                    return true;
            }
            return false;
        }
        static object Number(decimal d, Type t)
        {
            if (t.IsEnum) return Enum.ToObject(t, (long)Math.Truncate(d));
            if (t == typeof(decimal)) return d;
            if (t == typeof(char)) return (char)d;
            return Convert.ChangeType(Math.Truncate(d), t, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
