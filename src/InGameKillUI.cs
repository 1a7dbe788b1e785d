/*
 * Shows the local player's continuous-kill and total-kill counts. Each frame it polls
 * PlayerController.Inst.Slither and rewrites a Text only when its count changes. A change in total
 * kills also plays a short green scale pulse before the text turns white again.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class InGameKillUI : MonoBehaviour
{
    public Text m_TotalKill;
    public Text m_ContinuousKill;

    /// <summary>
    /// Both start at 0, so no text is written until a count first differs from zero.
    /// </summary>
    private int m_LastTotalKill;
    private int m_LastContinuousKill;

    private void Update()
    {
        if (PlayerController.Inst != null)
        {
            int continousKill = PlayerController.Inst.Slither.ContinueKill;
            if (continousKill != m_LastContinuousKill)
            {
                if (m_ContinuousKill != null)
                {
                    // The count is formatted into the localized pattern; the stored value updates
                    // even when the Text is unassigned.
                    m_ContinuousKill.text = string.Format(Localization.ContinuousKill, continousKill);
                }
                m_LastContinuousKill = continousKill;
            }
            int totalKill = PlayerController.Inst.Slither.TotalKill;
            if (totalKill != m_LastTotalKill)
            {
                if (m_TotalKill != null)
                {
                    m_TotalKill.text = string.Format(Localization.TotalKill, totalKill);
                    TweenTotalKill();
                }
                m_LastTotalKill = totalKill;
            }
        }
    }

    private void TweenTotalKill()
    {
        m_TotalKill.color = Color.green;
        // The text scales to 2 over 0.25 s, waits 0.12 s, scales back to 1 over 0.25 s and then
        // turns white, about 0.62 s in all.
        m_TotalKill.transform.DOScale(2.0f, 0.25f).SetEase(Ease.InBack).OnComplete(() =>
        {
            m_TotalKill.transform.DOScale(1.0f, 0.25f).SetDelay(0.12f).OnComplete(() =>
            {
                m_TotalKill.color = Color.white;
            });
        });
    }
}
