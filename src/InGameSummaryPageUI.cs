/*
 * Holds the per-page settings read by the summary screen, and stops the page's continue countdown
 * when another button is clicked.
 */
using UnityEngine;

public class InGameSummaryPageUI : MonoBehaviour 
{
    //是否显示免费送花
    public bool m_ShowFreeFlower;
    //继续按钮倒计时显示
    public InGameCountdownUI m_CountDown;

    public void OnClickSomeButton()
    {
        if (m_CountDown != null)
        {
            m_CountDown.StopCountDown();
        }
    }
}
