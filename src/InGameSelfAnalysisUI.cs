/*
 * Fills the post-game self-summary from GameRuntimeMP rewards and game-over data: grade, coins,
 * experience, rounds left and cup results. Start records whether a grade-up effect played. OnShare
 * later reads that record, together with the cup values saved by InitCups, to build the share
 * preview and open it as a popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameSelfAnalysisUI : MonoBehaviour
{
    public GradeItem m_GradeItem;
    public InGameExpItem m_ExpItem;
    public InGameSummaryCoinItem m_CoinItem;
    public GameObject m_GradeTipButton;
    public InGameLeftRoundTdyItem m_LeftRoundTdyItem;
    public Button m_ShareButton;
    public UIPopup m_PreviewUI;

    private int[] m_Cups;
    private bool m_IsGradeUp;

    private void Start()
    {
        var reward = GameRuntimeMP.GameRewards;
        //初始化等级
        m_GradeItem.SetGrade(reward.newGrade);
        // The tip button is shown only for a non-negative new grade.
        m_GradeTipButton.SetActive(reward.newGrade >= 0);
        //设置金币数
        m_CoinItem.SetRewardCoins(reward.rewardCoins);
        //如果晋级了等级增加特效
        var gradeEffect = m_GradeItem.gameObject.GetComponent<InGameGradeEffect>();
        // m_IsGradeUp stays false unless the effect component exists and the game reports a
        // grade-up, which makes OnShare choose the Cups share type.
        if (gradeEffect != null && GameRuntimeMP.GameOverGradeUp)
        {
            gradeEffect.SetGrade(LocalPlayerDatabase.PlayerInfo.publicInfo.grade, reward.newGrade);
            m_IsGradeUp = gradeEffect.IsGradeUp;
        }
        //初始化经验信息
        var nlv = reward.newLevelInfo;
        var olv = LocalPlayerDatabase.PlayerInfo.publicInfo.levelInfo;
        m_ExpItem.SetInfo(olv, nlv, reward.addExp);
        //初始化开枪次数
        if (m_LeftRoundTdyItem != null)
        {
            m_LeftRoundTdyItem.SetInfo(reward.leftRoundTdy);
        }
        InitCups();
    }

    private void InitCups()
    {
        m_ShareButton.gameObject.SetActive(false);
        var go = GameRuntimeMP.GameOver;
        m_Cups = new int[]
        {
            go.finalLengthCup,
            go.maxLengthCup,
            go.continueKillCup,
            go.accelerateSecCup,
            go.smallKillBigCup,
        };

        // The share button stays hidden unless at least one cup value is positive, and even then
        // it is shown only outside witness mode.
        for (int i = 0; i < m_Cups.Length; i++)
        {
            if (m_Cups[i] > 0)
            {
                m_ShareButton.gameObject.SetActive(!GameRuntimeMP.WitnessMode);
                break;
            }
        }
    }

    public void OnShare()
    {
        if (CameraSnapshotManager.Inst != null)
        {
            // Passing true also searches inactive children, so a preview object that is currently
            // hidden is still found.
            var previewInfo = CameraSnapshotManager.Inst.gameObject.GetComponentInChildren<SharePreviewInfo>(true);
            if (previewInfo != null)
            {
                var shareType = m_IsGradeUp
                    ? SharePreviewInfo.ShareType.GradeUp
                    : SharePreviewInfo.ShareType.Cups;
                previewInfo.SetPreviewInfo(
                    LocalPlayerDatabase.LoginInfo.roleID,
                    LocalPlayerDatabase.PlayerInfo.publicInfo,
                    shareType);
                previewInfo.SetCups(m_Cups);
                previewInfo.SetGrade(GameRuntimeMP.GameRewards.newGrade);
                UILobby.Current.Popup(m_PreviewUI);
            }
        }
    }
}
