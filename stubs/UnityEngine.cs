// A stand-in for the Unity engine, not the engine: it draws and plays nothing. It has what src/ and example/ use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class SerializeFieldAttribute : Attribute { }

public enum KeyCode { Q, Escape }

public struct Vector2
{
    public static readonly Vector2 zero = new(0, 0), up = new(0, 1), right = new(1, 0);
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public Vector2 normalized => this * (1 / Math.Max(MathF.Sqrt(x * x + y * y), 1e-5f));
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static Vector2 operator *(float d, Vector2 a) => a * d;
}

public struct Vector3
{
    public static readonly Vector3 zero = new(0, 0, 0);
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static float Distance(Vector3 a, Vector3 b) =>
        MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
    public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
}

/// <summary>
/// identity is the all-zero default here; in Unity it is (0, 0, 0, 1).
/// </summary>
public struct Quaternion { public static readonly Quaternion identity; }

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
}

public struct GradientColorKey { public Color color; public float time; }

public class Gradient
{
    public GradientColorKey[] colorKeys;

    public Color Evaluate(float time)
    {
        Color p = colorKeys[0].color, q = p;
        float f = 1;
        for (int i = 1; i < colorKeys.Length && f >= 1; i++)
        {
            GradientColorKey from = colorKeys[i - 1], to = colorKeys[i];
            (p, q, f) = (from.color, to.color, Mathf.Clamp01((time - from.time) / (to.time - from.time)));
        }
        return new Color(p.r + (q.r - p.r) * f, p.g + (q.g - p.g) * f, p.b + (q.b - p.b) * f, p.a + (q.a - p.a) * f);
    }
}

public static class Mathf
{
    public static float Abs(float f) => Math.Abs(f);
    public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
}

public static class Random
{
    public static float value => System.Random.Shared.NextSingle();
}

public static class Time
{
    public static float time, timeScale = 1, fixedDeltaTime = 0.02f;
}

public static class Input
{
    public static readonly HashSet<KeyCode> keysHeld = new();
    public static readonly Dictionary<string, float> axes = new();
    public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
    public static bool GetKey(string name) => Enum.TryParse(name, true, out KeyCode key) && GetKey(key);
    /// <summary>
    /// Gives the stored value with no smoothing, and 0 for an unknown name. Unity smooths keyboard
    /// axes and throws for an axis that is not set up.
    /// </summary>
    public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
}

public static class Application
{
    public static bool quitRequested;
    public static void Quit() => quitRequested = true;
}

public class Object
{
    public static void Destroy(GameObject obj, float t = 0) => obj.destroyAt = Math.Min(obj.destroyAt, Time.time + t);

    // Clones the object, then points the clone's fields that referred into the original at their counterparts.
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var counterparts = new Dictionary<object, object>();
        GameObject Copy(GameObject o)
        {
            var copy = new GameObject { tag = o.tag, activeSelf = o.activeSelf };
            counterparts[o] = copy;
            copy.components.Clear();
            // MemberwiseClone copies every field, private and non-serialized ones included;
            // Unity's Instantiate copies only serialized fields.
            foreach (Component c in o.components) copy.components.Add((Component)(counterparts[c] = c.MemberwiseClone()));
            foreach (GameObject child in o.children) copy.children.Add(Copy(child));
            return copy;
        }
        GameObject clone = Copy(original);
        foreach (Component c in counterparts.Values.OfType<Component>())
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.GetValue(c) is object v && counterparts.TryGetValue(v, out object counterpart)) f.SetValue(c, counterpart);
            }
        }
        clone.transform.position = position;
        return clone;
    }
}

public class GameObject : Object
{
    public string tag;
    public bool activeSelf = true;
    public readonly List<GameObject> children = new();
    internal readonly List<Component> components = new();
    internal float destroyAt = float.PositiveInfinity;

    // A new object is live at once; Engine.Unload takes a prefab out.
    public GameObject()
    {
        Engine.objects.Add(this);
        AddComponent<Transform>();
    }

    public Transform transform => (Transform)components[0];
    public T AddComponent<T>() where T : Component, new() { var c = new T { gameObject = this }; components.Add(c); return c; }
    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
    /// <summary>
    /// Sets only this object's flag, and Engine.Live checks only that flag, so children of an
    /// inactive object stay live. In Unity they become inactive in the hierarchy.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;
    public bool CompareTag(string tag) => this.tag == tag;
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
}

public class Transform : Component { public Vector3 position; }

