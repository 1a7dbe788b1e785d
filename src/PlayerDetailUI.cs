using UnityEngine;
using UnityEngine.UI;
using GameMessages;

/// <summary>
/// Popup with a player's card, follow and flower buttons, and in a space the flowers they got.
/// </summary>
public class PlayerDetailUI : MonoBehaviour
{
    public Text m_Title;
    public PlayerInfoUI m_PlayerInfo;
    public FollowStateItem m_FollowState;
    public FlowerButton m_FlowerButton;
    public FlowerRankUI m_FlowerRank;

    /// <summary>
    /// isSpace is true from PlayerSpaceButton; rows of a flower list pass false and get no list of
    /// their own.
    /// </summary>
    public void SetInfo(PlayerPublicInfo info, uint roleID, bool isSpace)
    {
        m_Title.text = isSpace ? string.Format(Localization.PlayerSpaceFormat, info.accountName) : info.accountName;
        m_PlayerInfo.UseOtherPlayerInfo(info, roleID);
        m_FollowState.SetFollowInfo(roleID, info.accountName);
        m_FlowerButton.SetFlowerInfo(roleID, info.accountName);
        m_FlowerRank.gameObject.SetActive(isSpace);
        if (isSpace)
        {
            // The flower list pages by the player's flower counts, which only the full info has.
            var request = new HttpRequestPlayerInfo();
            request.requestRoleID = roleID;
            GameHttpManager.Inst.SendSlient<HttpResponsePlayerInfo>(request, response =>
            {
                m_FlowerRank.UseOtherPlayerInfo(roleID, response);
            });
        }
    }
}
