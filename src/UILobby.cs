/*
 * Drives lobby navigation by tracking page and popup components, showing one page at a time with
 * popups layered above it, and saving a visibility snapshot before each move so GoBack can restore
 * it. Awake sets the static Current, which other components use to reach the lobby. Every show or
 * hide goes through GetActive and SetActive, which defer to a UITweenElement when present so
 * elements animate. Pages and popups passed in as prefabs are instantiated on first use under the
 * matching container and reused after that. A dimmer instance is kept directly below the current
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UITweenManager))]
public class UILobby : MonoBehaviour
{
    public RectTransform m_Home;
    public RectTransform m_Menu;
    public RectTransform m_ButtonBack;
    /// <summary>
    /// The popup backdrop; InitializeDimmer uses it as-is if it already sits under
    /// m_PopupContainer, and otherwise clones it there.
    /// </summary>
    public RectTransform m_Dimmer;
    public Transform m_PageContainer;
    public Transform m_PopupContainer;
    public UITipsBox m_TipsBox;
    public UITipsDialog m_TipsDialog;
    public UIMessageBox m_MessageBox;

    // state variables
    UIPage m_CurrentPage;
    /// <summary>
    /// The topmost popup, or null. While it is set, the dimmer is shown and GoToPage no longer
    /// treats the current page as already open.
    /// </summary>
    UIPopup m_CurrentPopup;

    List<UIPage> m_Pages = new List<UIPage>();
    List<UIPopup> m_Popups = new List<UIPopup>();

    /// <summary>
    /// Holds one snapshot per GoToPage or Popup call; GoBack pops one and GoHome clears them all.
    /// </summary>
    Stack<State> m_StateStack = new Stack<State>();
    UITweenManager m_TweenManager;
    RectTransform m_DimmerInst;
    UITweenElement m_DimmerTween;

    // for handling prefab and instance
    Dictionary<MonoBehaviour, MonoBehaviour> m_Prefab2Instance = new Dictionary<MonoBehaviour, MonoBehaviour>();
    bool m_Initialized = false;

    /// <summary>
    /// Set in Awake; it refers to the most recently awakened lobby.
    /// </summary>
    public static UILobby Current;

    /// <summary>
    /// For a missing key, Get stores and returns new V(), which for bool is false. Example: a page
    /// added to m_Pages after a snapshot was pushed is hidden when that snapshot is restored.
    /// </summary>
    class DictionaryPro<K, V> : Dictionary<K, V> where V : new()
    {
        public V Get(K k)
        {
            if (!ContainsKey(k))
                this[k] = new V();
            return this[k];
        }
    }

    class State
    {
        public DictionaryPro<UIPage, bool> pages = new DictionaryPro<UIPage, bool>();// save pages visible
        public DictionaryPro<UIPopup, bool> popups = new DictionaryPro<UIPopup, bool>(); // save popups visible
        public UIPage current_page;
        public UIPopup current_popup;
        public bool home;
        public bool menu;
        public bool back;
    }

    // for caching the element components
    static List<UILobbyElement> cacheElements = new List<UILobbyElement>();

    void Awake()
    {
        Current = this;
        Initialize();
    }
    /// <summary>
    /// Uses the tween element's LogicallyActiveSelf instead of the GameObject's own flag when one
    /// exists; a null component counts as inactive.
    /// </summary>
    bool GetActive(Component comp)
    {
        if (comp != null)
        {
            UITweenElement tw = comp.GetComponent<UITweenElement>();
            if (tw != null)
                return tw.LogicallyActiveSelf;
            else
                return comp.gameObject.activeSelf;
        }
        return false;
    }
    /// <summary>
    /// Hands animated elements to the tween manager and toggles plain GameObjects only when their
    /// flag actually changes; a null component is ignored.
    /// </summary>
    void SetActive(Component comp, bool active)
    {
        if (comp != null)
        {
            UITweenElement tw = comp.GetComponent<UITweenElement>();
            if (active)
            {
                if (tw != null)
                    tw.ActiveUI(m_TweenManager);
                else if (!comp.gameObject.activeSelf)
                    comp.gameObject.SetActive(true);
            }
            else
            {
                if (tw != null)
                    tw.DeActiveUI(m_TweenManager);
                else if (comp.gameObject.activeSelf)
                    comp.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Records the visibility of every known page and popup, plus the home, menu and back controls,
    /// before a navigation step changes them.
    /// </summary>
    void PushState()
    {
        State state = new State();
        for (int i = 0; i < m_Pages.Count; i++)
        {
            state.pages[m_Pages[i]] = GetActive(m_Pages[i]);
        }
        for (int i = 0; i < m_Popups.Count; i++)
        {
            state.popups[m_Popups[i]] = GetActive(m_Popups[i]);
        }
        state.current_page = m_CurrentPage;
        state.current_popup = m_CurrentPopup;
        state.home = GetActive(m_Home);
        state.menu = GetActive(m_Menu);
        state.back = GetActive(m_ButtonBack);
        m_StateStack.Push(state);
    }
    /// <summary>
    /// Restores each page and popup from the snapshot and recovers the current page and popup by
    /// matching the saved references against the lists.
    /// </summary>
    void PopState()
    {
        if (m_StateStack.Count > 0)
        {
            m_CurrentPage = null;
            m_CurrentPopup = null;

            State state = m_StateStack.Pop();
            for (int i = 0; i < m_Pages.Count; i++)
            {
                SetActive(m_Pages[i], state.pages.Get(m_Pages[i]));
                if (m_Pages[i] == state.current_page)
                    m_CurrentPage = m_Pages[i];
            }
            for (int i = 0; i < m_Popups.Count; i++)
            {
                SetActive(m_Popups[i], state.popups.Get(m_Popups[i]));
                if (m_Popups[i] == state.current_popup)
                    m_CurrentPopup = m_Popups[i];
            }
            SetActive(m_Home, state.home);
            SetActive(m_Menu, state.menu);
            SetActive(m_ButtonBack, state.back);
        }
        // This also runs right after the last snapshot is popped, so going back from the first
        // navigation step always ends in the home layout rather than the restored one.
        if (m_StateStack.Count == 0)
            GoHome();
        UpdateDimmer();
    }
    void InitializeDimmer()
    {
        if (m_Dimmer != null)
        {
            // initialize
            if (m_Dimmer.transform.parent == m_PopupContainer)
                m_DimmerInst = m_Dimmer;
            else
            {
                m_DimmerInst = Instantiate<RectTransform>(m_Dimmer);
                m_DimmerInst.transform.SetParent(m_PopupContainer, false);
            }
            m_DimmerTween = m_DimmerInst.GetComponent<UITweenElement>();
        }
    }
    void UpdateDimmer()
    {
        if (m_DimmerInst != null)
        {
            if (m_CurrentPopup != null)
            {
                // Only when the dimmer is about to appear: it copies the popup's delay so both
                // start together, or uses no delay if the popup has no tween element.
                if (m_DimmerTween != null && !m_DimmerInst.gameObject.activeSelf)
                {
                    UITweenElement popupTween = m_CurrentPopup.GetComponent<UITweenElement>();
					if(popupTween != null)
                    {
						m_DimmerTween.m_DelayAnchor = popupTween.m_DelayAnchor;
						m_DimmerTween.m_DelayTime = popupTween.m_DelayTime;
                    }
					else
                    {
						m_DimmerTween.m_DelayAnchor = UITweenElement.TimeAnchor.Now;
						m_DimmerTween.m_DelayTime = 0;
                    }                        
                }
                
                // Turns back on the clicks that OnDimmerClicked turned off.
                SetDimmerButtonInteractable(true);
                SetActive(m_DimmerInst, true);
                // Puts the dimmer directly before the popup so it draws just under it. Example: a
                // popup at sibling index 3 moves the dimmer to 2, and an index of 0 clamps to 0.
                m_DimmerInst.transform.SetSiblingIndex(Mathf.Max(m_CurrentPopup.transform.GetSiblingIndex() - 1, 0));
            }
            else
                SetActive(m_DimmerInst, false);
        }
    }
    void SetDimmerButtonInteractable(bool interactable)
    {
        if (m_DimmerInst != null)
        {
            Button button = m_DimmerInst.GetComponent<Button>();
            if (button != null)
                button.interactable = interactable;
        }
    }
    void SetAllPagesAndPopups(bool active)
    {
        for (int i = 0; i < m_Pages.Count; i++)
            SetActive(m_Pages[i], active);
        for (int i = 0; i < m_Popups.Count; i++)
            SetActive(m_Popups[i], active);
    }
    /// <summary>
    /// Deactivates the prefab while cloning so the clone starts inactive, since Instantiate copies
    /// the active flag, and then restores the prefab's own flag. The clone keeps its local layout,
    /// gets its lobby elements wired, and is recorded in both the prefab map and the list.
    /// </summary>
    void InitializePrefab<T>(T prefab, List<T> list, Transform parent) where T : MonoBehaviour
    {
        bool active = prefab.gameObject.activeSelf;
        prefab.gameObject.SetActive(false);

        T inst = Instantiate<T>(prefab);
        inst.transform.SetParent(parent, false);
        InitializeUILobbyElements(inst.transform);

        m_Prefab2Instance[prefab] = inst;
        list.Add(inst);

        prefab.gameObject.SetActive(active);
    }
    void ClearPrefabInstances()
    {
		foreach(var pair in m_Prefab2Instance)
        {
			if(pair.Value != null)
				DestroyImmediate(pair.Value.gameObject);
        }
        m_Prefab2Instance.Clear();
    }
    /// <summary>
    /// Swaps a prefab for the one instance made from it, creating that instance on first use; scene
    /// objects and null pass through unchanged.
    /// </summary>
    T GetRuntimeInstanceOf<T>(T v, List<T> list, Transform parent) where T : MonoBehaviour
    {
        if (v == null)
            return null;
        // Prefab assets belong to no loaded scene, so a null scene name marks v as a prefab.
        if (v.gameObject.scene.name == null)
        {
            if (!m_Prefab2Instance.ContainsKey(v))
                InitializePrefab(v, list, parent);
            return m_Prefab2Instance[v] as T;
        }
        return v;
    }
    /// <summary>
    /// Refills the shared static cacheElements buffer with every UILobbyElement under transform,
    /// inactive ones included, and gives each a reference to this lobby so its PopUp and GoToPage
    /// calls reach it.
    /// </summary>
    void InitializeUILobbyElements(Transform transform)
    {
        transform.GetComponentsInChildren<UILobbyElement>(true, cacheElements);
        for (int i = 0; i < cacheElements.Count; i++)
        {
            cacheElements[i].Lobby = this;
        }
    }
    void NotifyEnterOrExitUI<T>(T t, bool enter) where T : UILobbyElement
    {
        if (t != null)
        {
            if (enter)
                t.EnterUI();
            else
                t.ExitUI();
        }
    }

    //---------------------- public lobby visual API ---------------------------
    public void Initialize(bool force = false)
    {
        // Paired with the PopDisableTweening at the end, so the setup below runs with tweening
        // disabled.
        m_TweenManager = GetComponent<UITweenManager>();
        m_TweenManager.PushDisableTweening();

        // The first call, or a forced call, re-collects pages and popups (inactive ones included),
        // destroys instances made from prefabs, and wires lobby elements; later calls skip this.
        if (!m_Initialized || force)
        {
            // get the pages and popups from children at the first time
            GetComponentsInChildren<UIPage>(true, m_Pages);
            GetComponentsInChildren<UIPopup>(true, m_Popups);
            ClearPrefabInstances();
            // instantiate the dimmer
            if (Application.isPlaying)
                InitializeDimmer();

            InitializeUILobbyElements(transform);

            m_Initialized = true;
        }

        // Resets to home only when nothing has been navigated to yet, so a repeated Initialize
        // keeps the current layout.
        if (m_StateStack.Count == 0 && m_CurrentPopup == null)
            GoHome();

        m_TweenManager.PopDisableTweening();
    }

    public void GoToPage(UIPage page)
    {
        // Prefabs are swapped for their instances here so the comparisons below work on instances.
        page = GetRuntimeInstanceOf(page, m_Pages, m_PageContainer);

        // Opening the page already shown, with no popup above it, changes nothing and pushes no
        // snapshot.
        if (m_CurrentPage == page && m_CurrentPopup == null)
            return;
        if (page == null)
        {
            GoHome();
            return;
        }

        // The snapshot is taken first, so GoBack returns to the layout from before this call.
        PushState();

        // hide all
        SetActive(m_Home, false);
        SetActive(m_Menu, false);
        SetActive(m_ButtonBack, true);
        // This also closes any popups, so after a page change only the target page is visible.
        SetAllPagesAndPopups(false);

        // set visible
        SetActive(page, true);

        // update current state
        m_CurrentPage = page;
        m_CurrentPopup = null;

        NotifyEnterOrExitUI(page, true);
        UpdateDimmer();
    }
    public void Popup(UIPopup popup)
    {
        popup = GetRuntimeInstanceOf(popup, m_Popups, m_PopupContainer);

        // A repeat of the current popup, or null, is ignored; the current page stays visible
        // underneath a new popup.
        if (m_CurrentPopup == popup || popup == null)
            return;

        PushState();

        // set visible
        SetActive(popup, true);
        // The popup is made the last sibling in its container so it draws above earlier popups,
        // and UpdateDimmer then places the dimmer right before it.
        SiblingOrder.SetAsLastSibling(popup.transform);
        // update current state
        m_CurrentPopup = popup;

        NotifyEnterOrExitUI(popup, true);
        UpdateDimmer();
    }
    public void GoBack()
    {
        // Captured before PopState overwrites them, so the exit notice goes to what was shown, and
        // it is sent after the previous layout is restored.
        UIPopup currentPopup = m_CurrentPopup;
        UIPage currentPage = m_CurrentPage;
        PopState();

        if (currentPopup != null)
            NotifyEnterOrExitUI(currentPopup, false);
        else
            NotifyEnterOrExitUI(currentPage, false);
    }
    public void GoHome()
    {
        // Exit notices go out before the references are cleared; either reference may be null, and
        // NotifyEnterOrExitUI skips null.
        NotifyEnterOrExitUI(m_CurrentPage, false);
        NotifyEnterOrExitUI(m_CurrentPopup, false);

        SetAllPagesAndPopups(false);

        m_CurrentPage = null;
        m_CurrentPopup = null;

        SetActive(m_Home, true);
        SetActive(m_Menu, true);
        SetActive(m_ButtonBack, false);

        // This empties the history, so GoBack at home finds nothing to restore and calls GoHome
        // again.
        m_StateStack.Clear();

        UpdateDimmer();
    }
    public void ShowTips(string msg)
    {
        if (m_TipsBox != null && !string.IsNullOrEmpty(msg))
        {
            m_TipsBox.Show(msg);
        }
    }
    public void ShowTipDialog(string msg, Vector2 offset, float duration, RectTransform anchorTarget, bool flip)
    {
        if (m_TipsDialog != null && !string.IsNullOrEmpty(msg))
        {
            m_TipsDialog.Show(msg, offset, anchorTarget, flip);
            // Cancels a pending hide from an earlier dialog so it cannot close this one early; a
            // duration of zero or less leaves the dialog open until HideTipDialog is called.
            CancelInvoke("HideTipDialog");
            if (duration > 0)
                Invoke("HideTipDialog", duration);
        }
    }
    public void HideTipDialog()
    {
        if (m_TipsDialog != null)
        {
            CancelInvoke("HideTipDialog");
            m_TipsDialog.Hide();
        }
    }
    public void ShowMessageBoxYesNo(string msg, string yes, string no, string title,
        Delegates.VoidCallback OnYes, Delegates.VoidCallback OnNo = null)
    {
        if (m_MessageBox != null && !string.IsNullOrEmpty(msg))
        {
            UIMessageBox.MessageBoxInfo info = new UIMessageBox.MessageBoxInfo();
            info.ShowMode = UIMessageBox.Mode.ShowYesNo;
            info.Message = msg;
            info.Title = title;
            info.Yes = yes;
            info.No = no;
            info.OnConfirm = OnYes;
            info.OnCancel = OnNo;
            m_MessageBox.Show(info);
        }
        else if (m_MessageBox == null)
        {
            // With no message box, the choice is made without asking: OnYes runs if given,
            // otherwise OnNo. If a box exists but the message is empty, nothing is shown and
            // neither callback runs.
            if (OnYes != null)
                OnYes();
            else if (OnNo != null)
                OnNo();
        }
    }
    public void ShowMessageBoxOK(string msg, string ok, string title, Delegates.VoidCallback OnOK = null)
    {
        if (m_MessageBox != null && !string.IsNullOrEmpty(msg))
        {
            UIMessageBox.MessageBoxInfo info = new UIMessageBox.MessageBoxInfo();
            info.ShowMode = UIMessageBox.Mode.ShowOK;
            info.Message = msg;
            info.Title = title;
            info.OK = ok;
            info.OnConfirm = OnOK;
            // Both paths run OnOK, so dismissing the box through the dimmer also counts as OK.
            info.OnCancel = OnOK;
            m_MessageBox.Show(info);
        }
        else if (m_MessageBox == null && OnOK != null)
        {
            OnOK();
        }
    }

    public void OnDimmerClicked()
    {
        // Clicks are blocked immediately so repeated taps cannot start a second back step;
        // UpdateDimmer turns them on again when a popup is shown.
        SetDimmerButtonInteractable(false);
        UIPopup current = CurrentPopup();
        if (m_DimmerInst != null && current != null)
        {
            // A message box is cancelled through its own handler so its OnCancel callback runs;
            // other popups go back one step.
            UIMessageBox msgBox = current.GetComponent<UIMessageBox>();
            if (msgBox != null)
                msgBox.OnCancel();
            else
                GoBack();
        }
    }

    public UIPage GetTopStateCurrentPage()
    {
        // The top snapshot holds the page that was current before the latest GoToPage or Popup;
        // the result is null when there is no history.
        State state = m_StateStack.Count > 0 ? m_StateStack.Peek() : null;
        if(state != null)
            return state.current_page;
        return null;
    }

    public bool IsCurrentPage(UIPage page)
    {
		// For a prefab, the instance made from it is compared instead, so the prefab must already
		// have been shown once or the dictionary lookup throws.
		if (page.gameObject.scene.name == null) 
		{	
			return m_Prefab2Instance [page] == m_CurrentPage;
		}
		return page == m_CurrentPage;
    }
    public bool IsCurrentPopup(UIPopup popup)
    {
		if (popup.gameObject.scene.name == null) 
		{	
			return m_Prefab2Instance [popup] == m_CurrentPopup;
		}
		return popup == m_CurrentPopup;
    }

    public List<UIPage> GetPages()
    {
        // Returns the live list rather than a copy, so a caller's changes affect navigation.
        return m_Pages;
    }
    public List<UIPopup> GetPopups()
    {
        return m_Popups;
    }
    public UIPage CurrentPage()
    {
        return m_CurrentPage;
    }
    public UIPopup CurrentPopup()
    {
        return m_CurrentPopup;
    }
    public UITweenManager TweenManager
    {
        get
        {
            return m_TweenManager;
        }
    }
}
