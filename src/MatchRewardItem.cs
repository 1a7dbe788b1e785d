/*
 * A reward icon that holds tip text; ShowTips passes that text to the shared tips controller, then
 * hides the popup if the text is empty or otherwise places it at m_TipsOffset relative to this
 * item.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchRewardItem : MonoBehaviour
{
    public Image m_Img;
    public Text m_Num;
    public UITipsController m_Tips;
    public Vector2 m_TipsOffset;
    string m_TipsText;

    public void ShowTips()
    {
        m_Tips.SetTips(m_TipsText);
        if (string.IsNullOrEmpty(m_TipsText))
        {
            m_Tips.m_Tips.SetActive(false);
        }
        else
        {
            // Parenting to this item with worldPositionStays false makes anchoredPosition relative
            // to the item; restoring the old parent with true keeps that world position.
            Transform parent = m_Tips.m_Tips.transform.parent;
            m_Tips.m_Tips.transform.SetParent(transform, false);
            m_Tips.m_Tips.transform.GetComponent<RectTransform>().anchoredPosition = m_TipsOffset;
            m_Tips.m_Tips.transform.SetParent(parent, true);
        }
    }

    public void SetTips(string tips)
    {
        m_TipsText = tips;
    }
}
