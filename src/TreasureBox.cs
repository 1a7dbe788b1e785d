/*
 * The lobby entry point for boxes. Start records the static instance and reloads the box list,
 * keeping the button disabled until the reload's callback runs. It also subscribes to database
 * events, which OnDestroy removes. UpdateStatus lights m_BoxEffect when some box is ready to open
 * or can be started. The static helpers IsAnotherUnlocking and GetTimeStr are also used by BoxItem
 * and BoxUnLockUI.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreasureBox : MonoBehaviour
{
    public static TreasureBox Inst;
    public GameObject m_BoxEffect;

    void Start()
    {
        Inst = this;
        RefreshBoxInfo();
        LocalPlayerDatabase.OnBoxInfoChanged += UpdateStatus;
        LocalPlayerDatabase.OnLoginInfoChanged += RefreshBoxInfo;
    }

    void OnDestroy()
    {
        LocalPlayerDatabase.OnBoxInfoChanged -= UpdateStatus;
        LocalPlayerDatabase.OnLoginInfoChanged -= RefreshBoxInfo;
    }

    private void RefreshBoxInfo()
    {
        var treasurBtn = GetComponentInChildren<Button>();
        // The button stays disabled until the callback passed to RefreshBoxList runs.
        treasurBtn.interactable = false;
        m_BoxEffect.SetActive(false);
        LocalPlayerDatabase.RefreshBoxList(() =>
        {
            treasurBtn.interactable = true;
        });
    }

    public void UpdateStatus()
    {
        bool haveBoxCanOpen = HaveBoxCanOpen();
        bool haveBoxCanBeUnlocked = HaveBoxCanBeUnlocked();
        m_BoxEffect.SetActive(haveBoxCanOpen || haveBoxCanBeUnlocked);
    }

    private bool HaveBoxCanOpen()
    {
        if (LocalPlayerDatabase.BoxListInfo != null)
        {
            for (int j = 0; j < LocalPlayerDatabase.BoxListInfo.boxList.Length; ++j)
            {
                GameMessages.BoxItemInfo boxItemInfo = LocalPlayerDatabase.BoxListInfo.boxList[j];
                // Ready means the box was started (not 0) and its end time is at or before now.
                if (boxItemInfo.cdEndTimestamp - UtcTimeStamp.Now <= 0 && boxItemInfo.cdEndTimestamp != 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private bool HaveBoxCanBeUnlocked()
    {
        if (LocalPlayerDatabase.BoxListInfo != null)
        {
            for (int j = 0; j < LocalPlayerDatabase.BoxListInfo.boxList.Length; ++j)
            {
                GameMessages.BoxItemInfo boxItemInfo = LocalPlayerDatabase.BoxListInfo.boxList[j];
            
                // A box can be started only if it has not been started and no other box is
                // counting down.
                if (boxItemInfo.cdEndTimestamp == 0 && !IsAnotherUnlocking(boxItemInfo.boxPosition))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static bool IsAnotherUnlocking(int boxPosition)
    {
        if (LocalPlayerDatabase.BoxListInfo != null)
        {
            for (int j = 0; j < LocalPlayerDatabase.BoxListInfo.boxList.Length; ++j)
            {
                GameMessages.BoxItemInfo boxItemInfo = LocalPlayerDatabase.BoxListInfo.boxList[j];
                // Only boxes still counting down are counted, and the box at boxPosition itself is
                // skipped.
                if (boxItemInfo.cdEndTimestamp - UtcTimeStamp.Now > 0)
                {
                    if (boxPosition != boxItemInfo.boxPosition)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public static string GetTimeStr(float costTime)
    {
        string costTimeText = string.Empty;
        // Values under 60 are shown as minutes. Anything else is shown as hours rounded up, so 90
        // gives 2 and 60 gives 1.
        if (costTime < 60)
        {
            costTimeText = costTime + Localization.Minute;
        }
        else
        {
            costTimeText = Mathf.CeilToInt(costTime / 60.0f) + Localization.Hour;
        }

        return costTimeText;
    }
}
