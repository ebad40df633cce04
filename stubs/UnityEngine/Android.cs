// Stand-in for Unity's Java bridge (AndroidJavaClass, AndroidJavaObject, AndroidJavaRunnable): the
// device side. Each call is printed as `[android] Class.method(args)` and answers the type's default, but
// the native-ad plugin's class goes to its stand-in (stubs/MoPub/NativeAdPlugin.cs); other Java answers
// reach the game only through the player's `message` command. Not Unity itself.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        /// <summary>What the object stands for: its Java class, or the call that returned it.</summary>
        internal readonly string javaName;

        public AndroidJavaObject(string className, params object[] args)
        {
            javaName = className;
            Print("new " + className, args);
        }
        internal AndroidJavaObject(string javaName, bool quiet) { this.javaName = javaName; }

        /// <summary>A device releases the Java reference here; the stand-in holds none.</summary>
        public void Dispose() { }

        public void Call(string methodName, params object[] args) => Invoke<object>(methodName, args);
        public T Call<T>(string methodName, params object[] args) => Invoke<T>(methodName, args);
        public void CallStatic(string methodName, params object[] args) => Invoke<object>(methodName, args);
        public T CallStatic<T>(string methodName, params object[] args) => Invoke<T>(methodName, args);
        public T GetStatic<T>(string fieldName)
        {
            Console.WriteLine("[android] " + javaName + "." + fieldName);
            return Answer<T>(fieldName);
        }

        T Invoke<T>(string methodName, object[] args)
        {
            Print(javaName + "." + methodName, args);
            // A device runs a Runnable handed to runOnUiThread on its UI thread, after the call returns.
            if (methodName == "runOnUiThread")
                foreach (var r in (args ?? new object[0]).OfType<AndroidJavaRunnable>()) Engine.Post(() => r());
            if (javaName == NativeAdPlugin.JavaClass) return (T)(NativeAdPlugin.CallStatic(methodName, args) ?? default(T));
            return Answer<T>(methodName);
        }

        /// <summary>default(T); for a Java object, a new stand-in for it so chained calls go on.</summary>
        T Answer<T>(string member) =>
            typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(javaName + "." + member, true) : default(T);

        static void Print(string what, object[] args) =>
            Console.WriteLine("[android] " + what + "(" + string.Join(", ", (args ?? new object[0]).Select(Format)) + ")");

        static string Format(object a)
        {
            switch (a)
            {
                case null: return "null";
                case string s: return "\"" + s + "\"";
                case bool b: return b ? "true" : "false";
                case byte[] bytes: return "byte[" + bytes.Length + "]";
                case AndroidJavaObject o: return o.javaName;
                case AndroidJavaRunnable _: return "Runnable";
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                case IEnumerable e: return "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]";
                default: return a.ToString();
            }
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}
