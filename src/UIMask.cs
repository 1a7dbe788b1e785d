/*
 * Clips child UI through shader materials. Each frame it works out the mask rectangle relative to
 * its canvas, passes that rectangle and a clip size to two materials, and assigns them to every
 * MaskableGraphic below it, giving Text the font variant. It also tracks which direct children of
 * m_ContentRect overlap the mask and sends OnVisibleInUIMask or OnInvisibleInUIMask only when that
 * changes. GetMaskRect must run before UpdateVisibility because it fills cornersMask, which the
 * overlap test reads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIMask : MonoBehaviour
{
    public Vector2 m_ClipSize;
    public RectTransform m_ContentRect;

    RectTransform m_RootRect;
    RectTransform m_MaskRect;

    Vector3[] cornersRoot = new Vector3[4];
    Vector3[] cornersMask = new Vector3[4];
    Vector3[] cornersItem = new Vector3[4];

    Material m_UIMat;
    Material m_UIFontMat;

    List<MaskableGraphic> childGraphics = new List<MaskableGraphic>();
    List<bool> itemVisibilities = new List<bool>();

    void Start()
    {
        // The nearest parent Canvas supplies the reference frame that the mask is normalized
        // against.
        m_RootRect = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
        m_MaskRect = GetComponent<RectTransform>();
        
        // initialize materials
        Shader maskShader = Shader.Find("UI/Default-Optimized");
        // One material serves images and the other, with FONT_ON, serves text; both enable
        // USEMASK_ON and get the same vectors.
        m_UIMat = new Material(maskShader);
        m_UIMat.EnableKeyword("USEMASK_ON");
        m_UIFontMat = new Material(maskShader);
        m_UIFontMat.EnableKeyword("USEMASK_ON");
        m_UIFontMat.EnableKeyword("FONT_ON");

        // Applied right away rather than waiting for the first LateUpdate.
        LateUpdate();
    }
    void LateUpdate()
    {
        Vector4 maskRect = GetMaskRect();
        Vector2 clipSize = GetClipSize();
        m_UIMat.SetVector("_MaskRect", maskRect);
        m_UIMat.SetVector("_ClipSize", clipSize);
        m_UIFontMat.SetVector("_MaskRect", maskRect);
        m_UIFontMat.SetVector("_ClipSize", clipSize);

        // Re-collected every frame so graphics added under the mask also receive the materials.
        GetComponentsInChildren(true, childGraphics);
        for (int i = 0; i < childGraphics.Count; i++)
        {
            MaskableGraphic graphic = childGraphics[i];
            if (graphic is Text)
                graphic.material = m_UIFontMat;
            else
                graphic.material = m_UIMat;
        }

        UpdateVisibility();
    }
    void UpdateVisibility()
    {
        if (m_ContentRect == null)
            return;
        AABB2D rect = new AABB2D();
        rect.Min = cornersMask[0];
        rect.Max = cornersMask[2];
        int childCount = m_ContentRect.transform.childCount;
        // Flags are stored by child index and the list only grows; a new entry starts false, so a
        // child sends OnVisibleInUIMask the first time it overlaps.
        while (itemVisibilities.Count < childCount)
            itemVisibilities.Add(false);
        for (int i = 0; i < childCount; i++)
        {
            Transform child = m_ContentRect.transform.GetChild(i);
            // Inactive children keep their last flag and receive no message.
            if (child.gameObject.activeSelf)
            {
                RectTransform rectTfm = child.GetComponent<RectTransform>();
                if (rectTfm != null)
                {
                    AABB2D itemRect = new AABB2D();
                    rectTfm.GetWorldCorners(cornersItem);
                    itemRect.Min = cornersItem[0];
                    itemRect.Max = cornersItem[2];
                    // Corners 0 and 2 are bottom-left and top-right, giving a world-space box;
                    // items with zero width or height count as outside.
                    if (itemRect.size.x > 0 && itemRect.size.y > 0 && rect.Intersect(itemRect))
                    {
                        if (!itemVisibilities[i])
                        {
                            child.gameObject.SendMessage("OnVisibleInUIMask", SendMessageOptions.DontRequireReceiver);
                            itemVisibilities[i] = true;
                        }
                    }
                    else
                    {
                        if (itemVisibilities[i])
                        {
                            child.gameObject.SendMessage("OnInvisibleInUIMask", SendMessageOptions.DontRequireReceiver);
                            itemVisibilities[i] = false;
                        }
                    }
                }
            }
        }
    }
    Vector4 GetMaskRect()
    {
        m_RootRect.GetWorldCorners(cornersRoot);
        m_MaskRect.GetWorldCorners(cornersMask);
        // Left edge and top edge as fractions of the canvas, with y flipped to measure from the
        // top. Example: canvas 0..1000 by 0..500 and mask x 250..750, y 100..400 give minx 0.25,
        // miny 0.2, dx 0.5, dy 0.6, so the result is center (0.5, 0.5) and scale (4, 3.33).
        float minx = (cornersMask[1].x - cornersRoot[1].x) / (cornersRoot[2].x - cornersRoot[1].x);
        float miny = (cornersMask[1].y - cornersRoot[0].y) / (cornersRoot[1].y - cornersRoot[0].y);
        miny = 1.0f - miny; // reverse y
        float dx = (cornersMask[2].x - cornersMask[1].x) / (cornersRoot[2].x - cornersRoot[1].x);
        float dy = (cornersMask[1].y - cornersMask[0].y) / (cornersRoot[1].y - cornersRoot[0].y);
        return new Vector4(minx + dx * 0.5f, miny + dy * 0.5f, 2 / dx, 2 / dy);
    }
    Vector2 GetClipSize()
    {
        // Equals screen size divided by the clip size, with each axis clamped to at least 1.
        // Example: a 1920-wide screen and a clip of 20 give 96, and a clip of 0 gives 1920.
        float fx = Mathf.Max(m_ClipSize.x, 1) / Screen.width;
        float fy = Mathf.Max(m_ClipSize.y, 1) / Screen.height;
        return new Vector2(1 / fx, 1 / fy);
    }
}
