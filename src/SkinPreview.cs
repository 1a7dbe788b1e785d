/*
 * Renders a slither skin preview into a given render texture, reached through the static Inst that
 * Awake sets.
 */
using UnityEngine;

public class SkinPreview : MonoBehaviour {

    public Camera m_Camera;
    public SlitherPreview m_SlitherPreview;

    public static SkinPreview Inst;

    void Awake()
    {
        Inst = this;
    }
	
    /// <summary>
    /// Moves the camera to the skin's preview height while keeping its x and z, and matches its
    /// aspect to the texture; a null texture does nothing.
    /// </summary>
    public void Render(RenderTexture rt, int skinID, float animatingTime)
    {
        if (rt == null)
            return;
        m_SlitherPreview.SetSkinID(skinID, animatingTime);
        float y = LocalResources.SkinTable.Get(skinID).PreviewOffset;
        Vector3 pos = m_Camera.transform.localPosition;
        m_Camera.targetTexture = rt;
        m_Camera.aspect = (float)(rt.width) / (float)(rt.height);
        m_Camera.transform.localPosition = new Vector3(pos.x, y, pos.z);
        m_Camera.Render();
    }
}
