/*
 * Shows a player's grade: the grade-progression strip, the skin and box of the selected grade, and
 * the medals for levelling up, plus a countdown to the next grade summary. Entering the UI loads
 * the local player's info. UseOtherPlayerInfo can switch the display to another player, and it
 * resets the selection to the first grade. Changes to selection or player info only set m_Dirty,
 * and Update rebuilds the content at most once per frame. Update also refreshes the countdown text
 * only when the remaining time changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GradeInfoUI : UIEventListener
{
    public float m_TweenDuration = 0.2f;
    public BoxSprite m_Box;
    public StoreSkinItem m_SkinItem;
    public PlayerInfoUI m_PlayerInfo;
    public Transform m_GradeItemContainer;
    public GameObject m_GradeItemTemplate;
    public int m_MaxGradeItemCount = 3;
    public Text m_BoxNextTime;
    public Image m_MedalItemTemplate;
    public Transform m_MedalItemContainer;

    int m_SelectedIdx;
    int m_CurrentGrade;
    /// <summary>
    /// Starts at -1 so the first Update writes the countdown text unless the real value is also -1.
    /// </summary>
    private int m_LastTimeLeft = -1;
    GradeMappingInfo m_CurrentGradeMapping;
    List<UISelectableButton> m_GradeItems = new List<UISelectableButton>();
    List<Image> m_MedalItems = new List<Image>();
    bool m_Dirty = true;

    public override void OnEnterUI()
    {
        // Any change to the local player's info marks the view dirty. OnExitUI removes this
        // subscription again.
        LocalPlayerDatabase.OnPlayerInfoChanged += MarkDirty;
        m_SkinItem.gameObject.SendMessage("OnVisibleInUIMask", SendMessageOptions.DontRequireReceiver);
        // Passing null and 0 makes UseOtherPlayerInfo fall back to the local player's public info.
        UseOtherPlayerInfo(null, 0);
        MarkDirty();
    }

    public override void OnExitUI()
    {
        m_SkinItem.gameObject.SendMessage("OnInvisibleInUIMask", SendMessageOptions.DontRequireReceiver);
        LocalPlayerDatabase.OnPlayerInfoChanged -= MarkDirty;
    }

    /// <summary>
    /// Rebuilds the grade strip from m_CurrentGrade upward and creates no more than
    /// m_MaxGradeItemCount items. Grade ids are 1-based, so grade i reads gradeTable[i - 1].
    /// </summary>
    void InitializeGradeItems()
    {
        for (int i = 0; i < m_GradeItems.Count; i++)
        {
            Destroy(m_GradeItems[i].gameObject);
        }

        m_GradeItems.Clear();

        IdBasedList<GradeInfo> gradeTable = LocalResources.GradeTable;

        int count = gradeTable.Count;

        m_GradeItemTemplate.SetActive(false);
        m_MedalItemTemplate.gameObject.SetActive(false);

        // The loop stops at the table count or after the maximum number of items, whichever comes
        // first. For example, with current grade 5, a table of 6 and a maximum of 3, only grades 5
        // and 6 get items.
        for (int i = m_CurrentGrade; i <= count && i < m_CurrentGrade + m_MaxGradeItemCount; i++)
        {
            GameObject go = Instantiate<GameObject>(m_GradeItemTemplate);
            UISelectableButton item = go.GetComponent<UISelectableButton>();
            go.SetActive(true);
            go.transform.SetParent(m_GradeItemContainer, false);
            item.targetGraphic.GetComponent<Image>().sprite = SpriteSource.Inst.FindSprite(gradeTable[i - 1].Icon);

            m_GradeItems.Add(item);
        }
    }

    void MarkDirty()
    {
        m_Dirty = true;
    }

    void Update()
    {
        // UtcTimeStamp.Now is subtracted from the summary timestamp, so this is the number of
        // whole units left until the next summary.
        int timeLeft = LocalPlayerDatabase.GradeSummaryInfo.nextSummaryTimeStamp - UtcTimeStamp.Now;
        if (m_LastTimeLeft != timeLeft)
        {
            m_BoxNextTime.text = BoxTimeManager.GetFormatTime(timeLeft);

            m_LastTimeLeft = timeLeft;

            // A refresh of the grade summary is requested only on the frame where the countdown
            // reads exactly zero.
            if (timeLeft == 0)
            {
                GameLobbyUI.Inst.RefreshGradeSummary();
            }
        }

        if (m_Dirty)
        {
            UpdateContent();
            m_Dirty = false;
        }
    }

    void UpdateContent()
    {
        var info = new GameMessages.SkinStoreItemInfo();
        // The items start at the current grade's GradeId, so the selected index is added to it.
        // Index 0 is the current grade, 1 is the next one, and so on.
        GradeInfo grade = LocalResources.GradeTable.Get(m_CurrentGradeMapping.GradeId + m_SelectedIdx);
        info.skinID = grade.SkinId;
        info.expiredTime = -1;

        m_SkinItem.UpdateInfo(null, info);
        m_Box.SetBoxId(grade.BoxId, SpriteSource.Inst.FindSprite(grade.Icon));
        m_Box.GetComponent<UITipsController>().SetTips(grade.BoxTips);

        // The next-box countdown only makes sense for the current grade, so it is hidden when a
        // later grade is selected.
        m_BoxNextTime.gameObject.SetActive(m_SelectedIdx == 0);

        UpdateMedals();
    }

    /// <summary>
    /// Rebuilds the medal icons from the current grade mapping's parallel arrays, LevelUpMedalId
    /// and LevelUpMedalCount. They follow the player's mapping, not the selected grade.
    /// </summary>
    void UpdateMedals()
    {
        for (int i = 0; i < m_MedalItems.Count; i++)
        {
            Destroy(m_MedalItems[i].gameObject);
        }

        m_MedalItems.Clear();

        for (int i = 0; i < m_CurrentGradeMapping.LevelUpMedalId.Length; i++)
        {
            int medalId = m_CurrentGradeMapping.LevelUpMedalId[i];

            Image item = Instantiate<Image>(m_MedalItemTemplate);
            MedalInfo medal = LocalResources.MedalTable.Get(medalId);
            item.gameObject.SetActive(true);
            item.transform.SetParent(m_MedalItemContainer, false);

            item.sprite = SpriteSource.Inst.FindSprite(medal.Icon);
            int medalCount = m_CurrentGradeMapping.LevelUpMedalCount[i];
            // A count above 1 is put in front of the tips text. For example, a count of 3 gives
            // "3" followed by the tips, while a count of 1 shows the tips alone.
            item.GetComponentInChildren<Text>().text = medalCount > 1 ? medalCount + medal.Tips : medal.Tips;

            m_MedalItems.Add(item);
        }
    }

    /// <summary>
    /// Highlights only the matching item. It marks the view dirty only when the selected index
    /// actually changes.
    /// </summary>
    public void OnGradeItemSelect(UISelectableButton item)
    {
        for (int i = 0; i < m_GradeItems.Count; i++)
        {
            bool selected = m_GradeItems[i] == item;
            m_GradeItems[i].Select(selected);
            if (selected && m_SelectedIdx != i)
            {
                m_SelectedIdx = i;
                MarkDirty();
            }
        }
    }

    public void UseOtherPlayerInfo(GameMessages.PlayerPublicInfo info, uint roleId)
    {
        if (roleId == 0 || info == null)
        {
            info = LocalPlayerDatabase.PlayerInfo.publicInfo;
        }

        m_PlayerInfo.UseOtherPlayerInfo(info, roleId);
        m_CurrentGradeMapping = LocalResources.GetGradeMapping(info.grade);
        m_CurrentGrade = m_CurrentGradeMapping.GradeId;

        InitializeGradeItems();
        // This needs at least one grade item, which means the mapped GradeId must not exceed the
        // grade table count. If the index was already 0, the selection marks nothing dirty, so the
        // next line forces a refresh.
        OnGradeItemSelect(m_GradeItems[0]);
        MarkDirty();
    }
}
