/*
 * Hides child particle effects each frame while the UI element holding them is covered, and shows
 * them again once it is uncovered. LateUpdate walks up the hierarchy to the ancestor sitting
 * directly under the lobby's page container, or failing that the popup container, then checks
 * whether an active page or popup lies above it. The static Disable flag hides every controller's
 * effects at once. m_Stopped records that this controller hid its effects, so it only re-shows
 * effects it hid itself.
 */
using UnityEngine;

public class UIEffectController : MonoBehaviour
{
    /// <summary>
    /// When true, effects that were hidden once are never shown again, because Play returns early.
    /// </summary>
    public bool m_PlayOnce = false;

    public static bool Disable { get; set; }
    private ParticleSystem[] m_PSList;
    private bool m_Stopped = false;


    void Start()
    {
        // Collected once, inactive children included, so Stop and Play can find effects that are
        // currently deactivated.
        m_PSList = GetComponentsInChildren<ParticleSystem>(true);
    }
    void LateUpdate()
    {
        if (m_PSList != null && m_PSList.Length > 0)
        {
            // on page
            Transform parentPage = GetParentPage();
            if (parentPage != null)
            {
                // A page's effects hide while any page or popup in the popup container is active,
                // or while a later active sibling covers the page.
                if (Disable || GetActiveChildCount(UILobby.Current.m_PopupContainer) > 0 || HasNextActiveSibling(parentPage))
                {
                    Stop();
                    m_Stopped = true;
                }
                else if (m_Stopped)
                {
                    Play();
                    m_Stopped = false;
                }
            }
            else // on popup
            {
                Transform parentPopup = GetParentPopup();
                if (parentPopup != null)
                {
                    if (Disable || HasNextActiveSibling(parentPopup))
                    {
                        Stop();
                        m_Stopped = true;
                    }
                    else if (m_Stopped)
                    {
                        Play();
                        m_Stopped = false;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Hides effects by deactivating their GameObjects rather than stopping the particle systems,
    /// and repeats this every frame while the hiding condition holds.
    /// </summary>
    void Stop()
    {
        for (int i = 0; i < m_PSList.Length; ++i)
            m_PSList[i].gameObject.SetActive(false);
    }
    void Play()
    {
        if (m_PlayOnce)
            return;
        for (int i = 0; i < m_PSList.Length; i++)
            m_PSList[i].gameObject.SetActive(true);
    }

    Transform GetParentPage()
    {
        Transform tfm = transform;
        // Stops at the ancestor whose parent is the container; if none is found the walk passes
        // the root and returns null. Example: an effect under Page/Panel returns Page.
        while (tfm != null && tfm.parent != UILobby.Current.m_PageContainer)
            tfm = tfm.parent;
        return tfm;
    }
    Transform GetParentPopup()
    {
        Transform tfm = transform;
        while (tfm != null && tfm.parent != UILobby.Current.m_PopupContainer)
            tfm = tfm.parent;
        return tfm;
    }
    int GetActiveChildCount(Transform node)
    {
        int count = 0;
        for (int i = 0; i < node.childCount; ++i)
        {
            Transform ch = node.GetChild(i);
            // Only children with UIPopup or UIPage count, so other objects in the container are
            // ignored.
            if (ch.GetComponent<UIPopup>() != null || ch.GetComponent<UIPage>() != null)
                count += ch.gameObject.activeSelf ? 1 : 0;
        }
        return count;
    }
    bool HasNextActiveSibling(Transform node)
    {
        // Later siblings draw on top in Unity UI, so an active page or popup after this node means
        // it is covered; earlier siblings are ignored.
        for (int i = node.GetSiblingIndex() + 1; i < node.parent.childCount; i++)
        {
            Transform ch = node.parent.GetChild(i);
            if (ch.gameObject.activeSelf)
            {
                if (ch.GetComponent<UIPopup>() != null ||
                    ch.GetComponent<UIPage>() != null)
                    return true;
            }
        }
        return false;
    }
}
