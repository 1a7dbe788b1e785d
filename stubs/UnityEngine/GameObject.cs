// Stand-in for the engine's GameObject and Component: the object tree, active state and component lookup.
using System;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_Awoken;
        internal Scene m_Scene;
        Transform m_Transform;
        /// <summary>
        /// This stub accepts any string as a tag, on the GameObject and through Component.tag.
        /// Unity throws when a tag that is not defined in the project is assigned.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            m_Transform = new Transform();
            Attach(m_Transform);
            if (register) { MoveToScene(Engine.ActiveSceneForNew()); m_Awoken = !Engine.Loading; }
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public Scene scene { get { return m_Scene; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && !m_Destroyed && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); }
        }

        internal void UseRectTransform()
        {
            if (m_Transform is RectTransform) return;
            RectTransform rt = new RectTransform();
            rt.CopyLocal(m_Transform);
            rt.m_Parent = m_Transform.m_Parent;
            rt.m_Children.AddRange(m_Transform.m_Children);
            foreach (Transform c in rt.m_Children) c.m_Parent = rt;
            if (rt.m_Parent != null) rt.m_Parent.m_Children[rt.m_Parent.m_Children.IndexOf(m_Transform)] = rt;
            m_Components[0] = rt; rt.m_GameObject = this; m_Transform = rt;
        }

        void Attach(Component c) { c.m_GameObject = this; m_Components.Add(c); }

        internal void MoveToScene(Scene s)
        {
            if (m_Transform.m_Parent == null) Engine.SetRoot(this, m_Scene, s);
            m_Scene = s;
            foreach (Transform c in m_Transform.m_Children) c.gameObject.MoveToScene(s);
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was == now) return;
            if (now) AwakeTree(); else DisableTree();
        }

        // Awake then OnEnable, for every newly active behaviour of this tree (as the engine does on activation).
        internal void AwakeTree()
        {
            if (Engine.Loading || !activeInHierarchy) return;
            List<Behaviour> list = new List<Behaviour>();
            Collect(this, list);
            foreach (Behaviour b in list) if (!b.m_Destroyed && b.gameObject.activeInHierarchy) b.DoAwake();
            foreach (Behaviour b in list) if (!b.m_Destroyed && b.gameObject.activeInHierarchy && b.m_Enabled) b.DoEnable();
        }

        internal void DisableTree()
        {
            List<Behaviour> list = new List<Behaviour>();
            Collect(this, list);
            foreach (Behaviour b in list) if (b.m_IsEnabled) b.DoDisable();
        }

        // The root is taken whatever its own state (it has just been switched); inactive children are skipped.
        static void Collect(GameObject go, List<Behaviour> list, bool root = true)
        {
            if (!root && !go.m_ActiveSelf) return;
            go.m_Awoken = true;
            foreach (Component c in go.m_Components.ToArray()) if (c is Behaviour) list.Add((Behaviour)c);
            foreach (Transform t in go.m_Transform.m_Children.ToArray()) Collect(t.gameObject, list, false);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = AddComponentNoAwake(type);
            if (!Engine.Loading && activeInHierarchy && c is Behaviour)
            {
                Behaviour b = (Behaviour)c;
                b.DoAwake();
                if (b.m_Enabled && !b.m_Destroyed) b.DoEnable();
            }
            return c;
        }

        internal Component AddComponentNoAwake(Type type)
        {
            if (type == typeof(RectTransform)) UseRectTransform();
            if (typeof(Transform).IsAssignableFrom(type)) return m_Transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type) == null) AddComponent(r.m_Type);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.name = name;
            Attach(c);
            Engine.InitSerialized(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return m_Components.Where(c => c is T && !c.m_Destroyed).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Walk(this, includeInactive, list);
            return list.ToArray();
        }
        static void Walk<T>(GameObject go, bool inactive, List<T> list)
        {
            if (!inactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform t in go.m_Transform.m_Children.ToArray()) Walk(t.gameObject, inactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                MethodInfo m = Engine.FindMethod(c.GetType(), methodName);
                if (m == null) continue;
                found = true;
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            string rest = string.Join("/", parts.Skip(1));
            foreach (GameObject go in Engine.AllObjects())
            {
                if (go.name != parts[0] || !go.activeInHierarchy || (rooted && go.m_Transform.m_Parent != null)) continue;
                Transform t = rest.Length == 0 ? go.m_Transform : go.m_Transform.Find(rest);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that no object carries gives null here, whether or not the tag is defined.
            // Unity throws for a tag that is not defined.
            return Engine.AllObjects().FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        public GameObject gameObject { get { return m_GameObject; } }
        public virtual Transform transform { get { return m_GameObject.transform; } }
        public override string name { get { return m_GameObject != null ? m_GameObject.name : base.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(m_GameObject.GetComponentsInChildren<T>(includeInactive)); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal Type m_Type;
        public RequireComponent(Type t) { m_Type = t; }
    }
}
