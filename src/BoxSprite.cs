/*
 * Draws a box's picture from its BoxTable entry. SetBoxId loads the sprites named after the box's
 * Icon with "_0" and "_2" into two images. It gives each image its native size and a pivot taken
 * from the sprite. OpenBox swaps the first image to the "_3" sprite. The MVP marker, grade tag and
 * clock icon are shown or hidden here as well.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoxSprite : MonoBehaviour
{
    public Image m_Box1;
    public Image m_Box2;
    public Image m_GradeTag;
    public GameObject m_MVP;
    public GameObject m_ClockIcon;

    private BoxInfo m_Info;

    public void SetBoxId(int boxId, Sprite gradeSprite = null)
    {
        m_Info = LocalResources.BoxTable.Get(boxId);
        m_Box1.sprite = SpriteSource.Inst.FindSprite(m_Info.Icon + "_0");
        m_Box1.SetNativeSize();
        if (m_Box1.sprite != null)
        {
            // Sprite.pivot is in pixels, while RectTransform.pivot expects a fraction of the size.
            // So the sprite's pivot is divided by its rect size, and this is skipped when no
            // sprite was found.
            m_Box1.GetComponent<RectTransform>().pivot = MathUtility.Div(m_Box1.sprite.pivot, m_Box1.sprite.rect.size);
        }

        m_Box2.sprite = SpriteSource.Inst.FindSprite(m_Info.Icon + "_2");
        m_Box2.SetNativeSize();
        if (m_Box2.sprite != null)
        {
            m_Box2.GetComponent<RectTransform>().pivot = MathUtility.Div(m_Box2.sprite.pivot, m_Box2.sprite.rect.size);
        }
 
        if (m_MVP != null)
        {
            m_MVP.SetActive((m_Info.Mvp == 0) ? false : true);
        }

        if (m_GradeTag != null)
        {
            // A null gradeSprite hides the grade tag.
            if (gradeSprite == null)
            {
                m_GradeTag.gameObject.SetActive(false);
            }
            else
            {
                m_GradeTag.gameObject.SetActive(true);
                m_GradeTag.sprite = gradeSprite;
            }
        }
    }

    /// <summary>
    /// This reads m_Info, so SetBoxId must have been called first.
    /// </summary>
    public void OpenBox()
    {
        m_Box1.sprite = SpriteSource.Inst.FindSprite(m_Info.Icon + "_3");
        m_Box1.SetNativeSize();
        if (m_Box1.sprite != null)
        {
            m_Box1.GetComponent<RectTransform>().pivot = MathUtility.Div(m_Box1.sprite.pivot, m_Box1.sprite.rect.size);
        }
    }

    public void ShowTimeIcon()
    {
        if (m_ClockIcon != null)
        {
            m_ClockIcon.SetActive(true);
        }
    }

    public void HideTimeIcon()
    {
        if (m_ClockIcon != null)
        {
            m_ClockIcon.SetActive(false);
        }
    }
}
