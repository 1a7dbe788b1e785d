/*
 * Shows a non-negative number of seconds on the sibling Text as its largest whole unit plus one
 * finer remainder unit. Awake caches the Text, then SetTime picks the unit bracket, builds a count
 * and a unit suffix, and fills m_Format with them.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UITimeText : MonoBehaviour
{
    const int minute = 60;
    const int hour = 3600;
    const int day = 86400;

    Text m_Text;

    public string m_Day = "天";
    public string m_Hour = "小时";
    public string m_Minute = "分";
    public string m_Second = "秒";

    /// <summary>
    /// 格式化文本，0是时间数字，1是时间单位
    /// </summary>
    public string m_Format = "{0}{1}";

    void Awake()
    {
        m_Text = GetComponent<Text>();
    }

    ///<summary>
    ///按秒修改时间显示
    ///</summary>
    public void SetTime(int seconds)
    {
        // Negative input is clamped, so it shows as zero seconds.
        seconds = Mathf.Max(seconds, 0);
        int time = 0;
        string unit = null;
        if (seconds < minute)
        {
            time = seconds;
            unit = m_Second;
        }
        else if (seconds < hour)
        {
            time = (int)(seconds / minute);
            // The seconds remainder is added even when zero: 125 gives 2 with suffix
            // m_Minute+"5"+m_Second, and 120 gives m_Minute+"0"+m_Second.
            unit = m_Minute + seconds % minute + m_Second;
        }
        else if (seconds < day)
        {
            time = (int)(seconds / hour);
            // Any leftover second adds a minutes part, even if that part is zero: 3725 gives 1
            // with m_Hour+"2"+m_Minute, and 3630 gives m_Hour+"0"+m_Minute.
            if (seconds % hour > 0)
            {
                unit = m_Hour + seconds % hour / minute + m_Minute;
            }
            else
            {
                unit = m_Hour;
            }
        }
        else
        {
            time = (int)(seconds / day);
            // Only whole hours of the remainder appear, so minutes and seconds beyond the day are
            // dropped.
            if (seconds % day > 0)
            {
                unit = m_Day + seconds % day / hour + m_Hour;
            }
            else
            {
                unit = m_Day;
            }

        }

        // If SetTime runs before Awake, m_Text is still null and nothing is displayed.
        if (m_Text != null)
        {
            m_Text.text = string.Format(m_Format, time, unit);
        }
    }

}
