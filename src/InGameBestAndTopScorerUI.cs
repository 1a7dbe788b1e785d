/*
 * Builds the game-over panel that shows the MVP and the longest player side by side. When the
 * local player is either of them, it adds the fire effect and sound and shows a share button.
 * OnShare fills the SharePreviewInfo found under the snapshot manager with these results and pops
 * up the preview.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameBestAndTopScorerUI : MonoBehaviour
{
    public InGameBestItem m_Best;
    public InGameBestItem m_TopScorer;
    public Text m_FreeFlowerText;
    public InGameCountdownUI m_ContinueButton;
    public GameObject m_Effect;
    public AudioItem m_WinAudio;
    public AudioItem m_FireAudio;
    public Button m_ShareButton;
    public UIPopup m_PreviewUI;
    public bool m_PlayOnce = true;

    private void Awake()
    {
        m_Effect.SetActive(false);
        m_ShareButton.gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start ()
    {
        var summary = GameRuntimeMP.GameOverRanks;
        var bestInfo = summary.mvp;
        m_Best.SetInfo(bestInfo, bestInfo.nameInfo);
        // The first length rank is copied into a new summary (param becomes length) so
        // InGameBestItem.SetInfo can show it; lengthRanks must hold at least one entry.
        GameMessages.PlayerSummaryInfo topLengthInfo = new GameMessages.PlayerSummaryInfo();
        GameMessages.PlayerSummaryRankInfo centerRank = summary.lengthRanks[0];
        topLengthInfo.id = centerRank.id;
        topLengthInfo.length = centerRank.param;
        topLengthInfo.nameInfo = centerRank.nameInfo;
        m_TopScorer.SetInfo(topLengthInfo, topLengthInfo.nameInfo);
        if (bestInfo.id == InGameScene.Inst.PlayerID || topLengthInfo.id == InGameScene.Inst.PlayerID)
        {
            m_Effect.SetActive(true);
            SoundManager.PlayOnce(m_FireAudio);
            // Witnesses never see the share button.
            m_ShareButton.gameObject.SetActive(!GameRuntimeMP.WitnessMode);
        }
        SoundManager.PlayOnce(m_WinAudio);
    }

    private void OnEnable()
    {
        // With m_PlayOnce cleared, every enable plays the win sound, in addition to the play in
        // Start.
        if (!m_PlayOnce)
            SoundManager.PlayOnce(m_WinAudio);
    }

    public void OnShare()
    {
        if (CameraSnapshotManager.Inst != null)
        {
            var info = CameraSnapshotManager.Inst.gameObject.GetComponentInChildren<SharePreviewInfo>(true);
            if (info != null)
            {
                info.SetPreviewInfo(LocalPlayerDatabase.LoginInfo.roleID, LocalPlayerDatabase.PlayerInfo.publicInfo, SharePreviewInfo.ShareType.Best);
                info.SetBestInfo(m_Best.IsMySelf, m_TopScorer.IsMySelf);
                UILobby.Current.Popup(m_PreviewUI);
            }
        }
    }
}
