/*
 * Shows one post-game statistic row. Start picks the matching entry from GameRuntimeMP.AnalysisHub
 * by m_AnalysisType, fills the average text and counts the current value up through
 * UINumberEffect. A timed OnAnimateComplete then reveals the best marker, sets the cup state and
 * may start the experience move effect. ForceFinishAnimate cancels that timer and applies the same
 * end state at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameAnalysisItem : MonoBehaviour
{
    [System.Serializable]
    public enum AnalysisType
    {
        FinalLength,
        MaxLength,
        ContinueKill,
        AccelerateSec,
        SmallKillBig,
    }

    public AnalysisType m_AnalysisType;
    public UIStateImage m_CupImage;
    public UINumberEffect m_CurValue;
    public Text m_AvgText;
    public Image m_BestImage;
    public InGameExpMoveEffect m_ExpMoveEffect;

    bool m_Animating;
    GameMessages.AnalysisInfo m_AnalysisInfo;

    private void Awake()
    {
        m_Animating = false;
        // The effect stays hidden until a cup is awarded, and this line needs m_ExpMoveEffect to
        // be assigned.
        m_ExpMoveEffect.gameObject.SetActive(false);
    }

    void Start ()
    {
        Init();
        // Only the AccelerateSec row gets a seconds suffix; for every other type simbol stays
        // empty, so nothing is appended to the average text.
        string simbol = string.Empty;
        if (m_AnalysisType == AnalysisType.AccelerateSec)
        {
            simbol = Localization.Second;
            m_CurValue.SetSimbol(simbol);
        }
        m_AvgText.text = string.Format(Localization.AnalysisAvgFormat, m_AnalysisInfo.avgValue) + simbol;
        m_BestImage.gameObject.SetActive(false);
        m_CupImage.State = 0;
        OnAnimate();
    }

    void OnAnimate()
    {
        m_Animating = true;
        m_BestImage.gameObject.SetActive(false);
        m_CupImage.State = 0;
        m_CurValue.SetNum(m_AnalysisInfo.curValue);
        m_CurValue.Animate();
        // The wait equals the counter's delay plus its longest duration, so the final reveal comes
        // after the number has stopped counting.
        Invoke("OnAnimateComplete", m_CurValue.m_MaxDurationTime + m_CurValue.m_Delay);
    }

    public void OnAnimateComplete()
    {
        m_Animating = false;
        m_BestImage.gameObject.SetActive(m_AnalysisInfo.IsBest);
        m_CupImage.State = m_AnalysisInfo.cup;
        // The experience effect starts only when a cup above 0 was earned and the match actually
        // awarded experience.
        if (m_ExpMoveEffect != null && m_AnalysisInfo.cup > 0 && GameRuntimeMP.GameRewards.addExp > 0)
        {
            m_ExpMoveEffect.gameObject.SetActive(true);
        }
    }

    public void ForceFinishAnimate()
    {
        // The pending completion is cancelled and the counter is forced only while animating;
        // otherwise the end state is simply applied again.
        if (m_Animating)
        {
            CancelInvoke("OnAnimateComplete");
            m_CurValue.ForceFinish();
        }
        m_Animating = false;
        if (m_BestImage != null)
        {
            m_BestImage.gameObject.SetActive(m_AnalysisInfo.IsBest);
        }
        if (m_CupImage != null)
        {
            m_CupImage.State = m_AnalysisInfo.cup;
        }
        if (m_ExpMoveEffect != null)
        {
            m_ExpMoveEffect.ForceFinishAnimate();
        }
        
    }

    private void OnDisable()
    {
        // m_AnalysisInfo stays null until Init runs in Start, so disabling before Start skips the
        // forced finish.
        if (m_AnalysisInfo != null)
            ForceFinishAnimate();
    }

    void Init()
    {
        var hub = GameRuntimeMP.AnalysisHub;
        // Each of the five enum values reads the hub field of the same name.
        switch (m_AnalysisType)
        {
            case AnalysisType.AccelerateSec:
                m_AnalysisInfo = hub.accelerateSec;
                break;
            case AnalysisType.ContinueKill:
                m_AnalysisInfo = hub.continueKill;
                break;
            case AnalysisType.MaxLength:
                m_AnalysisInfo = hub.maxLength;
                break;
            case AnalysisType.SmallKillBig:
                m_AnalysisInfo = hub.smallKillBig;
                break;
            case AnalysisType.FinalLength:
                m_AnalysisInfo = hub.finalLength;
                break;
        }
    }
}
