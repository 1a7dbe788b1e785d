/*
 * Builds the season-end grade summary from LocalPlayerDatabase.GradeSummaryInfo: each time it is
 * enabled, it fills the previous and new grade, six stat rows and a reward box. The player opens
 * the box first. Its completion callback swaps the open button for the opened one. Then it either
 * reveals the share and next-season buttons or, when there is no previous grade, closes the popup.
 * Sharing hands the data to a SharePreviewInfo under CameraSnapshotManager and pops up the
 * preview.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class GradeSummaryUI : MonoBehaviour
{
    /// <summary>
    /// One stat row: a value label plus a multi-state note widget whose state and text come from
    /// the row's note type.
    /// </summary>
    [Serializable]
    public class Item
    {
        public UIStateItem note;
        public Text text;
    }

    public GradeItem m_LastGradeSummary;
    public GradeItem m_NewGradeSummary;

    public Item m_LastRank;
    public Item m_TotalLength;
    public Item m_TotalKill;
    public Item m_MVP;
    public Item m_TrophyNum;
    public Item m_GameNum;

    public BoxSprite m_Box;
    public BoxOpenUI m_BoxOpenUI;
    public UIPopup m_SharePreviewUI;

    public GameObject m_ShareButton;
    public GameObject m_OpenNewSeasonButton;
    public GameObject m_OpenBoxButton;
    public GameObject m_BoxOpenedButton;

    /// <summary>
    /// Start runs only once, so the button layout set here is not restored when the panel is
    /// enabled again; OnEnable only refreshes the data.
    /// </summary>
    void Start()
    {
        m_ShareButton.SetActive(false);
        m_OpenNewSeasonButton.SetActive(false);
        m_OpenBoxButton.SetActive(true);
        m_BoxOpenedButton.SetActive(false);
    }

    private void OnEnable()
    {
        m_LastGradeSummary.SetGrade(LocalPlayerDatabase.GradeSummaryInfo.lastGrade);
        m_NewGradeSummary.SetGrade(LocalPlayerDatabase.GradeSummaryInfo.newGrade);
        SetItem(m_LastRank, LocalPlayerDatabase.GradeSummaryInfo.rank);
        SetItem(m_TotalLength, LocalPlayerDatabase.GradeSummaryInfo.totalLength);
        SetItem(m_TotalKill, LocalPlayerDatabase.GradeSummaryInfo.totalKill);
        SetItem(m_MVP, LocalPlayerDatabase.GradeSummaryInfo.mvp);
        SetItem(m_TrophyNum, LocalPlayerDatabase.GradeSummaryInfo.trophyNum);
        SetItem(m_GameNum, LocalPlayerDatabase.GradeSummaryInfo.gameNum);
        m_Box.SetBoxId(LocalPlayerDatabase.GradeSummaryInfo.boxID, null);
    }

    private void SetItem(Item item, GameMessages.GradeSummaryItem v)
    {
        if (item.text != null)
        {
            item.text.text = v.value.ToString();
        }

        // The note state is the note type minus one, clamped to the states the widget has. For
        // example, with three states a type value of 1 gives state 0, and a value of 5 is clamped
        // to state 2.
        item.note.State = Mathf.Clamp((int)v.noteType - 1, 0, item.note.m_Items.Count - 1);

        // None hides the note, and each other listed type writes noteParam into the note's active
        // text in its own format. Any other value leaves the text as it was.
        switch (v.noteType)
        {
            case GameMessages.GradeSummaryNoteType.None:
                item.note.gameObject.SetActive(false);
                break;
            case GameMessages.GradeSummaryNoteType.Rank:
                item.note.ActiveText.text = string.Format(Localization.RankFormat, v.noteParam);
                break;
            case GameMessages.GradeSummaryNoteType.Percent:
                item.note.ActiveText.text = string.Format(Localization.GradeSummaryNotePercent, v.noteParam);
                break;
            case GameMessages.GradeSummaryNoteType.Round:
                item.note.ActiveText.text = string.Format(Localization.GradeSummaryNoteRound, v.noteParam);
                break;
            default:
                break;
        }
    }

    public void OnOpenClicked()
    {
        // EnableShareButton is passed as the completion callback, so the button swap happens only
        // when BoxOpenUI invokes it.
        BoxOpenUI.OpenBoxByTypeID(m_BoxOpenUI, LocalPlayerDatabase.GradeSummaryInfo.boxID, GameMessages.BoxType.GradeSummary, EnableShareButton);
    }

    void EnableShareButton()
    {
        m_OpenBoxButton.SetActive(false);
        m_BoxOpenedButton.SetActive(true);
        // A grade of 0 or above counts as a previous-season grade that can be shared.
        if (LocalPlayerDatabase.GradeSummaryInfo.lastGrade >= 0)
        {
            m_ShareButton.SetActive(true);
            m_OpenNewSeasonButton.SetActive(true);
        }
        else
        {
            //段位为负, 表明刚进入第1赛季, 开出了奖励英雄, 没有上赛季段位数据可供分享, 故直接结束
            GoBack();
        }
    }

    public void OnShare()
    {
        //分享数据交给Snapshot Manager管理，以便触发输出分享图片，并将分享图片绘制到UI中
        if (CameraSnapshotManager.Inst != null)
        {
            // Passing true includes inactive components, so the preview info is found even while
            // it is hidden.
            var previewInfo = CameraSnapshotManager.Inst.gameObject.GetComponentInChildren<SharePreviewInfo>(true);
            if (previewInfo != null)
            {
                previewInfo.SetPreviewInfo(LocalPlayerDatabase.LoginInfo.roleID, LocalPlayerDatabase.PlayerInfo.publicInfo, SharePreviewInfo.ShareType.GradeSummary);
                previewInfo.SetGrade(LocalPlayerDatabase.GradeSummaryInfo.lastGrade);
                // The preview pops up only when both the snapshot manager and the preview info
                // exist; otherwise the click does nothing.
                UILobby.Current.Popup(m_SharePreviewUI);
            }
        }
    }

    public void OnOpenNewSeason()
    {
        GoBack();
    }

    void GoBack()
    {
        // This needs a UIPopup on the same GameObject; both the next-season button and the
        // no-grade path close the summary this way.
        GetComponent<UIPopup>().GoBack();
    }
}
