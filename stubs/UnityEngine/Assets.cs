// Stand-in for Unity's asset types (TextAsset, Sprite, Material, Font, AudioClip, AnimationClip,
// Mesh, AudioMixerSnapshot) and Resources: data files from the Resources/ folder, blank placeholders
// named after the path for art. Not Unity itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this(new byte[0]) { }
        internal TextAsset(byte[] data) { this.data = data; }
        public byte[] bytes => (byte[])data.Clone();
        /// <summary>The bytes as UTF-8, without a byte-order mark.</summary>
        public string text
        {
            get
            {
                var skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public override string ToString() => text;
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
    }

    public class Material : Object
    {
        public Material() { }
        public Texture mainTexture { get; set; }
    }

    public sealed class Font : Object { public Font() { } }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
        /// <summary>
        /// Always 0 in this stub, unlike Unity, where it is the clip's duration in seconds.
        /// </summary>
        public float length => 0f;
    }

    public sealed class AnimationClip : Object { public AnimationClip() { } }

    public sealed class Mesh : Object
    {
        public Mesh() { }
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> placeholders = new Dictionary<(string, Type), Object>();

        /// <summary>Resources/ next to the running assembly, else the current directory's Resources/.</summary>
        static string Root
        {
            get
            {
                var beside = Path.Combine(AppContext.BaseDirectory, "Resources");
                return Directory.Exists(beside) ? beside : Path.Combine(Directory.GetCurrentDirectory(), "Resources");
            }
        }

        /// <summary>The file for a path without extension (any extension on disk; names match in any case, as in Unity), or null.</summary>
        static string FindFile(string path)
        {
            var parts = path.Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            var dir = Root;
            foreach (var part in parts.Take(parts.Length - 1))
            {
                if (!Directory.Exists(dir)) return null;
                dir = Directory.Exists(Path.Combine(dir, part)) ? Path.Combine(dir, part)
                    : Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
                if (dir == null) return null;
            }
            if (!Directory.Exists(dir)) return null;
            var name = parts[parts.Length - 1];
            var files = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).ToList();
            return files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name)
                ?? files.FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
        }

        static TextAsset LoadText(string path)
        {
            var file = FindFile(path);
            if (file == null) return null;
            return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }

        static Object Placeholder(string path, Type type)
        {
            lock (placeholders)
            {
                if (placeholders.TryGetValue((path, type), out var o) && o) return o;
                var name = path.Split('/').Last();
                o = type == typeof(GameObject) ? Engine.MakePrefab(name) : (Object)Activator.CreateInstance(type, true);
                o.name = name;
                return placeholders[(path, type)] = o;
            }
        }

        /// <summary>A data file as TextAsset; a path with no file stands for a prefab: a blank one.</summary>
        public static Object Load(string path) => (Object)LoadText(path) ?? Placeholder(path, typeof(GameObject));
        public static T Load<T>(string path) where T : Object
        {
            var type = typeof(T);
            if (type == typeof(TextAsset)) return (T)(Object)LoadText(path);
            if (type == typeof(Object)) return (T)Load(path);
            if (type.IsAbstract || typeof(Component).IsAssignableFrom(type)) return null;
            // A path with no file gives a blank object of type T, made once per path and type and
            // named after the last part of the path, unlike Unity, where Resources.Load returns
            // null when no asset is found.
            return (T)Placeholder(path, type);
        }
        /// <summary>
        /// Unloads nothing and is finished at once in this stub, while Unity's call frees
        /// unreferenced assets and completes asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation(-1) { isDone = true, progress = 1f };
    }
}

namespace UnityEngine.Audio
{
    public sealed class AudioMixerSnapshot : Object
    {
        internal AudioMixerSnapshot() { }
        /// <summary>
        /// Does nothing here, while in Unity the mixer moves to this snapshot over timeToReach
        /// seconds.
        /// </summary>
        public void TransitionTo(float timeToReach) { }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
        public string oldName { get; }
    }
}
