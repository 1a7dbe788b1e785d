/*
 * Holds the Text and icon references for one leaderboard row, which InGameRankUI fills in.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameRankItem : MonoBehaviour
{
    public UIRankText m_Rank;
    public Text m_Score;
    public Text m_SlitherName;
    public BlueDiamondIcon m_BlueVipIcon;
    public GameObject m_IsFriend;
}
