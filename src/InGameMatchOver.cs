/*
 * On start, shows the player's own rank from the match or team game-over summary. The rank stays 0
 * when neither mode is active or the relevant summary is null. The continue button is hidden and
 * reappears only after m_MinShowDelay.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameMatchOver : MonoBehaviour
{
	public GameObject m_SelfRank;
	public Text m_SelfRankText;
	public Button m_ContinueButton;

    public float m_MinShowDelay = 1f;

    void Start()
	{
		ShowSelfRank();
	}

    void EnableButton()
    {
        m_ContinueButton.gameObject.SetActive(true);
    }

    void EnableButtonLater()
    {
        m_ContinueButton.gameObject.SetActive(false);
        Invoke("EnableButton", m_MinShowDelay);
    }

	void ShowSelfRank()
    {
        EnableButtonLater();
        m_SelfRank.SetActive(true);

        int rank = 0;
        if (GameRuntimeMP.MatchMode)
        {
            if (GameRuntimeMP.MatchGameOverSummary != null)
            {
                rank = GameRuntimeMP.MatchGameOverSummary.self.rank;
            }
        }
        else if (GameRuntimeMP.TeamMode)
        {
            if (GameRuntimeMP.TeamGameOverSummary != null)
            {
                rank = GameRuntimeMP.TeamGameOverSummary.rank;
            }
        }
        m_SelfRankText.text = rank.ToString();
    }
}
