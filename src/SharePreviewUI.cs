/*
 * On enable, captures a screenshot to a temporary JPEG and keeps the share button disabled until
 * the capture callback shows the preview. OnShare then sends that file and reports success or
 * failure as a tip.
 */
using UnityEngine;
using UnityEngine.UI;

public class SharePreviewUI : MonoBehaviour
{
    public RawImage m_PreviewImage;
    public Button m_ShareButton;

    string m_ShareFilePath;

    private void OnEnable()
    {
        if(!Application.isPlaying)
        {
            return;
        }

        // Disabled first so OnShare cannot send the file before the capture completes.
        m_ShareButton.GetComponent<Button>().enabled = false;
        m_ShareFilePath = Application.temporaryCachePath + "/preview.jpg";
        CameraSnapshotManager.CaptureShot(m_ShareFilePath, OnCaptureShotComplete);
    }

    public void OnShare()
    {
        ShareManager.Inst.Share(string.Empty, string.Empty, null, m_ShareFilePath, string.Empty, () =>
        {
            UILobby.Current.ShowTips(Localization.TipsShareSuccess);
        }, () =>
        {
            UILobby.Current.ShowTips(Localization.TipsShareFail);
        });  
    }

    private void OnCaptureShotComplete()
    {
        m_PreviewImage.texture = CameraSnapshotManager.Inst.Texture;
        m_ShareButton.GetComponent<Button>().enabled = true;
    }
}
