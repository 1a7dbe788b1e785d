/*
 * Each time it is enabled, requests match award info and shows the red point if the player has a
 * rank in the preliminary or finals list.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchCheckAward : MonoBehaviour
{
    public GameObject m_RedPoint;

    void Start()
    {

    }

    void Update()
    {

    }

    void OnEnable()
    {
        var request = new GameMessages.HttpRequestMatchAwardInfo();
        GameHttpManager.Inst.Send<GameMessages.HttpResponseMatchAwardInfo>(request, ShowAwardData);
    }

    void ShowAwardData(GameMessages.HttpResponseMatchAwardInfo info)
    {
        // Hidden only when both rank indexes are negative.
        if (info.myRankIndex< 0 &&info.finalsMyRankIndex<0)
        {
            m_RedPoint.SetActive(false);
        }
        else
        {
            m_RedPoint.SetActive(true);
        }
    }
    
}
