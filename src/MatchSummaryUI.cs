/*
 * Holds a state item and two count labels; it has no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchSummaryUI : MonoBehaviour
{
    public UIStateItem m_State;
    public Text m_BeansNum;
    public Text m_CoinsNum;
}
