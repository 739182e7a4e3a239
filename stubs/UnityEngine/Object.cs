// Stand-in for the Unity engine: objects, game objects, components, prefabs and Instantiate, plain, for this mod's code to run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// Keeps a plain scene model: objects count as null once destroyed, game objects hold lists of
/// components, and Instantiate copies a hierarchy by reflection, pointing copied references at the
/// copies before sending Awake and OnEnable. Messages reach a MonoBehaviour by name through
/// reflection, and destroying a component sends OnDisable and OnDestroy.
/// </summary>
public class Object
{
    internal bool destroyed;

    public virtual string name { get; set; } = "";

    static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
    public static implicit operator bool(Object o) => !IsNull(o);
    public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object other) => this == other as Object;
    public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

    // In a copy made by Instantiate, after its fields are set.
    internal virtual void OnCopied()
    {
    }

    public static void Destroy(Object obj, float t = 0f)
    {
        if (obj)
            EngineHost.pendingDestroys.Add((obj, Time.time + t));
    }

    public static void DestroyImmediate(Object obj)
    {
        if (obj is GameObject go)
            go.DestroyNow();
        else if (obj is Component c)
            c.DestroyNow();
        else if (obj)
            obj.destroyed = true;
    }

    public static void DontDestroyOnLoad(Object target) =>
        (target as GameObject ?? ((Component)target).gameObject).transform.root.gameObject.dontDestroy = true;

    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.scene.SelectMany(go => go.GetComponents<T>()).ToArray();

    public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, null, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, null, parent, null);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
        (T)Clone(original, null, null, (position, rotation));

    // A prefab copy: out of the scene, no messages (R2API PrefabAPI.InstantiateClone).
    internal static GameObject InstantiatePrefab(GameObject original, string name) => (GameObject)Clone(original, name, null, null);

    // Copies the hierarchy, points fields that point into it at the copies, then Awake and OnEnable.
    static Object Clone(Object original, string prefabName, Transform parent, (Vector3, Quaternion)? place)
    {
        if (!(original is GameObject || original is Component))
            return (Object)original.MemberwiseClone();
        GameObject source = original as GameObject ?? ((Component)original).gameObject;
        var map = new Dictionary<Object, Object>();
        var copies = new List<GameObject>();
        GameObject root = CopyTree(source, map, copies);
        foreach (var pair in map)
            if (pair.Key is Component from && !(from is Transform))
            {
                // Every instance field is copied here, private and unserialized ones included,
                // unlike Unity, which carries over only the fields it serializes.
                foreach (var (field, remap) in Fields(from.GetType()))
                    field.SetValue(pair.Value, remap ? Remap(field.GetValue(from), map) : field.GetValue(from));
                pair.Value.OnCopied();
            }
        root.name = prefabName ?? source.name + "(Clone)";
        if (parent)
            root.transform.SetParent(parent, false);
        if (place is var (position, rotation))
        {
            root.transform.position = position;
            root.transform.rotation = rotation;
        }
        if (prefabName != null || root.isPrefab)
            root.MakePrefab();
        else
        {
            copies.ForEach(EngineHost.Enter);
            foreach (Component c in copies.SelectMany(go => go.components.ToArray()))
                c.Wake();
        }
        return original is Component comp ? map[comp] : root;
    }

    static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<GameObject> copies)
    {
        var copy = new GameObject(source.name, false) { layer = source.layer, tag = source.tag };
        copies.Add(copy);
        Transform from = source.transform, to = copy.transform;
        (to.localPosition, to.localRotation, to.localScale) = (from.localPosition, from.localRotation, from.localScale);
        map[from] = to;
        map[source] = copy;
        foreach (Component c in source.components)
            if (!(c is Transform) && !c.destroyed)
            {
                var made = (Component)Activator.CreateInstance(c.GetType(), true);
                made.gameObject = copy;
                copy.components.Add(made);
                map[c] = made;
            }
        foreach (Transform child in from.children)
            CopyTree(child.gameObject, map, copies).transform.SetParent(to, false);
        return copy;
    }

    // A copy takes every field but delegates and collections other than arrays and lists, which keep its own fresh
    // values, as in Unity. `remap`: objects, arrays, lists, and structs holding them.
    static readonly Dictionary<Type, (FieldInfo, bool)[]> fieldCache = new();

    static (FieldInfo field, bool remap)[] Fields(Type type)
    {
        if (fieldCache.TryGetValue(type, out var cached))
            return cached;
        var list = new List<(FieldInfo, bool)>();
        for (Type t = type; t != typeof(Component) && t != typeof(ValueType); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                Type ft = f.FieldType;
                bool remap = typeof(Object).IsAssignableFrom(ft) || ft.IsArray || IsList(ft)
                    || ft.IsValueType && !ft.IsPrimitive && !ft.IsEnum && ft != type && Array.Exists(Fields(ft), x => x.remap);
                if (remap || !typeof(Delegate).IsAssignableFrom(ft) && (ft == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(ft)))
                    list.Add((f, remap));
            }
        return fieldCache[type] = list.ToArray();
    }

    static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

    static object Remap(object value, Dictionary<Object, Object> map)
    {
        switch (value)
        {
            case Object o:
                return map.TryGetValue(o, out Object to) ? to : o;
            case Array array:
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            case IList list when IsList(value.GetType()):
                var made = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    made.Add(Remap(item, map));
                return made;
        }
        if (value != null && value.GetType().IsValueType)
            foreach (var (field, remap) in Fields(value.GetType()))
                if (remap)
                    field.SetValue(value, Remap(field.GetValue(value), map));
        return value;
    }
}

