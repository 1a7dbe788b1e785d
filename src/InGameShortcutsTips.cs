/*
 * Shows or hides a shortcut-tips object, which starts hidden; ShowTips and HideTips toggle it.
 */
using UnityEngine;

public class InGameShortcutsTips : MonoBehaviour
{

    public GameObject m_ShortcutsTip;

    void Awake()
    {
        m_ShortcutsTip.SetActive(false);
    }

    public void ShowTips()
    {
        m_ShortcutsTip.SetActive(true);
    }

    public void HideTips()
    {
        m_ShortcutsTip.SetActive(false);
    }

}
