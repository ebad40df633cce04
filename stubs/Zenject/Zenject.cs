// Stand-in for the Zenject DI framework: a small working container (Bind/To/FromPrefab/AsSingle, Resolve,
// [Inject] on fields, properties and methods), MonoInstaller and the project context. Not Zenject itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    /// <summary>Base of the game's own InjectAttribute (src/Zenject/InjectAttribute.cs).</summary>
    public abstract class InjectAttributeBase : Attribute { }

    public class DiContainer
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, MemberInfo[]> members = new Dictionary<Type, MemberInfo[]>();
        readonly Dictionary<Type, BindInfo> bindings = new Dictionary<Type, BindInfo>();
        readonly Dictionary<GameObject, GameObject> prefabInstances = new Dictionary<GameObject, GameObject>();

        public ConcreteIdBinderGeneric<T> Bind<T>()
        {
            var b = new BindInfo(typeof(T));
            // A second Bind of the same type replaces the first here; Zenject keeps every binding.
            bindings[typeof(T)] = b;
            return new ConcreteIdBinderGeneric<T>(b);
        }

        /// <summary>Whether a binding serves this type (the scene filling leaves such [Inject] fields to injection).</summary>
        internal bool Binds(Type type) => bindings.ContainsKey(type);

        public T Resolve<T>() => (T)Resolve(typeof(T));
        public object Resolve(Type type)
        {
            // An unbound type gives null with a warning in this stub, unlike Zenject, which
            // throws.
            if (!bindings.TryGetValue(type, out var b))
            {
                Debug.LogWarning("[standin] Zenject: no binding for " + type.Name);
                return null;
            }
            if (b.single && b.instance is Object o && o != null) return o;
            if (b.prefab == null)
            {
                Debug.LogWarning("[standin] Zenject: the binding for " + type.Name + " has no prefab");
                return null;
            }
            var go = InstanceOf(b.prefab);
            var c = go.GetComponent(b.concrete);
            if (c == null) Debug.LogWarning("[standin] Zenject: " + go.name + " has no " + b.concrete.Name);
            if (b.single) b.instance = c;
            return c;
        }

        /// <summary>The one instance of a prefab: made inactive, kept across loads, injected, then woken at once.</summary>
        GameObject InstanceOf(GameObject prefab)
        {
            if (prefabInstances.TryGetValue(prefab, out var inst) && inst != null) return inst;
            var wasActive = prefab.activeSelf;
            prefab.SetActive(false);
            try { inst = Object.Instantiate(prefab); }
            finally { prefab.SetActive(wasActive); }
            prefabInstances[prefab] = inst;
            Object.DontDestroyOnLoad(inst);
            foreach (var mb in inst.GetComponentsInChildren<MonoBehaviour>(true)) Inject(mb);
            inst.SetActive(true);
            Engine.WakeNow(inst);
            return inst;
        }

        /// <summary>Fills the [Inject] fields, properties and methods of an object, base classes included.</summary>
        public void Inject(object obj)
        {
            if (obj == null) return;
            foreach (var m in InjectMembers(obj.GetType()))
            {
                switch (m)
                {
                    case FieldInfo f: f.SetValue(obj, Value(f.FieldType, obj, f.Name)); break;
                    case PropertyInfo p: p.SetValue(obj, Value(p.PropertyType, obj, p.Name)); break;
                    case MethodInfo mi:
                        var args = mi.GetParameters().Select(p => Value(p.ParameterType, obj, mi.Name)).ToArray();
                        try { mi.Invoke(obj, args); }
                        catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
                        break;
                }
            }
        }

        object Value(Type type, object target, string member)
        {
            var v = bindings.ContainsKey(type) ? Resolve(type) : null;
            // A member with nothing to inject gets null, or a default value type, in this stub;
            // Zenject throws for a required [Inject] member.
            if (v == null)
            {
                Debug.LogWarning("[standin] Zenject: nothing to inject into " + target.GetType().Name + "." + member + " (" + type.Name + ")");
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            return v;
        }

        static MemberInfo[] InjectMembers(Type type)
        {
            lock (members)
            {
                if (members.TryGetValue(type, out var list)) return list;
                var found = new List<MemberInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    if (t.Namespace != null && t.Namespace.StartsWith("UnityEngine")) continue;
                    found.AddRange(t.GetFields(Declared).Where(f => f.IsDefined(typeof(InjectAttributeBase), true)));
                    found.AddRange(t.GetProperties(Declared).Where(p => p.CanWrite && p.IsDefined(typeof(InjectAttributeBase), true)));
                    found.AddRange(t.GetMethods(Declared).Where(m => m.IsDefined(typeof(InjectAttributeBase), true)));
                }
                return members[type] = found.ToArray();
            }
        }
    }

    class BindInfo
    {
        internal Type concrete;
        internal GameObject prefab;
        internal bool single;
        internal object instance;
        internal BindInfo(Type contract) { concrete = contract; }
    }

    /// <summary>Bind&lt;T&gt;()'s chain: .To&lt;TImpl&gt;(), .FromPrefab(prefab), .AsSingle().</summary>
    public class ConcreteIdBinderGeneric<TContract>
    {
        readonly BindInfo b;
        internal ConcreteIdBinderGeneric(BindInfo b) { this.b = b; }
        public ConcreteIdBinderGeneric<TContract> To<TImpl>() where TImpl : TContract { b.concrete = typeof(TImpl); return this; }
        public ConcreteIdBinderGeneric<TContract> FromPrefab(GameObject prefab) { b.prefab = prefab; return this; }
        public void AsSingle() { b.single = true; }
    }

    public class MonoInstaller : MonoBehaviour
    {
        public DiContainer Container { get; set; }
        public virtual void InstallBindings() { }
    }

    public class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived> { }

    /// <summary>The one project container: the player installs it once; every scene object is then injected from it.</summary>
    public static class ProjectContext
    {
        public static DiContainer Container { get; private set; }

        public static DiContainer Install(MonoInstaller installer)
        {
            Container = new DiContainer();
            installer.Container = Container;
            installer.InstallBindings();
            var c = Container;
            Engine.Inject = obj => c.Inject(obj);
            return c;
        }

        public static void Reset()
        {
            Container = null;
            Engine.Inject = null;
        }
    }
}
