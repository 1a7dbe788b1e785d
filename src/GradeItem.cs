/*
 * Renders one grade as a name, an icon and a star bar, or as a locked notice when the grade is
 * negative. Every widget field is null-checked, so one prefab can show any subset of them. When
 * the mapping has no star count, the star bar is drawn full and the Star value is printed as a
 * number instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class GradeItem : MonoBehaviour
{
    public Text m_GradeName;
    public Image m_GradeIcon;
    public UIProgressImage m_GradeStars;
    public Text m_CountText;
    public GameObject m_Locked;

    public void SetGrade(int _grade)
    {
        // A negative grade means locked: the notice text is filled from Settings.gradeUnlockLevel,
        // and the name, icon and stars are hidden.
        if (_grade < 0)
        {
            if (m_Locked != null)
            {
                m_Locked.SetActive(true);
                // Passing true lets GetComponentInChildren find an inactive Text, so this works
                // even if that child starts disabled.
                m_Locked.GetComponentInChildren<Text>(true).text = string.Format(Localization.GradeUnlockTips, LocalPlayerDatabase.Settings.gradeUnlockLevel);
            }

            if (m_GradeName != null)
            {
                m_GradeName.enabled = false;
            }

            if (m_GradeIcon != null)
            {
                m_GradeIcon.gameObject.SetActive(false);
            }

            if (m_GradeStars != null)
            {
                m_GradeStars.gameObject.SetActive(false);
            }
        }
        else
        {
            GradeMappingInfo mapping;
            // GetGradeInfo returns the display data and fills mapping with the star layout for the
            // same grade.
            var grade = LocalResources.GetGradeInfo(_grade, out mapping);

            if (m_GradeName != null)
            {
                m_GradeName.enabled = true;
                m_GradeName.text = grade.Name;
                m_GradeName.color = grade.Color;
            }

            if (m_GradeIcon != null)
            {
                m_GradeIcon.gameObject.SetActive(true);
                m_GradeIcon.sprite = SpriteSource.Inst.FindSprite(grade.Icon);
                // SetNativeSize makes the image take the pixel size of whichever sprite was found.
                m_GradeIcon.SetNativeSize();
            }

            if (m_GradeStars != null)
            {
                m_GradeStars.gameObject.SetActive(true);
                // For example, Star 3 with StarCount 5 fills three of five stars and hides the
                // counter; StarCount 0 with Star 120 draws the bar as 1 of 1 and the counter reads
                // 120.
                if (mapping.StarCount > 0)
                {
                    m_GradeStars.m_Progress = mapping.Star;
                    m_GradeStars.m_MaxProgress = mapping.StarCount;
                    m_GradeStars.UpdateProgress();

                    if (m_CountText != null)
                    {
                        m_CountText.gameObject.SetActive(false);
                    }
                }
                else
                {
                    var rank = mapping.Star;
                    m_GradeStars.m_Progress = 1;
                    m_GradeStars.m_MaxProgress = 1;
                    m_GradeStars.UpdateProgress();

                    if (m_CountText != null)
                    {
                        m_CountText.gameObject.SetActive(true);
                        m_CountText.text = rank.ToString();
                    }
                }
            }

            if (m_Locked != null)
            {
                m_Locked.SetActive(false);
            }
        }
    }
}
