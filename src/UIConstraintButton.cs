/*
 * A level-gated button. SetConstraitLevel stores the required and current levels and shows the
 * lock label and image only while the required level is higher. Clicks go through OnClick, which
 * shows a formatted tip in the lobby while locked and otherwise raises m_OnClick. If the levels
 * are never set, both are 0 and the button counts as unlocked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Button))]
public class UIConstraintButton : MonoBehaviour
{
    public Text m_ConstraintText;
    public GameObject m_TextImage;
    public UnityEvent m_OnClick;
    private Button m_Button;
    private int m_ConstraintLevel;
    private int m_CurLevel;
    private string m_TipsFormat;

    void Start()
    {
        m_Button = GetComponent<Button>();
        if (m_Button != null)
        {
            m_Button.onClick.AddListener(OnClick);
        }
    }
    void OnClick()
    {
        // Equal levels count as unlocked; only a current level below the required one blocks the
        // click.
        if (m_CurLevel < m_ConstraintLevel)
        {
            // The required level fills the {0} slot, so a format such as "Level {0}" with level 10
            // gives "Level 10".
            string txt = string.Format(m_TipsFormat, m_ConstraintLevel);
            UILobby.Current.ShowTips(txt);
        }
        else
        {
            m_OnClick.Invoke();
        }
    }
    public void SetConstraitLevel(int level, int curLevel, string tipsFormat)
    {
        m_ConstraintLevel = level;
        m_CurLevel = curLevel;
        m_TipsFormat = tipsFormat;


        if (m_ConstraintText != null)
        {
            m_ConstraintText.text = string.Format(Localization.UnlockLevelFormat, level);
            m_ConstraintText.gameObject.SetActive(level > curLevel);
        }
        if (m_TextImage != null)
        {
            m_TextImage.SetActive(level > curLevel);
        }

    }
}