public class MonoBehaviour : Component { internal bool started; }

public class Rigidbody2D : Component
{
    public float mass = 1, drag, gravityScale = 1;
    public Vector2 velocity;
    internal Vector2 force;
    public void AddForce(Vector2 force) => this.force += force;
}

public class Collider2D : Component { public bool enabled = true; }

/// <summary>
/// Overlapping circles here only receive OnCollisionEnter2D and pass through each other. In Unity,
/// colliders that are not triggers push their bodies apart.
/// </summary>
public class CircleCollider2D : Collider2D { public float radius = 0.5f; }

public class Collision2D
{
    public Collider2D collider;
    public GameObject gameObject => collider.gameObject;
}

public class AudioClip : Object { public float length; }

public class AudioSource : Component
{
    public AudioClip clip;
    public float volume = 1;
    private float playedAt = float.NaN;
    /// <summary>
    /// Counts scaled game time, so a sound never ends while timeScale is 0, and once played, a
    /// source with no clip plays forever. In Unity, audio runs regardless of timeScale, and a
    /// source with no clip does not play.
    /// </summary>
    public bool isPlaying => Time.time - playedAt < (clip?.length ?? float.PositiveInfinity);
    public void Play() => playedAt = Time.time;
    public void Stop() => playedAt = float.NaN;
}

public class SpriteRenderer : Component
{
    public Color color;
    public bool flipX;
}

// The host's side: the live objects and the frame loop that Unity runs.
public static class Engine
{
    public static readonly List<GameObject> objects = new();
    private static HashSet<(Collider2D, Collider2D)> touching = new();
    private static float unstepped;

    public static void Reset()
    {
        objects.Clear();
        Time.time = unstepped = 0;
        Application.quitRequested = false;
    }

    public static void Unload(GameObject gameObject)
    {
        objects.Remove(gameObject);
        gameObject.children.ForEach(Unload);
    }

    // A frame of 1/60 s: Start, then per 0.02 s of scaled time FixedUpdate and physics, then Update and Destroy.
    public static void Frame()
    {
        List<MonoBehaviour> starting = Live<MonoBehaviour>().Where(s => !s.started).ToList();
        starting.ForEach(s => s.started = true);
        Send(starting, "Start");
        float dt = Time.timeScale / 60;
        Time.time += dt;
        for (unstepped += dt; unstepped >= Time.fixedDeltaTime - 1e-6f; unstepped -= Time.fixedDeltaTime)
        {
            Send(Live<MonoBehaviour>(), "FixedUpdate");
            Step(Time.fixedDeltaTime);
        }
        Send(Live<MonoBehaviour>(), "Update");
        objects.Where(o => o.destroyAt <= Time.time).ToList().ForEach(Unload);
    }

    public static List<T> Live<T>() => objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<T>()).ToList();

    private static void Send(IEnumerable<MonoBehaviour> scripts, string message, params object[] args)
    {
        foreach (MonoBehaviour script in scripts)
        {
            script.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    // Moves the bodies, then tells each pair of circles that has begun to overlap.
    private static void Step(float dt)
    {
        foreach (Rigidbody2D body in Live<Rigidbody2D>())
        {
            body.velocity = (body.velocity + (body.force * (1 / body.mass) + new Vector2(0, -9.81f * body.gravityScale)) * dt) * (1 / (1 + body.drag * dt));
            Vector3 p = body.transform.position;
            body.transform.position = new Vector3(p.x + body.velocity.x * dt, p.y + body.velocity.y * dt, p.z);
            body.force = Vector2.zero;
        }
        List<CircleCollider2D> colliders = Live<CircleCollider2D>().Where(c => c.enabled).ToList();
        var now = new HashSet<(Collider2D, Collider2D)>();
        for (int i = 0; i < colliders.Count; i++)
        {
            for (int j = i + 1; j < colliders.Count; j++)
            {
                CircleCollider2D a = colliders[i], b = colliders[j];
                if (Vector3.Distance(a.transform.position, b.transform.position) >= a.radius + b.radius) continue;
                now.Add((a, b));
                if (touching.Contains((a, b))) continue;
                Send(a.gameObject.components.OfType<MonoBehaviour>(), "OnCollisionEnter2D", new Collision2D { collider = b });
                Send(b.gameObject.components.OfType<MonoBehaviour>(), "OnCollisionEnter2D", new Collision2D { collider = a });
            }
        }
        touching = now;
    }
}
