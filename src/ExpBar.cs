/*
 * Shows a level number, an experience percentage and a fill bar from one LevelInfo, and each of
 * the three UI references is optional.
 */
using GameMessages;
using UnityEngine;

public class ExpBar : MonoBehaviour
{
	public UnityEngine.UI.Text m_Level;
	public UnityEngine.UI.Text m_ExpProgress;
	public UnityEngine.UI.Image m_Bar;

    public void SetLevelInfo(GameMessages.LevelInfo info)
    {
        if (m_Level != null)
        {
            m_Level.text = string.Format(Localization.LevelFormat, info.level);
        }

        // For example, curExp 50 and nextExp 200 give 0.25, shown as 25% and a quarter-filled bar;
        // the 0.001 floor keeps a zero nextExp from dividing by zero.
        float scale = info.curExp / Mathf.Max((float)info.nextExp, 0.001f);

        if (m_ExpProgress != null)
        {
            m_ExpProgress.text = string.Format("{0:N0}%", scale * 100);
        }

        if (m_Bar != null)
        {
            m_Bar.fillAmount = scale;
        }
    }
}
