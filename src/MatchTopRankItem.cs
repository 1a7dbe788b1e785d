/*
 * Fills one top-ranking row with the name, the remote icon, a 1-based rank and the player ID for
 * the space button.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchTopRankItem : MonoBehaviour
{
    public UIRankText m_RankNum;
    public Text m_AccountName;
    public RemoteTexture m_Icon;
    public PlayerSpaceButton m_PlayerSpaceButton;

    public void SetInfo(int rank, uint roleID, GameMessages.MatchTopRankInfo info)
    {
        m_AccountName.text = info.accountName;
        m_Icon.SetTexture(info.iconURL);
        // rank is zero-based, so 0 shows "1".
        m_RankNum.text = (rank + 1).ToString();
        m_PlayerSpaceButton.SetPlayerID(roleID);
    }
}
