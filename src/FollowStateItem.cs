/*
 * Shows a follow or followed state for one role and sends follow or cancel-follow requests through
 * LocalPlayerDatabase. SetFollowInfo stores the target and redraws at once. After that, the item
 * redraws whenever LocalPlayerDatabase raises OnFollowListChanged, which is subscribed in Start
 * and removed in OnDestroy. A completed request invokes OnFollowStateChanged and shows a tip with
 * the stored name.
 */
using UnityEngine;
using UnityEngine.UI;

public class FollowStateItem : MonoBehaviour
{
    public GameObject m_ToFollowStatus;
    public GameObject m_FollowedStatus;
    public bool m_ShowOnSelfOrNPC;
    /// <summary>
    /// Optional owner callback, raised from inside the completion callbacks of Follow and
    /// CancelFollow.
    /// </summary>
    public Delegates.VoidCallback OnFollowStateChanged;
    private uint m_ID;
    private string m_FollowName;
    private bool m_IsNpc;

    private void Start()
    {
        // This pairs with the unsubscribe in OnDestroy, so a destroyed item is not redrawn by a
        // later list change.
        LocalPlayerDatabase.OnFollowListChanged += UpdateFollowStatus;
    }

    private void OnDestroy()
    {
        LocalPlayerDatabase.OnFollowListChanged -= UpdateFollowStatus;
    }

    /// <summary>
    /// npc defaults to false, so callers that pass only an id and a name get the normal toggle
    /// unless the id is the local role.
    /// </summary>
    public void SetFollowInfo(uint id, string name, bool npc = false)
    {
        m_ID = id;
        m_FollowName = name;
        m_IsNpc = npc;
        UpdateFollowStatus();
    }

    private void UpdateFollowStatus()
    {
        // The local role and NPCs cannot be followed, so the follow list is not consulted for
        // them, and the early return skips that lookup.
        if (m_ID == LocalPlayerDatabase.LoginInfo.roleID || m_IsNpc)
        {
            // With m_ShowOnSelfOrNPC set, the follow button stays visible but its image is
            // switched to state 1 and its outline is turned off; otherwise both objects are
            // hidden.
            if (m_ShowOnSelfOrNPC)
            {
                m_FollowedStatus.SetActive(false);
                m_ToFollowStatus.SetActive(true);
                var img = m_ToFollowStatus.GetComponentInChildren<UIStateImage>();
                if (img != null)
                {
                    img.State = 1;
                }
                var outline = m_ToFollowStatus.GetComponentInChildren<Outline>();
                if (outline != null)
                {
                    outline.enabled = false;
                }
            }
            else
            {
                m_ToFollowStatus.SetActive(false);
                m_FollowedStatus.SetActive(false);
            }
            return;
        }

        // Exactly one of the two objects ends up active: the followed object when the id is in the
        // local follow list, the follow button otherwise.
        if (LocalPlayerDatabase.IsInFollowList(m_ID))
        {
            m_ToFollowStatus.SetActive(false);
            m_FollowedStatus.SetActive(true);
        }
        else
        {
            m_ToFollowStatus.SetActive(true);
            m_FollowedStatus.SetActive(false);
        }
    }

    private void InvokeChanged()
    {
        if (OnFollowStateChanged != null)
        {
            OnFollowStateChanged.Invoke();
        }
    }

    public void OnFollowClicked()
    {
        // Self and NPC are rejected locally with a tip before any request is sent.
        if (m_ID == LocalPlayerDatabase.LoginInfo.roleID)
        {
            UILobby.Current.ShowTips(Localization.TipsCannotFollowSelf);
            return;
        }
        if (m_IsNpc)
        {
            UILobby.Current.ShowTips(Localization.TipsCannotFollowOther);
            return;
        }

        // The callback passed to Follow first notifies the owner through InvokeChanged and then
        // shows the success tip formatted with the stored name.
        LocalPlayerDatabase.Follow(m_ID, () =>
        {
            InvokeChanged();
            UILobby.Current.ShowTips(string.Format(Localization.TipsFollowSuccess, m_FollowName));
        });
    }

    public void OnCancelFollowClicked()
    {
        string message = string.Format(Localization.MsgBoxCancelFollow, m_FollowName);
        // The cancel request is sent only from the Yes callback; the No action is null, so
        // declining sends nothing.
        UILobby.Current.ShowMessageBoxYesNo(message, Localization.MsgBoxConfirm, Localization.MsgBoxConsidering, Localization.MsgBoxTitle,
            () =>
            {
                LocalPlayerDatabase.CancelFollow(m_ID, () =>
                {
                    InvokeChanged();
                    UILobby.Current.ShowTips(string.Format(Localization.TipsFollowCancel, m_FollowName));
                });
            }, null);
    }
}
