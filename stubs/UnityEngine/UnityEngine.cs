// A plain stand-in for the Unity engine, not the engine itself: what the game's scripts call, and
// Engine, with which a host runs frames, presses keys and names contacts in place of a physics
// solver. Sounds and the screen are printed as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class Object
{
    public string name;

    internal virtual bool alive => true;

    public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && o.alive;

    /// <summary>
    /// Only whole GameObjects can be destroyed here, because a component fails the cast, while
    /// Unity's Destroy also removes a single component; removal waits until late in Frame.
    /// </summary>
    public static void Destroy(Object obj) => Engine.doomed.Add((GameObject)obj);

    /// <summary>
    /// Unity also accepts a component and keeps its GameObject, but here a component fails the
    /// cast.
    /// </summary>
    public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

    // Copies a prefab into the scene; fields that point into the prefab point into the copy.
    public static T Instantiate<T>(T original, Transform parent) where T : Object
    {
        var source = (GameObject)(Object)original;
        var copy = new GameObject(source.name + "(Clone)") { tag = source.tag };
        copy.transform.parent = parent;
        var map = new Dictionary<object, object> { [source] = copy };
        // Only the prefab's own components are copied, shallowly, and their Awake and Start wait
        // for the next Frame, while Unity also copies child objects and calls Awake during
        // Instantiate.
        foreach (var c in source.components)
        {
            var k = (Component)c.MemberwiseClone();
            k.gameObject = copy;
            copy.components.Add(k);
            map[c] = k;
        }
        foreach (var k in copy.components)
        {
            foreach (var f in k.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.GetValue(k) is object v && map.TryGetValue(v, out var n))
                {
                    f.SetValue(k, n);
                }
            }
        }
        return (T)(Object)copy;
    }
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public readonly Transform transform = new Transform();
    public readonly List<Component> components = new();
    internal bool activeSelf = true, kept, destroyed;

    // A prefab is held out of the scene.
    public GameObject(string name, bool prefab = false)
    {
        this.name = name;
        transform.gameObject = this;
        if (!prefab)
        {
            Engine.objects.Add(this);
        }
    }

    internal override bool alive => !destroyed;

    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (value != activeSelf && !Engine.building)
        {
            Console.WriteLine(name + (value ? " shown" : " hidden"));
        }
        activeSelf = value;
    }

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    /// <summary>
    /// An undefined tag gives an empty array here, where Unity throws.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();

    public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
}

public class Component : Object
{
    public GameObject gameObject;

    internal override bool alive => gameObject;

    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Transform : Component
{
    public Vector3 position;
    public Transform parent;
}

public class MonoBehaviour : Component
{
    public bool enabled = true;
    internal bool started;

    public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);

    public static void print(object message) => Console.WriteLine(message);
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float mass = 1;

    public void AddForce(Vector2 force, ForceMode2D mode) => velocity = new Vector2(velocity.x + force.x / mass, velocity.y + force.y / mass);
}

public enum ForceMode2D { Impulse }

public class SpriteRenderer : Component
{
    public bool enabled = true, flipX;
}

public class AudioClip : Object
{
    public AudioClip(string name) => this.name = name;
}

// Prints each sound it plays in place of a speaker; nothing keeps sounding for Stop to end.
public class AudioSource : Component
{
    public AudioClip clip;
    public float pitch = 1;

    public void Play()
    {
        if (clip)
        {
            PlayOneShot(clip);
        }
    }

    public void PlayOneShot(AudioClip sound) => Console.WriteLine(gameObject.name + " plays " + sound.name);

    public void Stop()
    {
    }
}

// Nothing is drawn, so triggers and flags drive no animation.
public class Animator : Component
{
    public void SetTrigger(string name)
    {
    }

    public void SetBool(string name, bool value)
    {
    }
}

public class ParticleSystem : Component
{
    Vector3 rotation;
    bool loop;

    public ShapeModule shape => new ShapeModule { system = this };
    public MainModule main => new MainModule { system = this };

    public struct ShapeModule
    {
        internal ParticleSystem system;
        public Vector3 rotation { set => system.rotation = value; }
    }

    public struct MainModule
    {
        internal ParticleSystem system;
        public bool loop { set => system.loop = value; }
    }
}

public class Collider2D : Component
{
}

public class Collision2D
{
    public GameObject gameObject;
}

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) => (this.x, this.y) = (x, y);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
}

public enum KeyCode { Escape, R, D, RightArrow, A, LeftArrow, W, UpArrow, Space }

public static class Input
{
    internal static readonly HashSet<KeyCode> down = new();

    public static bool anyKeyDown => down.Count > 0;

    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
}

public static class Time
{
    /// <summary>
    /// deltaTime is fixed at one sixtieth here, unlike Unity, where it varies each frame.
    /// </summary>
    public const float deltaTime = 1f / 60, fixedDeltaTime = 0.02f;
}

