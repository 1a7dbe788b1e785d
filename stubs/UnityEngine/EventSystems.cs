// Stand-in for the engine's UnityEngine.EventSystems: UIBehaviour, pointer event data and handlers, the event system, and the Player's pointer input.
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public int pointerId { get; set; }
        public InputButton button { get; set; }
        public bool dragging { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        public int pixelDragThreshold = 5;

        // Every UI scene has one; a scene built without it gets one on first use.
        public static EventSystem current
        {
            get { if (s_Current == null) s_Current = new GameObject("EventSystem").AddComponent<EventSystem>(); return s_Current; }
            set { s_Current = value; }
        }
        protected override void OnEnable() { s_Current = this; }
    }

    /// <summary>The Player's pointer and keyboard on the UI, delivered as the engine's event system delivers them.</summary>
    public static class PointerInput
    {
        static GameObject s_Hover;

        /// <summary>Moves the pointer onto go and clicks: enter/exit, then down, up and click to the first handlers up the parents.</summary>
        public static void Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return;
            PointerEventData e = new PointerEventData(null) { position = go.transform.position, pointerId = -1, button = PointerEventData.InputButton.Left };
            e.pressPosition = e.position;
            Hover(go, e);
            GameObject click = Handler<IPointerClickHandler>(go);
            GameObject press = null;
            for (Transform t = go.transform; t != null && press == null; t = t.parent)
                if (Execute<IPointerDownHandler>(t.gameObject, h => h.OnPointerDown(e))) press = t.gameObject;
            if (press == null) press = click;
            if (press == null) return;
            Execute<IPointerUpHandler>(press, h => h.OnPointerUp(e));
            if (press == click) Execute<IPointerClickHandler>(press, h => h.OnPointerClick(e));
        }

        static GameObject s_Pressed;

        /// <summary>The left button goes down or up at the mouse position: the pointer-down handler whose rect holds it
        /// (the last in hierarchy order, the one drawn on top) gets the press, and the same object the release.</summary>
        internal static void MouseButton(bool down)
        {
            PointerEventData e = new PointerEventData(null) { position = Input.mousePosition, pointerId = -1, button = PointerEventData.InputButton.Left };
            e.pressPosition = e.position;
            if (down)
            {
                s_Pressed = Engine.AllObjects().LastOrDefault(go => go.activeInHierarchy && Holds(go, e.position) && Handler<IPointerDownHandler>(go) == go);
                if (s_Pressed != null) Execute<IPointerDownHandler>(s_Pressed, h => h.OnPointerDown(e));
            }
            else if (s_Pressed != null)
            {
                Execute<IPointerUpHandler>(s_Pressed, h => h.OnPointerUp(e));
                s_Pressed = null;
            }
        }

        static bool Holds(GameObject go, Vector2 p)
        {
            RectTransform rt = go.transform as RectTransform;
            if (rt == null) return false;
            Vector3[] c = new Vector3[4];
            rt.GetWorldCorners(c);
            return p.x >= c[0].x && p.x <= c[2].x && p.y >= c[0].y && p.y <= c[2].y;
        }

        /// <summary>Types text into the InputField of go (or its parents) as a user does: it replaces the selected text, then the edit ends.</summary>
        public static void Type(GameObject go, string text)
        {
            InputField f = go != null ? go.GetComponentInParent<InputField>() : null;
            if (f == null) throw new ArgumentException("no InputField at " + (go != null ? go.name : "null"));
            Click(go);
            f.TypeText(text);
        }

        // The pointer leaves the objects above the old target that are not above the new one, and enters the new ones.
        static void Hover(GameObject go, PointerEventData e)
        {
            List<GameObject> old = Chain(s_Hover), now = Chain(go);
            foreach (GameObject o in old) if (!now.Contains(o)) Execute<IPointerExitHandler>(o, h => h.OnPointerExit(e));
            foreach (GameObject o in now) if (!old.Contains(o)) Execute<IPointerEnterHandler>(o, h => h.OnPointerEnter(e));
            s_Hover = go;
        }

        static List<GameObject> Chain(GameObject go)
        {
            List<GameObject> l = new List<GameObject>();
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent) l.Add(t.gameObject);
            return l;
        }

        static bool Usable(Component c) { return !(c is Behaviour) || ((Behaviour)c).isActiveAndEnabled; }

        static GameObject Handler<T>(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (Component c in t.gameObject.GetComponents<Component>()) if (c is T && Usable(c)) return t.gameObject;
            return null;
        }

        static bool Execute<T>(GameObject go, Action<T> f)
        {
            bool any = false;
            foreach (Component c in go.GetComponents<Component>())
                if (c is T && Usable(c)) { any = true; f((T)(object)c); }
            return any;
        }
    }
}