public class ScriptableObject : Object
{
    /// <summary>
    /// Only the constructor runs here, unlike Unity, which also calls the new object's Awake and
    /// OnEnable.
    /// </summary>
    public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
}

public enum PrimitiveType
{
    Sphere
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal bool inScene, dontDestroy, isPrefab;

    public Transform transform { get; }
    public int layer;
    public string tag = "Untagged";
    // Nothing is deactivated here: an object is active while in the scene.
    public bool activeInHierarchy => inScene;

    public GameObject(string name) : this(name, true)
    {
    }

    internal GameObject(string name, bool scene)
    {
        this.name = name;
        components.Add(transform = new Transform { gameObject = this });
        if (scene)
            EngineHost.Enter(this);
    }

    // A prefab, with all below it, is out of the scene and gets no messages.
    internal void MakePrefab()
    {
        isPrefab = true;
        inScene &= !EngineHost.scene.Remove(this);
        foreach (Transform child in transform.children)
            child.gameObject.MakePrefab();
    }

    /// <summary>
    /// Only a MeshRenderer and a SphereCollider are added here, unlike Unity, which also adds a
    /// MeshFilter holding the sphere mesh.
    /// </summary>
    public static GameObject CreatePrimitive(PrimitiveType type)
    {
        var go = new GameObject(type.ToString());
        go.AddComponent<MeshRenderer>();
        go.AddComponent<SphereCollider>();
        return go;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        var c = (Component)Activator.CreateInstance(type, true);
        c.gameObject = this;
        components.Add(c);
        if (c is ParticleSystem && GetComponent<ParticleSystemRenderer>() == null)
            AddComponent<ParticleSystemRenderer>();
        c.Wake();
        return c;
    }

    public T GetComponent<T>() => (T)(object)components.Find(c => !c.destroyed && c is T);

    public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

    public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>().FirstOrDefault();

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
        GetComponents<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();

    internal void DestroyNow()
    {
        if (destroyed)
            return;
        foreach (Transform child in transform.children.ToArray())
            child.gameObject.DestroyNow();
        foreach (Component c in components.ToArray())
            c.DestroyNow();
        transform.parent?.children.Remove(transform);
        inScene &= !EngineHost.scene.Remove(this);
        transform.destroyed = destroyed = true;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }

    internal bool awoken, started;
    internal virtual bool Enabled => true;
    internal bool Live => !destroyed && gameObject.inScene;

    internal virtual void Send(string message)
    {
    }

    internal void Wake()
    {
        if (Live && !awoken)
        {
            awoken = true;
            Send("Awake");
        }
        if (Live && Enabled)
            Send("OnEnable");
    }

    internal void DestroyNow()
    {
        // Destroying a Transform is ignored without a word here, while Unity also refuses it but
        // logs an error.
        if (destroyed || this is Transform)
            return;
        if (awoken && Enabled && Live)
            Send("OnDisable");
        if (awoken)
            Send("OnDestroy");
        destroyed = true;
        gameObject.components.Remove(this);
    }

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
}

public class Behaviour : Component
{
    bool isEnabled = true;

    public bool enabled
    {
        get => isEnabled;
        set
        {
            if (isEnabled != value && awoken && Live)
                Send(value ? "OnEnable" : "OnDisable");
            isEnabled = value;
        }
    }

    internal override bool Enabled => isEnabled;
}

public class MonoBehaviour : Behaviour
{
    static readonly Dictionary<(Type, string), MethodInfo> messages = new();

    // Found by name on the type or its bases, whatever the visibility; an exception is logged.
    internal override void Send(string message)
    {
        if (!messages.TryGetValue((GetType(), message), out MethodInfo method))
        {
            for (Type t = GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
            messages[(GetType(), message)] = method;
        }
        try
        {
            method?.Invoke(this, null);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
    }
}
