// Stand-in for the Unity engine (a host program, not rebuilt here): only the calls the game's
// scripts make, plus the frame loop (Engine) that example/ and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
    /// <summary>
    /// deltaTime is fixed at 0.02 s per frame here; in Unity it is the measured length of the last
    /// frame.
    /// </summary>
    public static float time, deltaTime = 0.02f;
    public static bool building;
    public static readonly List<GameObject> objects = new List<GameObject>();
    public static readonly List<(float at, Action act)> timers = new List<(float, Action)>();

    public static void After(float delay, Action act) => timers.Add((time + delay, act));

    // One frame: Start where not yet run and Update on active, enabled behaviours, then due timers.
    public static void Frame()
    {
        foreach (var g in objects.Where(g => g.activeInHierarchy).ToList())
            foreach (var c in g.components.ToList())
                if (c is Behaviour b && b.enabled && !g.destroyed)
                {
                    if (!c.started) { c.started = true; c.Call("Start"); }
                    c.Call("Update");
                }
        var due = timers.FindAll(t => t.at <= time + 1e-4f);
        timers.RemoveAll(due.Contains);
        foreach (var t in due) t.act();
        time += deltaTime;
    }

    public static void Run(float seconds)
    {
        for (float end = time + seconds - 1e-4f; time < end;) Frame();
    }
}

public static class Time
{
    public static float deltaTime => Engine.deltaTime;
    public static float unscaledTime => Engine.time;
}

public static class Random
{
    static readonly System.Random random = new System.Random();
    public static float value => (float)random.NextDouble();
    /// <summary>
    /// NextDouble never reaches 1, so max is never returned; Unity's float Range includes max.
    /// </summary>
    public static float Range(float min, float max) => min + value * (max - min);
}

public class Object
{
    internal bool destroyed;
    public virtual string name { get; set; }

    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
    public static bool operator !=(Object a, Object b) => !(a == b);

    /// <summary>
    /// Only a GameObject can be destroyed here; Unity's Destroy also takes a component or other
    /// object.
    /// </summary>
    public static void Destroy(Object obj, float delay = 0) => Engine.After(delay, ((GameObject)obj).Kill);

    // Each clone gets its own copy of public values; references inside the original point at the clone's parts.
    public static T Instantiate<T>(T original) where T : Object
    {
        var map = new Dictionary<Object, Object>();
        // Only a GameObject can be cloned here; Unity also clones a component's whole object and
        // returns the copied component.
        var clone = Clone((GameObject)(Object)original, map);
        foreach (var o in map.Values)
            for (var t = o.GetType(); t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(o);
                    if (v is Object r && map.TryGetValue(r, out var n)) f.SetValue(o, n);
                    else if (f.IsPublic && v is ICloneable k) f.SetValue(o, k.Clone());
                    else if (f.IsPublic && v is IList) f.SetValue(o, Activator.CreateInstance(v.GetType(), v));
                }
        if (clone.activeInHierarchy) clone.Wake();
        return (T)(Object)clone;
    }

    static GameObject Clone(GameObject g, Dictionary<Object, Object> map)
    {
        var n = (GameObject)g.MemberwiseClone();
        map[g] = n;
        n.components = g.components.Select(c =>
        {
            var k = (Component)c.MemberwiseClone();
            k.started = k.awoken = false;
            return (Component)(map[c] = k);
        }).ToList();
        n.disposables = new List<IDisposable>();
        Engine.objects.Add(n);
        foreach (var child in g.Children()) Clone(child, map);
        return n;
    }
}

