/*
 * Relays lobby enter and exit notices to the UIEventListeners below it and lets its UI open pages
 * and popups through Lobby, which UILobby assigns.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("")]
public class UILobbyElement : MonoBehaviour
{
    /// <summary>
    /// Runs on the next ExitUI and is then cleared, so it fires at most once per assignment.
    /// </summary>
    public Delegates.VoidCallback OnCloseOnce;

    public UILobby Lobby { get; set; }
    private List<UIEventListener> m_UIEventListeners = new List<UIEventListener>();

    void Awake()
    {
        // Listeners are collected once, inactive ones included.
        GetComponentsInChildren(true, m_UIEventListeners);
    }

    void OnDestroy()
    {
        // Destruction also sends exit notices but does not run OnCloseOnce.
        for (int i = 0; i < m_UIEventListeners.Count; ++i)
        {
            m_UIEventListeners[i].OnExitUI();
        }
    }

    public void PopUp(UIPopup popup)
    {
        Lobby.Popup(popup);
    }
    public void GoToPage(UIPage page)
    {
        Lobby.GoToPage(page);
    }
    public void EnterUI()
    {
        for (int i = 0; i < m_UIEventListeners.Count; ++i)
        {
            m_UIEventListeners[i].OnEnterUI();
        }
    }
    public void ExitUI()
    {
        for (int i = 0; i < m_UIEventListeners.Count; ++i)
        {
            m_UIEventListeners[i].OnExitUI();
        }
        if (OnCloseOnce != null)
        {
            OnCloseOnce();
            OnCloseOnce = null;
        }
    }
}
