/*
 * Fills one row of a follow, fans or search list: SetInfo copies entry i of a follow-details
 * response into the avatar, name, grade, sex, region, online state and follow toggle. The friend
 * flag is refreshed on every follow-list change. The new-fan marker is polled every frame from
 * GameRuntimeMP.NewFansNotificationState at the row's list index.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialItem : MonoBehaviour
{
    public BlueDiamondIcon m_BlueVipIcon;
    public Text m_AccountName;
    public RemoteTexture m_Icon;
    public Text m_Region;
    public UIStateItem m_OnlineStatus;
    public GradeItem m_Grade;
    public UIStateImage m_Sex;
    public GameObject m_FriendFlag;
    public FollowStateItem m_FollowStatus; 
    public PlayerSpaceButton m_PlayerSpaceButton;
    public GameObject m_NewStatus;
    private uint m_ID;
    private int m_IdxInPage;

	private void Start ()
	{
		LocalPlayerDatabase.OnFollowListChanged += UpdateFriendFlag;
	}

    private void OnDestroy()
    {
        LocalPlayerDatabase.OnFollowListChanged -= UpdateFriendFlag;
    }

	/// <summary>
	/// msg holds parallel arrays that are all read at index i; followType is not used here.
	/// idxInPage is the row's overall index, used for the player-space button and the new-fan
	/// marker.
	/// </summary>
	public void SetInfo(GameMessages.HttpResponseFollowDetails msg, int i, int idxInPage, GameMessages.FollowType followType)
    {
        m_ID = msg.roleID[i];
        m_FollowStatus.SetFollowInfo(m_ID, msg.names[i]);
        m_AccountName.text = msg.names[i];
        // The local role's icon comes from its own public info rather than from the response.
        if (m_ID == LocalPlayerDatabase.LoginInfo.roleID)
            m_Icon.SetTexture(LocalPlayerDatabase.PlayerInfo.publicInfo.iconURL);
        else
            m_Icon.SetTexture(msg.icons[i]);
        m_Grade.SetGrade(msg.grade[i]);
        m_Sex.State = msg.sex[i];
        m_PlayerSpaceButton.SetPlayerID(m_ID, idxInPage);
        m_IdxInPage = idxInPage;
       
        if (m_OnlineStatus != null) //隐藏好友页显示的在线状态
            m_OnlineStatus.State = msg.status[i];
        if (m_Region != null)
        {
            // When there is no area text but the IP is not all zeros, the region is resolved from
            // the IP by a RemoteIPRegion component, which is added on first use and reused
            // afterwards.
            if ((string.IsNullOrEmpty(msg.areas[i])) && (msg.ips[i] != "0.0.0.0"))
            {
                var r = m_Region.GetComponent<RemoteIPRegion>();
                if (r == null) r = m_Region.gameObject.AddComponent<RemoteIPRegion>();
                r.SetRegion(msg.ips[i]);
            }
            else
            {
                m_Region.text = msg.areas[i];
            }
        }
        if (m_BlueVipIcon != null)
        {
            m_BlueVipIcon.SetRoleID(m_ID);
        }
        UpdateFriendFlag();
        UpdateNewStaus();
    }

    private void UpdateFriendFlag()
    {
        if (m_FriendFlag != null)
        {
            m_FriendFlag.gameObject.SetActive(LocalPlayerDatabase.IsInFriendList(m_ID));
        }
    }

    private void UpdateNewStaus()
    {
        if (m_NewStatus != null)
        {
            var v = GameRuntimeMP.NewFansNotificationState;
            // The marker shows only when the array exists, is long enough to hold m_IdxInPage and
            // holds true at that index; a missing or short array hides it.
            var newFans = (v != null) && (v.Length > m_IdxInPage) && v[m_IdxInPage];
            m_NewStatus.SetActive(newFans);
        }
    }

    /// <summary>
    /// Polled every frame because this class subscribes to no change event for the fan notification
    /// state.
    /// </summary>
    void Update()
    {
        UpdateNewStaus();
    }

    public void OnClickWitness()
    {
        // Joins the game of this row's role as a witness, using the name typed in the lobby name
        // field.
        EnterMainGame.Inst.StartGame(GameLobbyUI.Inst.m_NameField.text, m_ID, GameMessages.JoinType.JOIN_WITNESS, null, 0, 0, GameMessages.GamePlayMode.SINGLE);
    }
}
