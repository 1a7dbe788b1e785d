// Stand-in for the engine's UnityEngine.UI: graphics, selectables, input fields, dropdowns and scroll rects that hold their state and raise their events; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        // Layout is not computed here, so there is nothing to bring up to date.
        public static void ForceUpdateCanvases() { }
    }
}

namespace UnityEngine.UI
{
    // Receives a graphic's mesh; nothing is drawn, so it keeps none.
    public class VertexHelper
    {
        public void Clear() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public int fontSize = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        // Width of the longest line: a full em for wide (CJK) characters, half an em for the rest.
        public float preferredWidth
        {
            get
            {
                float w = 0f, line = 0f;
                foreach (char c in m_Text)
                {
                    if (c == '\n') { line = 0f; continue; }
                    line += c >= 0x2E80 ? fontSize : fontSize * 0.5f;
                    w = Mathf.Max(w, line);
                }
                return w;
            }
        }
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1f;

        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = sprite.rect.size; }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    // Lays nothing out: layout is not computed here.
    public class HorizontalLayoutGroup : UIBehaviour { }

    public class Outline : UIBehaviour
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public bool interactable = true;
        public Graphic targetGraphic;

        // The editor sets the target graphic to the object's own when the component is added.
        protected override void Awake() { if (targetGraphic == null) targetGraphic = GetComponent<Graphic>(); }

        // A CanvasGroup above that is not interactable turns its selectables off.
        public virtual bool IsInteractable()
        {
            if (!interactable) return false;
            // Every enabled CanvasGroup up to the root counts here, whereas Unity's walk stops at
            // a group that ignores its parent groups.
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable) return false;
            }
            return true;
        }

        /// <summary>
        /// These handlers do nothing here, whereas Unity's update the selectable's transition
        /// state, and on pointer down an interactable one becomes the selected object.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.m_Toggles.Remove(this);
                m_Group = value;
                if (value == null) return;
                value.m_Toggles.Add(this);
                if (m_IsOn && IsActive()) value.NotifyToggleOn(this);
            }
        }

        // In a group that allows no switch-off, the last toggle on stays on.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_Group != null && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        internal readonly List<Toggle> m_Toggles = new List<Toggle>();

        internal void NotifyToggleOn(Toggle toggle) { foreach (Toggle t in m_Toggles.ToArray()) if (t != toggle) t.isOn = false; }
        internal bool AnyTogglesOn() { return m_Toggles.Exists(t => t.isOn); }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        /// <summary>
        /// Only two content types exist here and neither changes what is stored, while Unity's enum
        /// has more values in a different order (Password is not its second) and checks typed
        /// characters by type.
        /// </summary>
        public enum ContentType { Standard, Password }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        public int characterLimit;
        public ContentType contentType;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        int m_Caret;
        bool m_Focused;

        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value) return;
                if (value == null) value = "";
                m_Text = characterLimit > 0 && value.Length > characterLimit ? value.Substring(0, characterLimit) : value;
                m_Caret = Mathf.Min(m_Caret, m_Text.Length);
                onValueChanged.Invoke(m_Text);
            }
        }
        public int caretPosition { get { return m_Caret; } set { m_Caret = Mathf.Clamp(value, 0, m_Text.Length); } }
        public bool isFocused { get { return m_Focused; } }

        /// <summary>
        /// Focus is set at once here, while Unity's ActivateInputField only requests it and the
        /// field gains focus on its next update.
        /// </summary>
        public void ActivateInputField() { if (IsActive() && IsInteractable()) m_Focused = true; }
        public void DeactivateInputField()
        {
            if (!m_Focused) return;
            m_Focused = false;
            onEndEdit.Invoke(m_Text);
        }
        // The label is not drawn, so it has nothing to update.
        public void ForceLabelUpdate() { }

        public virtual void OnPointerClick(PointerEventData eventData) { ActivateInputField(); }
        protected override void OnDisable() { DeactivateInputField(); }

        // Typing replaces the text selected on focus, a character at a time up to characterLimit; then the edit ends.
        internal void TypeText(string s)
        {
            ActivateInputField();
            if (!m_Focused) return;
            bool first = true;
            foreach (char c in s)
            {
                string t = first ? "" : m_Text;
                first = false;
                if (characterLimit > 0 && t.Length >= characterLimit) break;
                m_Text = t + c;
                m_Caret = m_Text.Length;
                onValueChanged.Invoke(m_Text);
            }
            DeactivateInputField();
        }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        public Text captionText;
        public Image itemImage;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        public DropdownEvent onValueChanged = new DropdownEvent();
        GameObject m_List;

        public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text : "";
        }

        public virtual void OnPointerClick(PointerEventData eventData) { Show(); }

        // The open list: a child "Dropdown List" with one toggle "Item i: text" per option; picking one sets value and closes it.
        public void Show()
        {
            if (m_List != null || !IsActive() || !IsInteractable()) return;
            m_List = new GameObject("Dropdown List");
            m_List.transform.SetParent(transform, false);
            for (int i = 0; i < m_Options.Count; i++)
            {
                int index = i;
                GameObject item = new GameObject("Item " + i + ": " + m_Options[i].text);
                item.transform.SetParent(m_List.transform, false);
                Toggle t = item.AddComponent<Toggle>();
                item.AddComponent<Text>().text = m_Options[i].text;
                t.isOn = i == m_Value;
                t.onValueChanged.AddListener(on => { t.isOn = true; value = index; Hide(); });
            }
        }

        public void Hide()
        {
            if (m_List != null) Destroy(m_List);
            m_List = null;
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_Value;
        /// <summary>
        /// The value is always clamped to 0..1 and no change event is raised, whereas Unity's
        /// Slider clamps to minValue..maxValue (0..1 by default) and invokes onValueChanged.
        /// </summary>
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp01(value); } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public float elasticity = 0.1f;

        // 0 shows the bottom of the content, 1 its top.
        public float verticalNormalizedPosition
        {
            get
            {
                float c, ch, v, vh;
                Bounds(out c, out ch, out v, out vh);
                return ch <= vh ? (v > c ? 1f : 0f) : (v - c) / (ch - vh);
            }
            set
            {
                float c, ch, v, vh;
                Bounds(out c, out ch, out v, out vh);
                Vector3 p = content.localPosition;
                p.y += v - value * (ch - vh) - c;
                content.localPosition = p;
            }
        }

        // Bottom and height of the content and of the view, in the view's space.
        void Bounds(out float c, out float ch, out float v, out float vh)
        {
            RectTransform view = viewport != null ? viewport : (RectTransform)transform;
            Vector3[] w = new Vector3[4];
            content.GetWorldCorners(w);
            float a = view.InverseTransformPoint(w[0]).y, b = view.InverseTransformPoint(w[1]).y;
            c = Mathf.Min(a, b); ch = Mathf.Abs(b - a);
            Rect r = view.rect;
            v = r.y; vh = r.height;
        }
    }
}
