// Stand-in for the engine's SceneManagement: scenes come from the Player's scene list (Engine.Scenes).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    /// <summary>
    /// Unlike Unity's Scene, this struct has no == operator, IsValid, isLoaded or path, so the code
    /// here tells scenes apart by comparing m_Handle directly.
    /// </summary>
    public struct Scene
    {
        static int s_Next = 1;
        internal int m_Handle;
        readonly string m_Name;
        readonly int m_Index;
        internal static readonly Scene DontDestroy = new Scene("DontDestroyOnLoad", -1);

        internal Scene(string name, int index) { m_Handle = s_Next++; m_Name = name; m_Index = index; }
        public string name { get { return m_Name; } }
        public int buildIndex { get { return m_Index; } }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return Engine.s_Active; }
        public static void LoadScene(string sceneName) { LoadScene(Engine.IndexOf(sceneName)); }
        public static void LoadScene(int sceneBuildIndex) { Engine.Load(sceneBuildIndex, LoadSceneMode.Single, false); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.Load(Engine.IndexOf(sceneName), LoadSceneMode.Single, true); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Engine.Load(sceneBuildIndex, mode, true); }
    }
}

namespace UnityEngine
{
    using UnityEngine.SceneManagement;

    // Fills serialized references the way a scene file wires them (see DESIGN.md, "The start").
    static class SceneWiring
    {
        internal static void Fill(Scene scene)
        {
            for (int pass = 0; pass < 4; pass++)
            {
                bool added = false;
                foreach (GameObject go in Engine.AllObjects().Where(g => g.scene.m_Handle == scene.m_Handle).ToArray())
                    foreach (Component c in go.m_Components.ToArray())
                        foreach (FieldInfo f in Clone.Fields(c.GetType(), true))
                        {
                            Type t = f.FieldType;
                            if (f.GetValue(c) as Object != null || t.IsAbstract || !(typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject))) continue;
                            Object found = t.Assembly.GetName().Name == "Game" ? Find(scene, t) : null;
                            if (found == null)
                            {
                                GameObject child = new GameObject(f.Name);
                                child.transform.SetParent(go.transform, false);
                                found = t == typeof(GameObject) ? (Object)child : child.AddComponentNoAwake(t);
                                added = true;
                            }
                            f.SetValue(c, found);
                        }
                if (!added) break;
            }
        }

        static Object Find(Scene scene, Type t)
        {
            foreach (GameObject go in Engine.AllObjects())
                if (go.scene.m_Handle == scene.m_Handle) { Component c = go.GetComponent(t); if (c != null) return c; }
            return null;
        }
    }
}
