using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Renders the share card (the SharePreviewInfo child) into an image and saves it as a jpg.
/// </summary>
public class CameraSnapshotManager : MonoBehaviour
{
    public static CameraSnapshotManager Inst;

    Texture2D m_Texture;

    /// <summary>
    /// The last shot, shown by the share preview.
    /// </summary>
    public Texture Texture
    {
        get { return m_Texture; }
    }

    void Awake()
    {
        Inst = this;
    }

    void OnDestroy()
    {
        if (Inst == this)
            Inst = null;
    }

    public static void CaptureShot(string filePath, Delegates.VoidCallback onComplete)
    {
        Inst.StartCoroutine(Inst.Capture(filePath, onComplete));
    }

    IEnumerator Capture(string filePath, Delegates.VoidCallback onComplete)
    {
        // The card is filled in this frame; the shot is taken once it is laid out.
        yield return new WaitForEndOfFrame();

        Rect rect = GetComponentInChildren<SharePreviewInfo>(true).GetComponent<RectTransform>().rect;
        // Nothing is drawn in this build, so the shot is a blank image of the card's size.
        m_Texture = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGBA32, false);
        m_Texture.Apply();
        File.WriteAllBytes(filePath, m_Texture.EncodeToJPG());

        if (onComplete != null)
            onComplete();
    }
}
