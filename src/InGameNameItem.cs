/*
 * One floating name label holds a player name, a VIP icon fed with the role ID, and an optional
 * area text. SetFree hides the label and its area text when it goes back to the pool.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameNameItem : MonoBehaviour {
    public Text m_NameText;
    public BlueDiamondIcon m_BlueVipIcon;
    public Text m_AreaText;

    public void SetFree()
    {
        gameObject.SetActive(false);
        if (m_AreaText != null) {
            m_AreaText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// InGameNameUI reads this so it sets the area only once per label. SetFree resets it by hiding
    /// the area text.
    /// </summary>
    public bool HasAreaShown {
        get {
            return m_AreaText != null && m_AreaText.gameObject.activeSelf;
        }            
    }

    public void SetName(string name)
    {
        m_NameText.text = name;
    }

    public string GetName()
    {
        return m_NameText.text;
    }

    public void SetBlueVipInfo(uint ID)
    {
        if (m_BlueVipIcon != null)
        {
            m_BlueVipIcon.SetRoleID(ID);
        }
    }
    public void SetArea(string area)
    {
        if (m_AreaText == null) {
            return;
        }
        // A null or empty area hides the text instead of showing a blank.
        if (string.IsNullOrEmpty (area)) {
            m_AreaText.gameObject.SetActive (false);
            return;
        }
        m_AreaText.text = area;
        m_AreaText.gameObject.SetActive (true);
    }
}
