// A plain stand-in for the Unity engine, not the engine: just the members that the scripts in src/
// call, and Engine, a small player loop (Awake, Start, trigger messages, Update) that the start in
// example/ drives one frame at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        W,
        A,
        S,
        D,
        R,
        Escape
    }

    /// <summary>
    /// Only x and y exist here; Unity's Vector3 also has z.
    /// </summary>
    public struct Vector3
    {
        public float x;
        public float y;

        public Vector3(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector3 up => new Vector3(0f, 1f);
        public static Vector3 right => new Vector3(1f, 0f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }

        public static Color white => new Color(1f, 1f, 1f);
        public static Color green => new Color(0f, 1f, 0f);
        public static Color red => new Color(1f, 0f, 0f);
        /// <summary>
        /// Pure yellow here; Unity's Color.yellow is (1, 0.92, 0.016).
        /// </summary>
        public static Color yellow => new Color(1f, 1f, 0f);
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// Copies the original's components and their field values; a field pointing at one of the
        /// original's own components points at the copy's.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.transform.position = position;
            // A null parent throws here; Unity places the copy at the scene root.
            parent.children.Add(copy.transform);
            Dictionary<object, object> copies = new Dictionary<object, object> { { original, copy }, { original.transform, copy.transform } };
            // Only the root's components are copied, not its child objects, unlike Unity, which
            // clones the whole hierarchy.
            foreach (Component c in original.components.Skip(1))
            {
                Component made = (Component)Activator.CreateInstance(c.GetType());
                made.gameObject = copy;
                copy.components.Add(made);
                copies[c] = made;
            }
            foreach (Component c in original.components.Skip(1))
            {
                for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                {
                    // Every field is copied, private and unserialized ones too, unlike Unity,
                    // which copies only serialized fields.
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = f.GetValue(c);
                        f.SetValue(copies[c], value != null && copies.ContainsKey(value) ? copies[value] : value);
                    }
                }
            }
            Engine.SendAll(copy, "Awake");
            return copy;
        }
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Any string is taken as a tag; Unity throws when the tag is not defined in the project.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.live.Add(this);
        }

        public bool activeSelf => active;

        public void SetActive(bool value)
        {
            // Only the flag changes; Unity also sends OnEnable or OnDisable to the object's
            // behaviours.
            active = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public static GameObject Find(string name)
        {
            return Engine.live.Find(o => o.activeSelf && o.name == name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        internal List<Transform> children = new List<Transform>();
        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            return children[index];
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    public class SpriteRenderer : Component
    {
        public Color color;
    }

    public class Collider2D : Component
    {
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return key == Engine.key;
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            // The path is just the asset's registered name; Unity looks it up under the project's
            // Resources folders.
            return Engine.assets.TryGetValue(path, out GameObject asset) ? asset as T : null;
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            // Only a flag is set for the start's loop to check; Unity closes the player.
            Engine.quit = true;
        }
    }

    /// <summary>
    /// The player loop: scene 0 is whatever the start's builder makes; each frame starts new
    /// behaviours, sends OnTriggerEnter2D to both objects that have come onto the same square, then
    /// Update, then loads scene 0 again if it was asked for.
    /// </summary>
    public static class Engine
    {
        public static bool quit;
        internal static KeyCode key;
        internal static List<GameObject> live = new List<GameObject>();
        internal static Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();
        internal static bool reload;
        private static Action scene;
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>An asset for Resources.Load: no live object, so it gets no messages.</summary>
        public static void AddAsset(GameObject asset)
        {
            live.Remove(asset);
            assets[asset.name] = asset;
        }

        public static void Play(Action build)
        {
            quit = false;
            scene = build;
            Load();
        }

        private static void Load()
        {
            reload = false;
            live.Clear();
            touching.Clear();
            scene();
            foreach (GameObject o in live.ToArray())
            {
                SendAll(o, "Awake");
            }
        }

        public static void Frame(KeyCode pressed)
        {
            key = pressed;
            for (int i = 0; i < live.Count; i++)
            {
                foreach (MonoBehaviour b in live[i].components.OfType<MonoBehaviour>().Where(b => live[i].activeSelf && !b.started).ToArray())
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            Triggers();
            foreach (GameObject o in live.ToArray())
            {
                SendAll(o, "Update");
            }
            key = KeyCode.None;
            if (reload)
            {
                Load();
            }
        }

        private static void Triggers()
        {
            List<Collider2D> colliders = live.Where(o => o.activeSelf).Select(o => o.GetComponent<Collider2D>()).Where(c => c != null).ToList();
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    if (Math.Round(a.transform.position.x) != Math.Round(b.transform.position.x) || Math.Round(a.transform.position.y) != Math.Round(b.transform.position.y))
                    {
                        continue;
                    }
                    now.Add((a, b));
                    if (!touching.Contains((a, b)))
                    {
                        SendAll(a.gameObject, "OnTriggerEnter2D", b);
                        SendAll(b.gameObject, "OnTriggerEnter2D", a);
                    }
                }
            }
            touching = now;
        }

        internal static void SendAll(GameObject target, string message, params object[] args)
        {
            if (!target.activeSelf)
            {
                return;
            }
            foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToArray())
            {
                Send(b, message, args);
            }
        }

        private static void Send(MonoBehaviour target, string message, params object[] args)
        {
            target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, args);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Drops every live object and builds scene 0 again at the end of this frame.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            // The index is ignored; Unity loads the scene with that build index.
            Engine.reload = true;
        }
    }
}