public class GameObject : Object
{
    internal List<Component> components = new List<Component>();
    internal List<IDisposable> disposables = new List<IDisposable>();
    public Transform transform;
    public int layer;
    public bool activeSelf = true;

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { gameObject = this };
        components.Add(transform);
        Engine.objects.Add(this);
    }

    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    internal IEnumerable<GameObject> Children() => Engine.objects.Where(o => ReferenceEquals(o.transform.parent, transform)).ToList();

    // Like Unity's serializer, public fields of plain serializable types start filled.
    public T AddComponent<T>() where T : Component
    {
        var c = Activator.CreateInstance<T>();
        foreach (var f in typeof(T).GetFields())
            if (f.GetValue(c) == null && !f.FieldType.IsSubclassOf(typeof(Object)) && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
                f.SetValue(c, Activator.CreateInstance(f.FieldType));
        c.gameObject = this;
        components.Add(c);
        if (!Engine.building && activeInHierarchy) Wake();
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public void SetActive(bool value)
    {
        activeSelf = value;
        if (value && !Engine.building && activeInHierarchy) Wake();
    }

    public void SendMessage(string method)
    {
        // A message nobody handles is silently ignored; Unity's default SendMessage logs an error
        // when there is no receiver.
        foreach (var c in components.ToList()) c.Call(method);
    }

    internal void Wake()
    {
        foreach (var c in components.ToList().Where(c => !c.awoken)) { c.awoken = true; c.Call("Awake"); }
        foreach (var child in Children()) if (child.activeSelf) child.Wake();
    }

    internal void Kill()
    {
        if (destroyed) return;
        foreach (var child in Children()) child.Kill();
        foreach (var c in components.Where(c => c.awoken)) c.Call("OnDestroy");
        foreach (var d in disposables) d.Dispose();
        foreach (var c in components) c.destroyed = true;
        destroyed = true;
        Engine.objects.Remove(this);
    }
}

public class Component : Object
{
    public GameObject gameObject;
    internal bool awoken, started;
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();

    // Calls this component's own method of that name, private ones too, as Unity's messages do.
    internal void Call(string method)
    {
        for (var t = GetType(); t != typeof(Component); t = t.BaseType)
        {
            var m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
            if (m != null) { m.Invoke(this, null); return; }
        }
    }
}

public class Behaviour : Component
{
    /// <summary>
    /// A plain field: changing it calls no OnEnable or OnDisable, as Unity's property does.
    /// </summary>
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    int generation;

    // The first step runs at once, the next after each WaitForSeconds (or a frame).
    public void StartCoroutine(IEnumerator routine) => Step(routine, generation);

    void Step(IEnumerator routine, int started)
    {
        // Only StopAllCoroutines or destruction ends a routine; Unity also stops a behaviour's
        // coroutines when its GameObject is deactivated.
        if (started == generation && this != null && routine.MoveNext())
            Engine.After((routine.Current as WaitForSeconds)?.seconds ?? 0, () => Step(routine, started));
    }

    public void StopAllCoroutines() => generation++;
    public void Invoke(string method, float delay) => Engine.After(delay, () => { if (this != null) Call(method); });
}

public class WaitForSeconds
{
    public readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

// Children follow their parent's position; rotation is kept as a facing direction.
public class Transform : Component
{
    Transform parentTransform;
    Vector3 localPosition;
    public Quaternion rotation;

    public Transform parent
    {
        get => parentTransform;
        set { var p = position; parentTransform = value; position = p; }
    }

    public Vector3 position
    {
        // Only the parent's position carries over; Unity also applies the parent's rotation and
        // scale.
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 down => new Vector3(0, -1, 0);
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public float this[int i] => i == 0 ? x : i == 1 ? y : z;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
}

public struct Quaternion
{
    Vector3 forward;
    public static Quaternion LookRotation(Vector3 forward) => new Quaternion { forward = forward };
    /// <summary>
    /// A straight blend of directions, not Unity's spherical interpolation of rotations.
    /// </summary>
    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new Quaternion { forward = a.forward + (b.forward - a.forward) * t };
}

public class Collider : Component { }

// An axis-aligned box around its object's position.
public class BoxCollider : Collider
{
    public Vector3 size;
}

public struct RaycastHit
{
    public Vector3 point;
    public Collider collider;
}

public static class Physics
{
    // A ray that starts inside a box does not hit it, as in Unity.
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
    {
        hit = default;
        foreach (var g in Engine.objects.Where(g => g.activeInHierarchy))
        {
            // Only active box colliders count, axis-aligned at their object's position; Unity
            // checks every collider type and applies rotation and the box's centre.
            var box = g.GetComponent<BoxCollider>();
            if (box == null) continue;
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float low = (g.transform.position[i] - box.size[i] / 2 - origin[i]) / direction[i];
                float high = (g.transform.position[i] + box.size[i] / 2 - origin[i]) / direction[i];
                enter = MathF.Max(enter, MathF.Min(low, high));
                exit = MathF.Min(exit, MathF.Max(low, high));
            }
            if (enter >= 0 && enter <= exit && enter <= maxDistance)
            {
                maxDistance = enter;
                hit = new RaycastHit { point = origin + direction * enter, collider = box };
            }
        }
        return hit.collider != null;
    }
}

public static class LayerMask
{
    // The project's layer names, as the host's settings hold them.
    public static readonly List<string> layers = new List<string> { "Default" };
    public static int NameToLayer(string layerName) => layers.IndexOf(layerName);
}

// Keeps what it was asked: each trigger, and each float as name=value.
public class Animator : Behaviour
{
    public List<string> asked = new List<string>();
    public void SetTrigger(string trigger) => asked.Add(trigger);
    public void SetFloat(string parameter, float value) => asked.Add(parameter + "=" + value);
}

public class AudioSource : Behaviour
{
    public int plays;
    public void Play() => plays++;
}

public class MeshRenderer : Component { }

public class Sprite : Object { }

public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
public class HideInInspectorAttribute : Attribute { }
public class DisallowMultipleComponentAttribute : Attribute { }
