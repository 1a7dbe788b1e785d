/*
 * Shows one reward record row: the player's name (or a "you" label for the local role), the reward
 * icon, and a relative age such as minutes or hours ago. A repeating invoke keeps the age text
 * current; its period is picked from the record's age when SetInfo runs. Mask visibility toggles
 * only m_RootItem, so the timer keeps running.
 */
using UnityEngine;
using UnityEngine.UI;

public class LotteryRecordItem : MonoBehaviour
{
    private const int MiniteSecs = 60;
    private const int HourSecs = 60 * 60;
    private const int DaySecs = 24 * 60 * 60;

    public GameObject m_RootItem;
    public UnderLineText m_AccountNameText;
    public Image m_RewardImage;
    public Text m_YouText;
    public Text m_TimeText;
    public Text m_TimeBackText;
    public PlayerSpaceButton m_SpaceButton;
    int m_Time;

    public void SetInfo(uint id, string name, int itemID, int itemCount, int time)
    {
        m_SpaceButton.SetPlayerID(id);
        m_AccountNameText.text = name;

        bool isSelf = (id == LocalPlayerDatabase.LoginInfo.roleID);
        m_YouText.gameObject.SetActive(isSelf);
        m_AccountNameText.gameObject.SetActive(!isSelf);

        var lotteryInfo = LocalResources.GetLotteryItem(itemID, itemCount);
        string icon = (lotteryInfo == null) ? string.Empty : lotteryInfo.Name;
        m_RewardImage.sprite = SpriteSource.Inst.FindSprite(icon);

        m_Time = time;
        UpdateTimeText();
        BeginCheckTime();
    }

    void BeginCheckTime()
    {
        // Cancels every invoke on this component, so a reused row never runs two timers.
        CancelInvoke();
        // Ages over a day refresh hourly, ages over an hour refresh each minute, and anything
        // younger refreshes each second; for example, 90 s old gives 1 s and 2 h old gives 60 s.
        int interval = 1;
        int delta = UtcTimeStamp.Now - m_Time;
        if (delta > DaySecs)
        {
            interval = HourSecs;
        }
        else if (delta > HourSecs)
        {
            interval = MiniteSecs;
        }

        InvokeRepeating("CheckTime", interval, interval);
    }

    void CheckTime()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        UpdateTimeText();
    }

    void UpdateTimeText()
    {
        string text = string.Empty;
        // Integer division truncates: 150 s shows 2 plus Minute, and 7300 s shows 2 plus Hour.
        // Under 60 s, including a negative age, it shows JustNowTxt and hides m_TimeBackText.
        int delta = UtcTimeStamp.Now - m_Time;
        m_TimeBackText.gameObject.SetActive(delta >= MiniteSecs);
        if (delta < MiniteSecs)
        {
            text = Localization.JustNowTxt;
        }
        else if (delta < HourSecs)
        {
            text = (delta / MiniteSecs) + Localization.Minute;
        }
        else if (delta < DaySecs)
        {
            text = (delta / HourSecs) + Localization.Hour;
        }
        else
        {
            text = (delta / DaySecs) + Localization.Day;
        }

        m_TimeText.text = text;
    }

    void OnVisibleInUIMask()
    {
        if (!m_RootItem.activeSelf)
        {
            m_RootItem.SetActive(true);
        }
    }

    void OnInvisibleInUIMask()
    {
        if (m_RootItem.activeSelf)
        {
            m_RootItem.SetActive(false);
        }
    }
}
