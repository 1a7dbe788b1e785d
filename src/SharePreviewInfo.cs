/*
 * Fills a share-preview card. SetPreviewInfo must run first, since it records the share type that
 * picks the visible layout and that SetGrade consults. The other setters then fill the active
 * layout: best-result badges, grade, cup icons or endless score.
 */
using UnityEngine;
using UnityEngine.UI;
public class SharePreviewInfo : MonoBehaviour
{
    public enum ShareType
    {
        GradeSummary,
        GradeUp,
        Best,
        Cups,
        Infinite
    }

    public HeadItem m_HeadItem;
    public Text m_DescText;
    public UIStateImage m_PlayModeTag;
    public GradeItem m_SummaryGradeItem;
    public GradeItem m_GradeUpItem;
    public UIStateImage[] m_Cups;
    public GameObject m_CupsLayout;
    public GameObject m_BestLayout;
    public GameObject m_SummaryGradeLayout;
    public GameObject m_GradeUpLayout;
    public GameObject m_InfiniteLayout;
    public GameObject m_And;
    public UIStateImage m_FirstBest;
    public UIStateImage m_SecondBest;
    public GameObject m_GradeText;
    public Text m_InfiniteText;

    private ShareType m_ShareType;

    /// <summary>
    /// True for Best, Cups and GradeUp; false for GradeSummary and Infinite.
    /// </summary>
    private bool SingleMode
    {
        get
        {
            return m_ShareType == ShareType.Best || m_ShareType == ShareType.Cups || m_ShareType == ShareType.GradeUp;
        }
    }

    void OnEnable()
    {
    }

    public void SetPreviewInfo(uint roleID, GameMessages.PlayerPublicInfo info, ShareType shareType)
    {
        if(m_HeadItem != null)
        {
            m_HeadItem.SetInfo(roleID, info);
        }

        m_ShareType = shareType;
        m_CupsLayout.SetActive(m_ShareType == ShareType.Cups);
        m_GradeUpLayout.SetActive(m_ShareType == ShareType.GradeUp);
        m_SummaryGradeLayout.SetActive(m_ShareType == ShareType.GradeSummary);
        m_BestLayout.SetActive(m_ShareType == ShareType.Best);
        m_InfiniteLayout.SetActive(m_ShareType == ShareType.Infinite);

        // The tag is hidden only for GradeSummary. State 0 marks single-mode types and state 1 is
        // used for Infinite.
        m_PlayModeTag.gameObject.SetActive(SingleMode || m_ShareType == ShareType.Infinite);
        m_PlayModeTag.State = SingleMode ? 0 : 1;
        m_DescText.text = LocalResources.RandomShareTips;
    }

    /// <summary>
    /// With both flags set, two badges joined by m_And are shown and the row shrinks to 0.55 scale.
    /// Otherwise one badge is shown at full size, in state 0 for best and 1 otherwise.
    /// </summary>
    public void SetBestInfo(bool best, bool topScore)
    {
        m_And.SetActive(best && topScore);
        m_SecondBest.gameObject.SetActive(best && topScore);
        m_FirstBest.State = best ? 0 : 1;
        float bestScale = (best && topScore) ? 0.55f : 1.0f;
        m_BestLayout.GetComponentInChildren<HorizontalLayoutGroup>().transform.localScale = new Vector3(bestScale, bestScale, 1.0f);
    }
    public void SetGrade(int grade)
    {
        if(m_ShareType == ShareType.GradeUp)
        {
            m_GradeUpItem.SetGrade(grade);
            // The extra grade text shows only below 70: a grade of 69 shows it and 70 hides it.
            m_GradeText.SetActive(grade < 70);
        }
        else if(m_ShareType == ShareType.GradeSummary)
        {
            m_SummaryGradeItem.SetGrade(grade);
        }
    }

    public void SetCups(int[] cups)
    {
        // Walks only as many slots as both arrays cover. A zero hides the cup's parent and a
        // positive value becomes the image state; a negative value keeps the parent visible with
        // its previous state.
        if(m_Cups != null && m_Cups.Length > 0)
        {
            for(int i = 0; i < cups.Length && i < m_Cups.Length; ++i)
            {
                m_Cups[i].transform.parent.gameObject.SetActive(cups[i] != 0);
                if(cups[i] > 0)
                {
                    m_Cups[i].State = cups[i];
                }
            }
        }
    }

    public void SetInfiniteScore(int score)
    {
        if(m_InfiniteText != null)
        {
            m_InfiniteText.text = score.ToString();
        }
    }
}
