// Stand-in for the Unity engine, which runs only inside the Unity editor or player: the members the
// scripts in src/ call, plus Engine, which runs frames the way Unity does for the example.
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static T Instantiate<T>(T original) where T : Object
        {
            var copy = (T)original.Clone();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>
        /// Removes the object and its children from the scene at once, while Unity waits until the
        /// end of the frame. Passing a component does nothing here, whereas Unity would remove that
        /// component.
        /// </summary>
        public static void Destroy(Object obj) => (obj as GameObject)?.Leave();

        internal virtual Object Clone() => (Object)MemberwiseClone();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new();
        public Transform transform { get; private set; }
        public string tag = "Untagged";
        bool activeSelf = true;

        public GameObject(string name, params Type[] components) : this(name, true, components) { }

        internal GameObject(string name, bool inScene, params Type[] types)
        {
            this.name = name;
            transform = (Transform)AddComponent(types.FirstOrDefault(typeof(Transform).IsAssignableFrom) ?? typeof(Transform));
            foreach (var type in types.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(type);
            if (inScene)
                Engine.objects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => activeSelf = value;

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        /// <summary>
        /// Includes components on inactive children, unlike Unity's parameterless overload, which
        /// skips them.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => Tree().SelectMany(g => g.components.OfType<T>()).ToArray();

        /// <summary>
        /// Matches only the object's own name; Unity also accepts a path with slashes.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

        internal override Object Clone() => Copy(null);

        GameObject Copy(Transform parent)
        {
            var copy = (GameObject)MemberwiseClone();
            copy.components = components.Select(c => c.CopyTo(copy)).ToList();
            copy.transform = copy.GetComponent<Transform>();
            copy.transform.children = new();
            copy.transform.parent = parent;
            parent?.children.Add(copy.transform);
            Engine.objects.Add(copy);
            foreach (var child in transform.children)
                child.gameObject.Copy(copy.transform);
            return copy;
        }

        internal void Leave()
        {
            foreach (var g in Tree())
                Engine.objects.Remove(g);
            transform.parent?.children.Remove(transform);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component CopyTo(GameObject owner)
        {
            var copy = Copy();
            copy.gameObject = owner;
            return copy;
        }

        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            Engine.Step(routine);
            return new Coroutine(routine);
        }

        public void StopCoroutine(Coroutine coroutine) => Engine.Stop(coroutine.routine);
    }

    public record Coroutine(System.Collections.IEnumerator routine);

    public record WaitForSeconds(float seconds);

    public class Transform : Component
    {
        internal Transform parent;
        internal List<Transform> children = new();
        Vector3 localPosition;
        public Vector3 eulerAngles { get; set; }
        public Vector3 localScale { get; set; } = new(1, 1, 1);

        public Vector3 position
        {
            // Adds the parent's position only and ignores the parent's rotation and scale, which
            // Unity applies.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform newParent)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = world;
        }
    }

    public class RectTransform : Transform { }
    public class Canvas : Component { }

    public class Camera : Component
    {
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        Material shared = new();
        bool own;

        // As in Unity, reading material gives this renderer a copy of its own, made once.
        public Material material
        {
            get
            {
                if (!own)
                    shared = Instantiate(shared);
                own = true;
                return shared;
            }
            set { shared = value; own = false; }
        }

        public Material sharedMaterial => shared;

        internal override Component Copy()
        {
            var copy = (Renderer)base.Copy();
            copy.own = false;
            return copy;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        internal string[] states;
    }

    public class Animator : Component
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public string state { get; private set; } = "";

        public void Play(string stateName)
        {
            if (runtimeAnimatorController?.states.Contains(stateName) == true)
                state = stateName;
            else
                Debug.LogWarning("Animator.Play: state " + stateName + " could not be found");
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color red => new(1, 0, 0, 1);
        public static Color white => new(1, 1, 1, 1);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Rect
    {
        public float x, y, width, height;
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1920 by 1080 here, whereas Unity reports the real display size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine(message);
    }

    public static class JsonUtility
    {
        // Like JsonUtility, reads public fields.
        static readonly JsonSerializerOptions options = new() { IncludeFields = true };

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public static class Resources
    {
        // path.json or path.txt gives a TextAsset, path.prefab a GameObject that is not in the scene,
        // path.controller an animator controller; anything else null.
        public static Object Load(string path)
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            var file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null)
                return null;
            var name = Path.GetFileNameWithoutExtension(file);
            var lines = File.ReadAllLines(file).Where(l => l.Trim() != "").ToArray();
            return Path.GetExtension(file) switch
            {
                ".json" or ".txt" => new TextAsset { name = name, text = File.ReadAllText(file) },
                ".prefab" => Prefab(name, lines),
                ".controller" => new RuntimeAnimatorController { name = name, states = lines.Select(l => l.Trim()).ToArray() },
                _ => null,
            };
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        // A line an object: its path below the root (empty for the root), a colon, its components.
        static GameObject Prefab(string name, string[] lines)
        {
            var objects = new Dictionary<string, GameObject>();
            foreach (var line in lines)
            {
                var path = line[..line.IndexOf(':')].Trim();
                var types = line[(line.IndexOf(':') + 1)..].Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .Select(n => typeof(Object).Assembly.GetTypes().First(t => t.Name == n)).ToArray();
                var cut = path.LastIndexOf('/');
                var gameObject = new GameObject(path == "" ? name : path[(cut + 1)..], false, types);
                if (path != "")
                    gameObject.transform.SetParent(objects[cut < 0 ? "" : path[..cut]].transform);
                objects[path] = gameObject;
            }
            return objects[""];
        }
    }

    public class GUIStyle
    {
        public int fontSize;
    }

    public class GUISkin
    {
        public GUIStyle label = new(), button = new(), box = new();
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
        public static GUISkin skin = new();
    }

    public record Window(string title, List<string> labels);

    public static class GUILayout
    {
        public static Rect Window(int id, Rect clientRect, GUI.WindowFunction func, string text)
        {
            Engine.windows.Add(new(text, new()));
            func(id);
            return clientRect;
        }

        public static void Label(string text) => Engine.windows[^1].labels.Add(text);
    }

    // Unity's player loop, which the example drives: one call, one frame of 1/60 s.
    public static class Engine
    {
        internal static List<GameObject> objects = new();
        internal static List<Window> windows = new();
        static List<(System.Collections.IEnumerator routine, double due)> coroutines = new();
        static double time;

        public static IReadOnlyList<Window> Windows => windows;

        // Begins again with an empty scene, nothing in the camera's view, at time 0.
        public static void Reset()
        {
            objects.Clear();
            windows.Clear();
            coroutines.Clear();
            time = 0;
            SceneManagement.SceneManager.LoadScene(null);
            Vuforia.TrackerManager.Instance.GetStateManager().InView.Clear();
        }

        public static void Frame()
        {
            time += 1.0 / 60;
            var behaviours = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            behaviours.ForEach(b => Call(b, "Update"));
            foreach (var c in coroutines.Where(c => c.due <= time + 1e-6).ToList())
            {
                coroutines.Remove(c);
                Step(c.routine);
            }
            windows.Clear();
            behaviours.ForEach(b => Call(b, "OnGUI"));
        }

        internal static void Step(System.Collections.IEnumerator routine)
        {
            if (routine.MoveNext())
                coroutines.Add((routine, time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
        }

        internal static void Stop(System.Collections.IEnumerator routine) => coroutines.RemoveAll(c => c.routine == routine);

        // Like Unity, a script's exception is logged and the frame goes on.
        static void Call(MonoBehaviour behaviour, string method)
        {
            try
            {
                behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // Scenes are engine data: loading one only makes it the active scene.
    public record struct Scene(string name);

    public static class SceneManager
    {
        static Scene active;
        public static Scene GetActiveScene() => active;
        public static Scene GetSceneByName(string name) => new(name);
        /// <summary>
        /// Takes effect immediately and keeps every object in the scene. Unity finishes the load on
        /// the next frame and destroys the previous scene's objects.
        /// </summary>
        public static void LoadScene(string sceneName) => active = new(sceneName);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> listeners = new();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => listeners.ToList().ForEach(l => l());
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Button : Component
    {
        public Events.UnityEvent onClick = new();

        internal override Component Copy()
        {
            var copy = (Button)base.Copy();
            copy.onClick = new();
            return copy;
        }
    }
}