public class WaitForSeconds
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public static class Random
{
    static readonly System.Random rng = new();

    public static int Range(int min, int max) => rng.Next(min, max);
}

public static class Application
{
    public static bool hasQuit;

    public static void Quit()
    {
        hasQuit = true;
        Console.WriteLine("Quit");
    }
}

// The engine's part: frames, coroutines, contacts and scene loads.
public static class Engine
{
    public static readonly List<GameObject> objects = new();
    internal static readonly HashSet<GameObject> doomed = new();
    static readonly List<(GameObject a, GameObject b)> contacts = new();
    static readonly List<(MonoBehaviour owner, IEnumerator steps, double at)> routines = new();
    static double time;
    internal static bool building;

    public static void Reset()
    {
        objects.Clear();
        contacts.Clear();
        routines.Clear();
        Input.down.Clear();
        Application.hasQuit = false;
    }

    // The key is down for the next frame.
    public static void Press(KeyCode key) => Input.down.Add(key);

    public static void Frame()
    {
        time += Time.deltaTime;
        var live = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        var fresh = live.Where(b => !b.started).ToList();
        fresh.ForEach(b => b.started = true);
        fresh.ForEach(b => Send(b, "Awake"));
        fresh.ForEach(b => Send(b, "Start"));
        // Bodies move once per frame by deltaTime, with gravity 9.81 unless in contact, unlike
        // Unity, which steps physics at the fixed timestep.
        foreach (var body in objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody2D>()).Where(r => r))
        {
            if (!contacts.Any(c => c.a == body.gameObject || c.b == body.gameObject))
            {
                body.velocity.y -= 9.81f * Time.deltaTime;
            }
            body.transform.position += new Vector3(body.velocity.x * Time.deltaTime, body.velocity.y * Time.deltaTime, 0);
        }
        live.Where(b => b.enabled).ToList().ForEach(b => Send(b, "Update"));
        foreach (var r in routines.Where(r => r.at <= time + 1e-6).ToList())
        {
            routines.Remove(r);
            if (r.owner)
            {
                Resume(r.owner, r.steps);
            }
        }
        foreach (var o in doomed)
        {
            Remove(x => Within(x, o));
        }
        doomed.Clear();
        Input.down.Clear();
        if (SceneManager.pending >= 0 && !Application.hasQuit)
        {
            var index = SceneManager.active = SceneManager.pending;
            SceneManager.pending = -1;
            Remove(o => !o.kept);
            building = true;
            SceneManager.scenes[index].build();
            building = false;
            Console.WriteLine("Scene " + index + ": " + SceneManager.scenes[index].name);
        }
    }

    static bool Within(GameObject x, GameObject o) => x == o || x.transform.parent != null && Within(x.transform.parent.gameObject, o);

    static void Remove(Func<GameObject, bool> which)
    {
        foreach (var o in objects.Where(which).ToList())
        {
            o.destroyed = true;
            objects.Remove(o);
        }
        contacts.RemoveAll(c => !c.a || !c.b);
    }

    // Runs the routine to its next yield, a WaitForSeconds, and resumes it once that much frame time has gone.
    internal static void Resume(MonoBehaviour owner, IEnumerator steps)
    {
        if (steps.MoveNext())
        {
            // Only WaitForSeconds can be yielded here, so null throws at this cast, while Unity
            // resumes a routine that yields null on the next frame.
            routines.Add((owner, steps, time + ((WaitForSeconds)steps.Current).seconds));
        }
    }

    static void Send(MonoBehaviour b, string message, params object[] args)
    {
        b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);
    }

    // Each object gets arg(the other).
    static void Send(GameObject a, GameObject b, string message, Func<GameObject, object> arg)
    {
        a.components.OfType<MonoBehaviour>().ToList().ForEach(x => Send(x, message, arg(b)));
        b.components.OfType<MonoBehaviour>().ToList().ForEach(x => Send(x, message, arg(a)));
    }

    // Each body's downward velocity drops to 0, and it does not fall while it touches anything.
    public static void Touch(GameObject a, GameObject b)
    {
        contacts.Add((a, b));
        foreach (var body in new[] { a, b }.Select(o => o.GetComponent<Rigidbody2D>()).Where(r => r && r.velocity.y < 0))
        {
            body.velocity.y = 0;
        }
        Send(a, b, "OnCollisionEnter2D", o => new Collision2D { gameObject = o });
    }

    public static void Leave(GameObject a, GameObject b)
    {
        contacts.RemoveAll(c => c == (a, b) || c == (b, a));
        Send(a, b, "OnCollisionExit2D", o => new Collision2D { gameObject = o });
    }

    public static void Enter(GameObject a, GameObject b) => Send(a, b, "OnTriggerEnter2D", o => o.GetComponent<Collider2D>());
}
