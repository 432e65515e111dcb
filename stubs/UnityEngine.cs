// Stand-in for the Unity engine: plain objects with only the members that the scripts and the
// host call. Nothing is rendered and there is no real physics or animation; Engine is the host's
// part (the scene, script messages and the frame step).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;

        public virtual string name { get; set; } = "";

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, null) || a.m_destroyed)
            {
                return ReferenceEquals(b, null) || b.m_destroyed;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Clones the object with its children and components: public fields are copied, and
        /// references into the cloned tree point at the clone's own parts.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var clone = Copy(original, map);
            foreach (var pair in map.Where(p => p.Key is Component))
            {
                foreach (var field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    var value = field.GetValue(pair.Key);
                    // Only public fields are copied here; Unity's Instantiate also copies private
                    // fields marked SerializeField, which this stub leaves at their defaults in
                    // the clone.
                    field.SetValue(pair.Value, value is Object o && map.ContainsKey(o) ? map[o] : value);
                }
            }
            Engine.s_scene.Add(clone);
            Engine.Refresh(clone);
            return clone;
        }

        private static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name, false) { tag = original.tag, m_active = original.m_active };
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (var c in original.m_components.Skip(1))
            {
                map[c] = go.Add(c.GetType());
            }
            foreach (var child in original.transform.m_children)
            {
                Copy(child.gameObject, map).transform.Attach(go.transform);
            }
            return go;
        }

        public static void Destroy(Object obj)
        {
            // The object counts as destroyed at once here, and its scripts get OnDisable straight
            // away; Unity's Destroy waits until after the current Update loop.
            obj.m_destroyed = true;
            var go = obj as GameObject;
            if (ReferenceEquals(go, null))
            {
                return;
            }
            var all = new List<GameObject>();
            Engine.Collect(go.transform, all);
            foreach (var g in all)
            {
                g.m_destroyed = true;
                g.m_components.ForEach(c => c.m_destroyed = true);
            }
            Engine.Refresh(go);
            go.transform.Attach(null);
            Engine.s_scene.Remove(go);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // One scene only: nothing is unloaded.
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool m_active = true;
        internal readonly List<Component> m_components = new List<Component>();

        public GameObject(string name = "") : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            Add(typeof(Transform));
            if (inScene)
            {
                Engine.s_scene.Add(this);
            }
        }

        public Transform transform
        {
            get { return (Transform)m_components[0]; }
        }

        public bool activeInHierarchy
        {
            get { return m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Finds an active object by name, by a path such as "a/b", or from the root as "/a/b".
        /// </summary>
        public static GameObject Find(string name)
        {
            return Engine.Objects().FirstOrDefault(g => g.activeInHierarchy &&
                (name[0] == '/' ? "/" + Engine.PathOf(g) == name : ("/" + Engine.PathOf(g)).EndsWith("/" + name)));
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public void SetActive(bool value)
        {
            m_active = value;
            Engine.Refresh(this);
        }

        public T GetComponent<T>()
        {
            return m_components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return m_components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        /// <summary>
        /// This object's components, then those of its active children, depth first.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>(GetComponents<T>());
            foreach (var child in transform.m_children.Where(c => c.gameObject.m_active))
            {
                found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            }
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Add(typeof(T));
            Engine.Refresh(this);
            return c;
        }

        internal Component Add(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.m_gameObject = this;
            // Unity's serializer leaves public strings empty rather than null.
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.FieldType == typeof(string) && field.GetValue(c) == null)
                {
                    field.SetValue(c, "");
                }
            }
            m_components.Add(c);
            return c;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public bool CompareTag(string tag)
        {
            return m_gameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_gameObject.GetComponentsInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition, localEulerAngles, localScale = Vector3.one;
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Transform parent
        {
            get { return m_parent; }
        }

        // Positions add up along parents; rotation and scale don't move children.
        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
            set { localPosition = m_parent == null ? value : value - m_parent.position; }
        }

        /// <summary>
        /// Keeps the world position; null moves the object to the scene's root.
        /// </summary>
        public void SetParent(Transform parent)
        {
            var world = position;
            Attach(parent);
            Engine.s_scene.Remove(gameObject);
            if (parent == null)
            {
                Engine.s_scene.Add(gameObject);
            }
            position = world;
            Engine.Refresh(gameObject);
        }

        internal void Attach(Transform parent)
        {
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
            }
            m_parent = parent;
            if (parent != null)
            {
                parent.m_children.Add(this);
            }
        }

        /// <summary>
        /// Finds a child by name or "a/b/c" path, inactive children included.
        /// </summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t?.m_children.FirstOrDefault(c => c.name == part);
            }
            return t;
        }

        public Transform FindChild(string path)
        {
            return Find(path);
        }

        public void Translate(Vector3 translation)
        {
            position += translation;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awake, m_live, m_started;

        /// <summary>
        /// Calls a script message by name, whatever its access; a script without it is skipped.
        /// </summary>
        internal void Send(string message, params object[] args)
        {
            var method = GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (method != null)
            {
                method.Invoke(this, args);
            }
        }
    }

    /// <summary>
    /// The host's part: the scene's root objects, script messages and the frame step. Nothing
    /// gets a message until Play.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> s_scene = new List<GameObject>();
        private static bool s_playing;
        private static HashSet<(BoxCollider, BoxCollider)> s_touching = new HashSet<(BoxCollider, BoxCollider)>();

        /// <summary>
        /// What has played (animators, sounds, particles), for the host's screen print.
        /// </summary>
        public static readonly List<string> Played = new List<string>();

        /// <summary>
        /// Sets the engine going: the scene's active objects are woken and enabled.
        /// </summary>
        public static void Play()
        {
            s_playing = true;
            s_scene.ToList().ForEach(Refresh);
        }

        /// <summary>
        /// One frame: Start where it is due, Update, then the trigger check.
        /// </summary>
        public static void Step(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            foreach (var b in Live().Where(b => !b.m_started))
            {
                if (b.m_live)
                {
                    b.m_started = true;
                    b.Send("Start");
                }
            }
            foreach (var b in Live().Where(b => b.m_started))
            {
                if (b.m_live)
                {
                    b.Send("Update");
                }
            }
            // Triggers are checked after every Update here; in Unity's frame loop the physics step
            // that sends OnTriggerEnter runs before Update.
            Touch();
        }

        /// <summary>
        /// Empties the scene, the assets and the host's state, so a test can build a new scene.
        /// </summary>
        public static void Clear()
        {
            s_playing = false;
            s_scene.ToList().ForEach(Object.Destroy);
            Resources.s_assets.Clear();
            s_touching.Clear();
            Input.s_axes.Clear();
            Played.Clear();
            Time.timeScale = 1;
        }

        /// <summary>
        /// Every object in the scene, active or not, depth first.
        /// </summary>
        public static List<GameObject> Objects()
        {
            var all = new List<GameObject>();
            s_scene.ToList().ForEach(go => Collect(go.transform, all));
            return all;
        }

        public static string PathOf(GameObject go)
        {
            var parent = go.transform.parent;
            return parent == null ? go.name : PathOf(parent.gameObject) + "/" + go.name;
        }

        internal static void Collect(Transform t, List<GameObject> all)
        {
            all.Add(t.gameObject);
            t.m_children.ForEach(c => Collect(c, all));
        }

        /// <summary>
        /// Sends Awake and OnEnable to the scripts that have just come alive under go, and
        /// OnDisable to those that have just stopped being so.
        /// </summary>
        internal static void Refresh(GameObject go)
        {
            var root = go.transform;
            while (root.parent != null)
            {
                root = root.parent;
            }
            var live = s_playing && !go.m_destroyed && go.activeInHierarchy && s_scene.Contains(root.gameObject);
            foreach (var b in go.GetComponents<MonoBehaviour>().Where(b => b.m_live != live))
            {
                b.m_live = live;
                if (live && !b.m_awake)
                {
                    b.m_awake = true;
                    b.Send("Awake");
                }
                if (s_playing)
                {
                    // OnEnable and OnDisable go to scripts whatever their enabled flag; Unity
                    // sends neither to a behaviour whose enabled is false.
                    b.Send(live ? "OnEnable" : "OnDisable");
                }
            }
            go.transform.m_children.ToList().ForEach(c => Refresh(c.gameObject));
        }

        private static List<MonoBehaviour> Live()
        {
            return Objects().SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(b => b.m_live && b.enabled).ToList();
        }

        /// <summary>
        /// Two enabled boxes on active objects, one of them a trigger, that have just started to
        /// overlap send OnTriggerEnter to the scripts on each one's object.
        /// </summary>
        private static void Touch()
        {
            var boxes = Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<BoxCollider>()).Where(c => c.enabled).ToList();
            var touching = new HashSet<(BoxCollider, BoxCollider)>();
            for (var i = 0; i < boxes.Count; i++)
            {
                for (var j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider a = boxes[i], b = boxes[j];
                    // No Rigidbody is needed here, and only OnTriggerEnter is sent; Unity reports
                    // a trigger only when one of the two objects has a Rigidbody, and also sends
                    // OnTriggerStay and OnTriggerExit.
                    if ((a.isTrigger || b.isTrigger) && a.Overlaps(b) && touching.Add((a, b)) && !s_touching.Contains((a, b)))
                    {
                        Enter(a, b);
                        Enter(b, a);
                    }
                }
            }
            s_touching = touching;
        }

        private static void Enter(Collider self, Collider other)
        {
            // A collider that an earlier call of the same check disabled sends nothing.
            if (self.enabled && other.enabled)
            {
                foreach (var b in self.gameObject.GetComponents<MonoBehaviour>().Where(b => b.m_live))
                {
                    b.Send("OnTriggerEnter", other);
                }
            }
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> s_assets = new Dictionary<string, GameObject>();

        /// <summary>
        /// For the host: makes a prefab an asset under path, outside the scene.
        /// </summary>
        public static void Add(string path, GameObject prefab)
        {
            Engine.s_scene.Remove(prefab);
            s_assets[path] = prefab;
        }

        public static T Load<T>(string path) where T : Object
        {
            return s_assets.TryGetValue(path, out var asset) ? asset as T : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            // A plain prefix match, so "Mon" also finds "Monster" and "Monsters/a"; Unity's
            // LoadAll takes the path as a folder or file.
            return s_assets.Where(a => a.Key.StartsWith(path)).Select(a => a.Value).OfType<T>().ToArray();
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        /// <summary>
        /// Boxes of size around their objects' world positions.
        /// </summary>
        internal bool Overlaps(BoxCollider other)
        {
            Vector3 a = transform.position, b = other.transform.position;
            // Size is used as it stands; Unity scales a BoxCollider by its transform's scale and
            // shifts it by its center, and rotation turns it.
            return Math.Abs(a.x - b.x) * 2 < size.x + other.size.x
                && Math.Abs(a.y - b.y) * 2 < size.y + other.size.y
                && Math.Abs(a.z - b.z) * 2 < size.z + other.size.z;
        }
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting;
        public int sortingOrder;
    }

    public class Renderer : Component
    {
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Animator : Behaviour
    {
        public float speed = 1;

        public void Play(int stateNameHash)
        {
            Engine.Played.Add("Animator " + name);
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play()
        {
            Engine.Played.Add("AudioSource " + clip.name);
        }
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
            Engine.Played.Add("ParticleSystem " + name);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 one
        {
            get { return new Vector3(1, 1, 1); }
        }

        public static Vector3 back
        {
            get { return new Vector3(0, 0, -1); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    public class AnimationCurve
    {
        private readonly Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_keys = keys;
        }

        /// <summary>
        /// Linear between keys; the end values hold outside them.
        /// </summary>
        public float Evaluate(float time)
        {
            if (time <= m_keys[0].time)
            {
                return m_keys[0].value;
            }
            for (var i = 1; i < m_keys.Length; i++)
            {
                if (time < m_keys[i].time)
                {
                    Keyframe a = m_keys[i - 1], b = m_keys[i];
                    // Unity's AnimationCurve runs a smooth curve through the keys by their
                    // tangents, so values between keys differ from this straight line.
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            }
            return m_keys[m_keys.Length - 1].value;
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1;
    }

    public static class Application
    {
        public static int targetFrameRate;
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max)
        {
            // Math.Clamp throws an ArgumentException when min is greater than max; Unity's
            // Mathf.Clamp throws nothing.
            return Math.Clamp(value, min, max);
        }
    }

    public static class Random
    {
        private static System.Random s_random = new System.Random();

        public static int seed
        {
            set { s_random = new System.Random(value); }
        }

        public static float Range(float min, float max)
        {
            // NextDouble is below 1, so max itself never comes back; Unity's float Range can
            // return max.
            return min + (float)s_random.NextDouble() * (max - min);
        }

        public static int Range(int min, int max)
        {
            return s_random.Next(min, max);
        }
    }

    public static class Input
    {
        internal static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

        public static float GetAxis(string axisName)
        {
            return s_axes.TryGetValue(axisName, out var value) ? value : 0;
        }

        /// <summary>
        /// For the host: what the axis reads from now on.
        /// </summary>
        public static void SetAxis(string axisName, float value)
        {
            s_axes[axisName] = value;
        }
    }

    /// <summary>
    /// Integers kept as "key=value" lines in a file; Save writes it and a later start reads it.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string s_path = "playerprefs.txt";
        private static Dictionary<string, int> s_values;

        /// <summary>
        /// For the host: the file that holds the prefs; they are read from it anew.
        /// </summary>
        public static string FilePath
        {
            set
            {
                s_path = value;
                s_values = null;
            }
        }

        private static Dictionary<string, int> Values
        {
            get
            {
                return s_values ??= System.IO.File.Exists(s_path)
                    ? System.IO.File.ReadAllLines(s_path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                    : new Dictionary<string, int>();
            }
        }

        public static int GetInt(string key)
        {
            return Values.TryGetValue(key, out var value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            // The value stays in memory until Save; Unity also writes PlayerPrefs to disk when the
            // application quits, which never happens here.
            Values[key] = value;
        }

        public static void Save()
        {
            System.IO.File.WriteAllLines(s_path, Values.Select(p => p.Key + "=" + p.Value));
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public GameObject pointerPress;
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
