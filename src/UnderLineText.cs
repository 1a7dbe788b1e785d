/*
 * Underlines a label by filling a second Text, stretched over its parent rect, with enough
 * underscores to span the label's preferred width. This is redone each time text is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnderLineText : MonoBehaviour
{
    public Text m_UnderLineText;
    public Text m_Text;

    public string text
    {
        get
        {
            return m_Text.text;
        }
        set
        {
            m_Text.text = value;
            UpdateUnderLine();
        }
    }

    void UpdateUnderLine()
    {
        var rectTran = m_UnderLineText.rectTransform;
        rectTran.anchoredPosition3D = Vector3.zero;
        rectTran.offsetMax = Vector2.zero;
        rectTran.offsetMin = Vector2.zero;
        rectTran.anchorMax = Vector2.one;
        rectTran.anchorMin = Vector2.zero;
        m_UnderLineText.text = "_";

        var unitWidth = m_UnderLineText.preferredWidth;
        var totalWidth = m_Text.preferredWidth;
        // For example, a 95 px label with 10 px underscores gives ceil(9.5) = 10. The loop starts
        // at 1 because one underscore is already set.
        int count = (int)Mathf.Ceil(totalWidth / unitWidth);
        for (var i = 1; i < count; i++)
        {
            m_UnderLineText.text += "_";
        }
    }
}
