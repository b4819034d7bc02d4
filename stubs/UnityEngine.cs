// Stand-in for the Unity engine (UnityEngine): a plain replacement, not the engine, with only the
// members the game's scripts call. Objects live in one scene; StandInPlayer runs its frames
// (Start, coroutines, end of frame) and clears it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    /// <summary>
    /// Unlike Unity, this stub does not overload == or the bool conversion, so a destroyed object
    /// does not compare equal to null; only its destroyed flag changes, and activeInHierarchy is
    /// what reads that flag.
    /// </summary>
    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            // The copy stays inactive until its fields point at the copied objects and it is
            // under parent, so no Awake runs before that.
            GameObject copy = original.CloneTree(map, false);
            copy.name = original.name + "(Clone)";
            foreach (Component component in map.Values.OfType<Component>())
            {
                for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(component) is Object target && map.TryGetValue(target, out Object mapped))
                            field.SetValue(component, mapped);
                    }
                }
            }
            copy.transform.parent = parent;
            copy.SetActive(original.activeSelf);
            return copy;
        }

        /// <summary>
        /// Destruction is immediate here, while Unity waits until after the current Update loop.
        /// The object leaves the scene and its coroutines end at once; a component is dropped from
        /// its object's list at once.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
                gameObject.DestroyTree();
            else if (obj is Component component)
                component.gameObject.components.Remove(component);
            obj.destroyed = true;
        }

        /// <summary>
        /// This body is empty: unlike Unity, nothing is kept across scene loads, and ClearScene
        /// destroys these objects with the rest.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            StandInPlayer.objects.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Unity also sends OnEnable and OnDisable and stops coroutines on deactivation; this stub
        /// only runs Awake through Wake.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            StandInPlayer.Wake(this);
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            StandInPlayer.Wake(this);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        internal GameObject CloneTree(Dictionary<Object, Object> map, bool active)
        {
            var copy = new GameObject(name) { activeSelf = active };
            map[this] = copy;
            map[transform] = copy.transform;
            foreach (Component component in components.Where(c => c != transform))
            {
                Component clone = component.Clone();
                clone.gameObject = copy;
                clone.awoken = clone.started = false;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in transform.children)
                child.gameObject.CloneTree(map, child.gameObject.activeSelf).transform.parent = copy.transform;
            return copy;
        }

        internal void DestroyTree()
        {
            destroyed = true;
            transform.parent = null;
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.DestroyTree();
            StandInPlayer.objects.Remove(this);
            StandInPlayer.coroutines.RemoveAll(c => c.owner.gameObject == this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        internal bool awoken, started;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        // A field-by-field copy; Instantiate then points the fields at the copied objects.
        internal virtual Component Clone()
        {
            // MemberwiseClone copies every field, private and unserialized ones too, and shares
            // the contents of reference fields such as lists, whereas Unity copies only serialized
            // fields.
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform mParent;

        public Transform parent
        {
            get { return mParent; }
            set
            {
                mParent?.children.Remove(this);
                mParent = value;
                mParent?.children.Add(this);
                StandInPlayer.Wake(gameObject);
            }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// On a root transform mParent is null and this throws, whereas Unity moves a root object
        /// to the front of the scene's root order.
        /// </summary>
        public void SetAsFirstSibling()
        {
            mParent.children.Remove(this);
            mParent.children.Insert(0, this);
        }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Unity logs an error and does not start a coroutine on an inactive object; this stub
        /// starts it anyway, running it to its first yield at once.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            StandInPlayer.coroutines.Add(coroutine);
            StandInPlayer.Resume(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            StandInPlayer.coroutines.Remove(routine);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal float resumeAt;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    public class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        internal static float time;
    }

    /// <summary>
    /// Stand-in only: what the Unity player does between frames. Frame runs one frame; ClearScene
    /// destroys every object and ends every coroutine.
    /// </summary>
    public static class StandInPlayer
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static int frameCount;

        /// <summary>
        /// Only Start and coroutines run here; unlike Unity, no Update, LateUpdate or other
        /// per-frame message reaches a behaviour.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (GameObject gameObject in objects.ToArray())
            {
                foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (behaviour.awoken && !behaviour.started && gameObject.activeInHierarchy)
                    {
                        behaviour.started = true;
                        Call(behaviour, "Start");
                    }
                }
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                // This stub understands only null, WaitForSeconds, WaitUntil and
                // WaitForEndOfFrame. A coroutine that yields anything else, such as another
                // Coroutine or IEnumerator, is never resumed here, while Unity waits on those.
                bool ready = coroutine.routine.Current switch
                {
                    null => coroutine.frame < frameCount,
                    WaitForSeconds _ => Time.time >= coroutine.resumeAt,
                    WaitUntil wait => coroutine.frame < frameCount && wait.predicate(),
                    _ => false,
                };
                if (ready && coroutines.Contains(coroutine))
                    Resume(coroutine);
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.routine.Current is WaitForEndOfFrame && coroutines.Contains(coroutine))
                    Resume(coroutine);
            }
        }

        public static void ClearScene()
        {
            foreach (GameObject gameObject in objects.ToArray())
                gameObject.DestroyTree();
            coroutines.Clear();
        }

        internal static void Resume(Coroutine coroutine)
        {
            bool running;
            try
            {
                running = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.Write(e.ToString(), LogType.Exception);
                running = false;
            }
            if (!running)
            {
                coroutines.Remove(coroutine);
                return;
            }
            coroutine.frame = frameCount;
            if (coroutine.routine.Current is WaitForSeconds wait)
                coroutine.resumeAt = Time.time + wait.seconds;
        }

        // Awake runs once on each behaviour whose object is, or becomes, active in the hierarchy.
        internal static void Wake(GameObject gameObject)
        {
            if (!gameObject.activeInHierarchy)
                return;
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!behaviour.awoken)
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
            }
            foreach (Transform child in gameObject.transform.children.ToArray())
                Wake(child.gameObject);
        }

        private static void Call(MonoBehaviour behaviour, string method)
        {
            for (Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (info == null)
                    continue;
                try
                {
                    info.Invoke(behaviour, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.Write(e.InnerException.ToString(), LogType.Exception);
                }
                return;
            }
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : random.Next(minInclusive, maxExclusive);
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)(random.Next() / (double)(int.MaxValue - 1)) * (maxInclusive - minInclusive);
        }
    }

    [Serializable]
    public struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public static class Mathf
    {
        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }

        internal static void Write(object message, LogType type)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, Environment.StackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        // Unity takes these from the player settings; here the host program sets them.
        public static string identifier { get; set; } = "com.example.game";
        public static string version { get; set; } = "1.0.0";
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game", "persistent");
        public static string streamingAssetsPath { get; set; } = Path.Combine(Path.GetTempPath(), "game", "StreamingAssets");
        public static string resourcesPath { get; set; } = Path.Combine(Path.GetTempPath(), "game", "Resources");

        // No browser here: the address is logged.
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL " + url);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            // Only text assets load here; any other type gives null, where Unity would load that
            // asset type.
            if (typeof(T) != typeof(TextAsset) || !Directory.Exists(Application.resourcesPath))
                return null;
            foreach (string file in Directory.EnumerateFiles(Application.resourcesPath, "*", SearchOption.AllDirectories))
            {
                string relative = Path.GetRelativePath(Application.resourcesPath, file).Replace('\\', '/');
                if (Path.ChangeExtension(relative, null) == path)
                    return new TextAsset(File.ReadAllText(file)) as T;
            }
            return null;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }

        // Width and height come from the PNG header (IHDR), big-endian at bytes 16 and 20.
        internal Texture2D(byte[] png)
        {
            width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
            height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
        }
    }

    // Blank placeholder: no art in this build.
    public class Sprite : Object { }

    public class Animator : Behaviour
    {
        private Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        public void SetTrigger(string name) { parameters[name] = true; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out bool value) && value; }

        internal override Component Clone()
        {
            var copy = (Animator)base.Clone();
            copy.parameters = new Dictionary<string, bool>(parameters);
            return copy;
        }
    }
}
