// Stand-in for the Unity engine (UnityEngine), which is not rebuilt here: only what the game's scripts and the
// example call, and the host's frame loop (Host) that runs Start, Update and coroutines and presses the mouse button.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

        /// <summary>
        /// Only a GameObject is removed here, and at once; Unity also destroys a component passed
        /// in, and it puts off destruction until the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go) go.Remove();
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject copy = Copy(original, parent);
            copy.name += "(Clone)";
            copy.RunAwake();
            return copy;
        }

        private static GameObject Copy(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name);
            copy.activeSelf = original.activeSelf;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.SetParent(parent);
            // Components are copied with MemberwiseClone, so their awoken and started flags come
            // along. A clone of an awoken object therefore gets no Awake or Start, unlike Unity,
            // which runs both on each clone.
            foreach (Component c in original.components.Skip(1)) copy.components.Add(c.CloneTo(copy));
            foreach (Transform child in original.transform.children) Copy(child.gameObject, copy.transform);
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return GameObject.all.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();

        public Transform transform { get; private set; }
        public bool activeSelf { get; internal set; }
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        /// <summary>
        /// No OnEnable or OnDisable is called, unlike Unity, which sends them when the active state
        /// changes.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            RunAwake();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            RunAwake();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// With no receiver this does nothing, while Unity by default logs an error when no
        /// component has the method.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy) return;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList()) b.Call(methodName, value);
        }

        // Awake when the object first becomes active in the scene.
        internal void RunAwake()
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
            {
                if (!activeInHierarchy) return;
                if (b.awoken) continue;
                b.awoken = true;
                b.Call("Awake");
            }
            foreach (Transform child in transform.children.ToList()) child.gameObject.RunAwake();
        }

        internal void Remove()
        {
            foreach (Transform child in transform.children.ToList()) child.gameObject.Remove();
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>()) if (b.awoken) b.Call("OnDestroy");
            foreach (Component c in components) c.destroyed = true;
            destroyed = true;
            all.Remove(this);
            if (transform.parent != null) transform.parent.children.Remove(transform);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component CloneTo(GameObject go)
        {
            Component c = (Component)MemberwiseClone();
            c.gameObject = go;
            return c;
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get; private set; }
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent)
        {
            // The local position, rotation and scale stay as they were, unlike Unity's SetParent,
            // which by default keeps the world position and changes the local values.
            if (parent != null) parent.children.Remove(this);
            parent = newParent;
            if (parent != null) parent.children.Add(this);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        public void StartCoroutine(IEnumerator routine) { Host.Step(new Host.Routine { owner = this, routine = routine }); }

        internal object Call(string method, params object[] args)
        {
            MethodInfo m = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
            return m == null ? null : m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class Collider : Component { }

    // The host's frame loop: each frame waits for the requests on their way, then runs Start, Update and the coroutines.
    public static class Host
    {
        internal class Routine { public MonoBehaviour owner; public IEnumerator routine; public int resumeFrame; public float resumeAt; }

        private static List<Routine> routines = new List<Routine>();

        public static int frameCount { get; private set; }

        internal static void Step(Routine r)
        {
            if (!r.routine.MoveNext()) return;
            // Any yielded value but WaitForSeconds waits exactly one frame, while Unity waits for
            // a yielded WWW to finish; here a WWW is done by then because Frame first waits for
            // all requests.
            WaitForSeconds wait = r.routine.Current as WaitForSeconds;
            r.resumeFrame = frameCount + 1;
            r.resumeAt = wait == null ? 0 : Time.time + wait.seconds;
            routines.Add(r);
        }

        public static void Frame()
        {
            WWW.WaitAll();
            frameCount++;
            List<MonoBehaviour> behaviours = GameObject.all.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                IEnumerator start = b.Call("Start") as IEnumerator;
                if (start != null) b.StartCoroutine(start);
            }
            foreach (MonoBehaviour b in behaviours) if (b && b.gameObject.activeInHierarchy) b.Call("Update");
            List<Routine> current = routines;
            routines = new List<Routine>();
            foreach (Routine r in current)
            {
                if (!r.owner || !r.owner.gameObject.activeInHierarchy) continue;
                if (frameCount >= r.resumeFrame && Time.time >= r.resumeAt) Step(r);
                else routines.Add(r);
            }
            Input.mouseButtonUp = false;
        }

        public static void Run(float seconds)
        {
            for (float end = Time.time + seconds; Time.time < end;) Frame();
        }

        // The mouse button goes up in one frame.
        public static void Click()
        {
            Input.mouseButtonUp = true;
            Frame();
        }
    }

    public static class Time
    {
        /// <summary>
        /// A fixed step a frame, unlike Unity's, which follows real time, so Host.Run(3) runs about
        /// 150 frames.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time => Host.frameCount * deltaTime;
    }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Input
    {
        internal static bool mouseButtonUp;

        /// <summary>
        /// Only button 0 can report up, unlike Unity, which reports the other buttons too.
        /// </summary>
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseButtonUp;
    }

    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private static readonly List<Task> loading = new List<Task>();
        private readonly Task task;

        public string text { get; private set; }
        public string error { get; private set; }
        public bool isDone => task.IsCompleted;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, byte[] postData)
        {
            task = Load(url, postData);
            loading.Add(task);
        }

        private async Task Load(string url, byte[] postData)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
                text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public void Dispose() { task.Dispose(); }

        internal static void WaitAll()
        {
            Task.WaitAll(loading.ToArray());
            loading.Clear();
        }
    }

    public static class Application
    {
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OnlineLevelChallenge");
    }

    // Kept in a file under persistentDataPath.
    public static class PlayerPrefs
    {
        private static string file;
        private static Dictionary<string, string> prefs;

        private static Dictionary<string, string> Prefs
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (path != file)
                {
                    file = path;
                    prefs = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => int.Parse(GetString(key, defaultValue.ToString()));
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static string GetString(string key, string defaultValue = "") { string value; return Prefs.TryGetValue(key, out value) ? value : defaultValue; }

        /// <summary>
        /// Each set or delete writes the file at once, while Unity keeps changes in memory until
        /// PlayerPrefs.Save or quitting.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Prefs[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Prefs.Remove(key);
            Save();
        }

        private static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, JsonSerializer.Serialize(prefs));
        }
    }

    // A prefab is a text file under Resources: one line a component ("component UIWidget") or a child ("child Top").
    public static class Resources
    {
        public static T[] LoadAll<T>(string path) where T : Object
        {
            GameObject root = new GameObject("Resources");
            root.SetActive(false);
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", path), "*.prefab").OrderBy(f => f))
            {
                GameObject prefab = new GameObject(Path.GetFileNameWithoutExtension(file));
                prefab.transform.SetParent(root.transform);
                foreach (string[] line in File.ReadAllLines(file).Select(l => l.Split(' ')))
                {
                    if (line[0] == "component") prefab.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(line[1])).First(t => t != null));
                    if (line[0] == "child") new GameObject(line[1]).transform.SetParent(prefab.transform);
                }
            }
            return root.transform.children.Select(t => t.gameObject).OfType<T>().ToArray();
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }

    public struct Vector2
    {
        public float x, y;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);

        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, z, w); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        private static Scene active;

        public static Scene GetActiveScene() => active;

        // Destroys the objects of the scene that was loaded; the host builds the new scene's objects.
        public static void LoadScene(string sceneName)
        {
            foreach (GameObject go in GameObject.all.Where(go => go.transform.parent == null).ToList()) Object.Destroy(go);
            // The new name holds at once and no objects of the new scene are made, while Unity
            // finishes the load in a later frame.
            active.name = sceneName;
        }
    }
}
