/*
 * In witness mode this shows the witness marker and stops and hides the continue countdown.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameSummaryRanksUI : MonoBehaviour 
{
    public GameObject m_WitnessMode;
    public InGameCountdownUI m_ContiueCountDown;

    private void Start()
    {
        if (GameRuntimeMP.WitnessMode)
        {
            m_WitnessMode.SetActive(true);
            m_ContiueCountDown.StopCountDown();
            m_ContiueCountDown.gameObject.SetActive(false);
        }
    }
}
