// Stand-in for the engine's player loop: object registry, scene loading from the Player's scene list, frames and end-of-frame destroys.
using System;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Invocation { public string method; public float time, repeat; }

        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        static readonly List<SceneLoad> s_Loads = new List<SceneLoad>();
        internal static bool Loading;
        internal static Scene s_Active;
        internal static readonly List<Scene> s_Loaded = new List<Scene>();

        class SceneLoad { public int index; public LoadSceneMode mode; public AsyncOperation op; }

        /// <summary>The scene list: one entry per scene name, in build order. Each builds its objects.</summary>
        public static readonly List<KeyValuePair<string, Action>> Scenes = new List<KeyValuePair<string, Action>>();
        /// <summary>Called once a frame after LateUpdate (tweens run here).</summary>
        public static event Action OnFrame;
        /// <summary>Work handed to the main thread from other threads, run at the start of the next frame.</summary>
        public static readonly List<Action> MainThread = new List<Action>();

        internal static void SetRoot(GameObject go, Scene from, Scene to)
        {
            if (to.m_Handle == 0) s_Roots.Remove(go);
            else if (!s_Roots.Contains(go)) s_Roots.Add(go);
        }

        internal static Scene ActiveSceneForNew() { return s_Loading.m_Handle != 0 ? s_Loading : s_Active; }
        static Scene s_Loading;

        public static IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject r in s_Roots.ToArray())
                foreach (Transform t in Walk(r.transform)) yield return t.gameObject;
        }
        static IEnumerable<Transform> Walk(Transform t)
        {
            if (t.gameObject.m_Destroyed) yield break;
            yield return t;
            foreach (Transform c in t.m_Children.ToArray()) foreach (Transform d in Walk(c)) yield return d;
        }
        public static IEnumerable<GameObject> Roots { get { return s_Roots.Where(r => !r.m_Destroyed).ToArray(); } }

        internal static void Track(Behaviour b) { s_Behaviours.Add(b); }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "::" + name;
            MethodInfo m;
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue(key, out m)) return m;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                s_Methods[key] = m;
            }
            return m;
        }

        internal static void Call(Component c, string name, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return;
            try
            {
                object r = m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
                if (r is System.Collections.IEnumerator && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine((System.Collections.IEnumerator)r);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        // Unity gives serialized fields their empty values: strings "", arrays and lists empty, serializable classes an instance.
        internal static void InitSerialized(object o)
        {
            InitSerialized(o, 0);
        }
        static void InitSerialized(object o, int depth)
        {
            if (depth > 6) return;
            foreach (FieldInfo f in Clone.Fields(o.GetType(), true))
            {
                if (f.GetValue(o) != null) continue;
                Type t = f.FieldType;
                object v = null;
                if (t == typeof(string)) v = "";
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (typeof(Object).IsAssignableFrom(t)) continue;
                else if (t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null) v = Activator.CreateInstance(t);
                if (v == null) continue;
                f.SetValue(o, v);
                if (!(v is string) && !(v is Array) && !(v is System.Collections.IList)) InitSerialized(v, depth + 1);
            }
        }

        internal static void DestroyLater(Object o, float t) { s_Destroys.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            GameObject go = o as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) go.DisableTree();
                foreach (Transform c in go.transform.m_Children.ToArray()) DestroyNow(c.gameObject);
                foreach (Component c in go.m_Components.ToArray()) DestroyNow(c);
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                s_Roots.Remove(go);
                go.m_Destroyed = true;
                return;
            }
            Behaviour b = o as Behaviour;
            if (b != null)
            {
                if (b.m_IsEnabled) b.DoDisable();
                if (b.m_Awoken) Call(b, "OnDestroy");
                if (b is MonoBehaviour) { ((MonoBehaviour)b).StopAllCoroutines(); ((MonoBehaviour)b).CancelInvoke(); }
            }
            Component c2 = o as Component;
            if (c2 != null && c2.gameObject != null && !(c2 is Transform)) c2.gameObject.m_Components.Remove(c2);
            o.m_Destroyed = true;
        }

        // ---- scenes ----

        internal static int IndexOf(string name) { return Scenes.FindIndex(s => s.Key == name); }

        internal static AsyncOperation Load(int index, LoadSceneMode mode, bool async)
        {
            // An index outside the scene list throws here. Unity's SceneManager.LoadScene instead
            // logs an error and loads nothing.
            if (index < 0 || index >= Scenes.Count) throw new ArgumentException("Scene index " + index + " is not in the scene list");
            SceneLoad l = new SceneLoad { index = index, mode = mode, op = new AsyncOperation() };
            s_Loads.Add(l);
            return l.op;
        }

        static void ProcessLoads()
        {
            foreach (SceneLoad l in s_Loads.ToArray())
            {
                l.op.m_Progress = 0.9f;
                if (!l.op.allowSceneActivation) continue;
                s_Loads.Remove(l);
                BuildScene(l.index, l.mode);
                l.op.m_Progress = 1f; l.op.m_Done = true;
            }
        }

        /// <summary>Builds a scene from the scene list now: its objects, the filled references, then Awake/OnEnable.</summary>
        public static void BuildScene(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject r in s_Roots.ToArray())
                    if (r.scene.m_Handle != Scene.DontDestroy.m_Handle) DestroyNow(r);
                s_Loaded.Clear();
            }
            Scene scene = new Scene(Scenes[index].Key, index);
            s_Loaded.Add(scene);
            if (mode == LoadSceneMode.Single) s_Active = scene;
            s_Loading = scene; Loading = true;
            try { Scenes[index].Value(); SceneWiring.Fill(scene); }
            finally { Loading = false; s_Loading = default(Scene); }
            foreach (GameObject r in s_Roots.ToArray()) if (r.scene.m_Handle == scene.m_Handle) r.AwakeTree();
        }

        // ---- frames ----

        /// <summary>Runs one frame: Start, Update, coroutines, Invoke, LateUpdate, tweens, end of frame, destroys.</summary>
        public static void Frame()
        {
            Time.BeginFrame();
            Action[] work;
            lock (MainThread) { work = MainThread.ToArray(); MainThread.Clear(); }
            foreach (Action a in work) a();
            ProcessLoads();
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            Behaviour[] all = s_Behaviours.ToArray();
            foreach (Behaviour b in all)
                if (!b.m_Started && b.m_IsEnabled && b.gameObject.activeInHierarchy) { b.m_Started = true; Call(b, "Start"); }
            foreach (Behaviour b in all) if (b.m_Started && b.m_IsEnabled && !b.m_Destroyed && b.gameObject.activeInHierarchy) Call(b, "Update");
            foreach (MonoBehaviour m in all.OfType<MonoBehaviour>())
            {
                if (m.m_Destroyed || !m.gameObject.activeInHierarchy) continue;
                foreach (Coroutine c in m.m_Coroutines.ToArray()) if (!c.WaitsForEndOfFrame) c.Resume();
                foreach (Invocation i in m.m_Invokes.ToArray())
                {
                    if (m.m_Destroyed || Time.time < i.time || !m.m_Invokes.Contains(i)) continue;
                    if (i.repeat < 0) m.m_Invokes.Remove(i); else i.time += Mathf.Max(i.repeat, 0.0001f);
                    Call(m, i.method);
                }
            }
            foreach (Behaviour b in all) if (b.m_Started && b.m_IsEnabled && !b.m_Destroyed && b.gameObject.activeInHierarchy) Call(b, "LateUpdate");
            if (OnFrame != null) OnFrame();
            foreach (MonoBehaviour m in all.OfType<MonoBehaviour>())
                if (!m.m_Destroyed && m.gameObject.activeInHierarchy)
                    foreach (Coroutine c in m.m_Coroutines.ToArray()) if (c.WaitsForEndOfFrame) c.Resume();
            // Objects given to Destroy are removed here, after the end-of-frame coroutines have
            // run, so those coroutines still see them alive. In Unity, destruction is done after
            // the Update loop and before rendering, which is before WaitForEndOfFrame resumes.
            foreach (KeyValuePair<Object, float> d in s_Destroys.ToArray())
                if (Time.time >= d.Value) { s_Destroys.Remove(d); DestroyNow(d.Key); }
            Input.EndFrame();
        }

        /// <summary>Sends an application message (OnApplicationPause, OnApplicationFocus, OnApplicationQuit) to every behaviour.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (Behaviour b in s_Behaviours.ToArray()) if (!b.m_Destroyed && b.m_Awoken) Call(b, message, args);
        }

        /// <summary>Destroys every object and forgets every scene (between tests).</summary>
        public static void Reset()
        {
            foreach (GameObject r in s_Roots.ToArray()) DestroyNow(r);
            s_Roots.Clear(); s_Behaviours.Clear(); s_Destroys.Clear(); s_Loads.Clear(); s_Loaded.Clear();
            lock (MainThread) MainThread.Clear();
            s_Active = default(Scene);
        }
    }
}
