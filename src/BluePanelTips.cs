/*
 * Shows or hides one tip panel object, for wiring to UI events such as button clicks.
 */
using UnityEngine;
using GameMessages;
using UnityEngine.Events;
using UnityEngine.UI;

public class BluePanelTips : MonoBehaviour
{
    public GameObject m_TipPanel;

    public void ShowTips()
    {
        m_TipPanel.SetActive(true);
    }

    public void HideTips()
    {
        m_TipPanel.SetActive(false);
    }
}
