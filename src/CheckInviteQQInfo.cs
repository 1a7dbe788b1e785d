/*
 * Shows a box effect only while the shared invite info reports an award ready (awardType 1). Start
 * disables the child button, subscribes to the static change event and requests a refresh whose
 * success callback re-enables the button. OnDestroy unsubscribes so the static event stops calling
 * this destroyed object.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckInviteQQInfo : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        Button inviteQfriendbtn = GetComponentInChildren<Button>();
        inviteQfriendbtn.interactable = false;
        m_BoxEffect.SetActive(false);
        InviteQQfriend.OnInviteQQFriendInfoChanged += UpdateStatus;
        InviteQQfriend.RefreshInviteQQFriendInfo(() =>
        {
            inviteQfriendbtn.interactable = true;
        });
    }

    void OnDestroy()
    {
        InviteQQfriend.OnInviteQQFriendInfoChanged -= UpdateStatus;
    }

    void UpdateStatus()
    {
        bool hasInviteAward = HasInviteAward();
        if (hasInviteAward)
        {
            m_BoxEffect.SetActive(true);
        }
        else
        {
            m_BoxEffect.SetActive(false);
        }
    }

    private bool HasInviteAward()
    {
        if (InviteQQfriend.MyInviteQQFriendInfo != null)
        {
            GameMessages.HttpInviteQQFriendInfo inviteFriend = InviteQQfriend.MyInviteQQFriendInfo;
            // Only awardType 1 counts; 0, any other value, or missing info all hide the effect.
            if (inviteFriend.awardType == 1)
            {
                return true;
            }
            else if (inviteFriend.awardType == 0)
            {
                return false;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    public GameObject m_BoxEffect;
}
