/*
 * A reveal card showing an item's name, a "+value" amount and an optional tip.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenBoxCardItem : MonoBehaviour
{
    public Text m_NameTxt;

    public Text m_ValueTxt;

    public Text m_TipsTxt;

	public void SetInfo(string name, int value, string tips = null)
    {
        m_NameTxt.text = name;
        m_ValueTxt.text = "+" + value;
        // The tip object is shown only when tips is not null, so an empty string still shows it.
        m_TipsTxt.gameObject.SetActive(tips != null);
        m_TipsTxt.text = tips;
    }

    public void SetNameVisible(bool visible)
    {
        m_NameTxt.gameObject.SetActive(visible);
    }
    
}
