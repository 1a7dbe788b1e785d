/*
 * Shows one box slot as empty, not yet unlocked, counting down or ready to open. SetInfo stores
 * the server's BoxItemInfo, looks up the static BoxInfo and chooses which child objects are
 * visible. Update then polls the cooldown end timestamp every frame: it refreshes the countdown
 * and diamond-cost text, and it switches the slot to the ready look once that time has passed.
 * ShowBoxInfo handles a click. A ready box is opened by an HTTP request whose response removes the
 * box locally and moves to the opening page. Any other box gets the unlock popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoxItem : MonoBehaviour
{
    public GameObject m_Bg;
    public GameObject m_ClickToUnlock;
    public GameObject m_CostTimeText;
    public GameObject m_OpenRightNowTxt;
    public GameObject m_UnlockYet;
    public GameObject m_TimeCountDown;
    public GameObject m_OpenTips;
    public BoxSprite m_Box;
    public Sprite m_OpenedSpriteBg;
    public Sprite m_InitSpriteBg;
    public Sprite m_TimeSpriteBg;
    public GameObject m_Diamond;
    public GameObject m_SplitLine;

    /// <summary>
    /// Compared with UtcTimeStamp.Now, and the difference is treated as seconds. A value of 0 means
    /// unlocking has not started, which every check below handles separately.
    /// </summary>
    private int m_CdEndTimestamp;
    /// <summary>
    /// Set by Update once the countdown passes, so the switch to the ready look happens only once.
    /// Nothing in this class sets it back to false.
    /// </summary>
    private bool m_CanOpened;
    public UIPopup m_BoxUnLockInfoUI;
    public UIPage m_BoxOpenUI;
    private BoxInfo m_BoxInfo;
    private GameMessages.BoxItemInfo m_BoxItemInfo;

    public void ShowBoxInfo()
    {
        if (m_BoxInfo == null)
        {
            return;
        }

        // && binds tighter than ||, so this reads as (started and already past the end) or flagged
        // openable. For example, end 1000 and Now 1005 gives -5, so the box is opened. At exactly
        // 0 the test fails and the popup is shown.
        if (m_CdEndTimestamp != 0 && m_CdEndTimestamp - UtcTimeStamp.Now < 0 || m_CanOpened)
        {

            RequestBoxItem();
        }
        else
        {
            UILobby.Current.Popup(m_BoxUnLockInfoUI);
            UILobby.Current.CurrentPopup().GetComponent<BoxUnLockUI>().SetInfo(m_BoxInfo, m_BoxItemInfo);
        }
    }

    private void RequestBoxItem()
    {
        var request = new GameMessages.HttpRequestBoxOpenByPosition();
        request.boxPosition = m_BoxItemInfo.boxPosition;
        GameHttpManager.Inst.Send<GameMessages.HttpResponseBoxOpenByPosition>(request, (GameMessages.HttpResponseBoxOpenByPosition response) =>
        {
            // The local entry is deleted before UpdateStatus runs, because UpdateStatus rescans
            // LocalPlayerDatabase.BoxListInfo. That way the lobby highlight already leaves out
            // this box.
            LocalPlayerDatabase.DeleteBoxListInfo(m_BoxItemInfo.boxPosition);
            if (TreasureBox.Inst != null)
            {
                TreasureBox.Inst.UpdateStatus();
            }

            OnShowItem(response.itemList);
            // The slot is cleared after the page switch; its m_BoxInfo and m_BoxItemInfo are kept.
            SetEmpty();
        });
    }

    private void OnShowItem(GameMessages.ItemInfo[] itemInfo)
    {
        // Go to box open ui
        UILobby.Current.GoToPage(m_BoxOpenUI);
        UILobby.Current.CurrentPage().GetComponent<BoxOpenUI>().SetInfo(m_BoxInfo.Id, itemInfo);
    }

    public bool Find(int boxPosition)
    {
        return (boxPosition == m_BoxItemInfo.boxPosition);
    }

    public bool IsUnlocking()
    {
        // For a slot that was never started, 0 - Now is negative, so this is false.
        // BoxUI.IsAnotherUnlocking depends on that: its && stops before Find, which would read the
        // null m_BoxItemInfo of an empty slot.
        return (m_CdEndTimestamp - UtcTimeStamp.Now >= 0) && !m_CanOpened;
    }

    /// <summary>
    /// Hides every child and restores the initial background, if one is assigned. This is used both
    /// for a position with no box and after a box has been opened.
    /// </summary>
    public void SetEmpty()
    {
        m_TimeCountDown.SetActive(false);
        m_OpenRightNowTxt.SetActive(false);
        m_ClickToUnlock.SetActive(false);
        m_Box.gameObject.SetActive(false);
        m_CostTimeText.SetActive(false);
        m_OpenTips.SetActive(false);
        m_Diamond.SetActive(false);
        m_SplitLine.SetActive(false);
        m_UnlockYet.SetActive(false);
        if (m_InitSpriteBg != null)
        {
            m_Bg.GetComponent<Image>().sprite = m_InitSpriteBg;
        }
    }

    public void SetInfo(GameMessages.BoxItemInfo boxItemInfo)
    {
        m_BoxItemInfo = boxItemInfo;
        m_CdEndTimestamp = boxItemInfo.cdEndTimestamp;
        m_BoxInfo = LocalResources.BoxTable.Get(boxItemInfo.boxID);

        m_Box.SetBoxId(boxItemInfo.boxID);
        // OpenCostTime goes through TreasureBox.GetTimeStr: values under 60 are shown as minutes,
        // otherwise as hours rounded up.
        m_CostTimeText.GetComponent<Text>().text = TreasureBox.GetTimeStr(m_BoxInfo.OpenCostTime);

        m_UnlockYet.SetActive(false);
        // The box is not started. If another slot is already counting down, the click-to-unlock
        // prompt is replaced by the m_UnlockYet marker.
        if (m_CdEndTimestamp == 0)
        {
            m_TimeCountDown.SetActive(false);
            m_OpenRightNowTxt.SetActive(false);
            m_OpenTips.SetActive(false);
            m_Diamond.SetActive(false);
            m_SplitLine.SetActive(true);
            if (TreasureBox.IsAnotherUnlocking(m_BoxItemInfo.boxPosition))
            {
                m_ClickToUnlock.SetActive(false);
                m_UnlockYet.SetActive(true);
            }
        }
        else if (m_CdEndTimestamp - UtcTimeStamp.Now >= 0)
        {
            // time count down....
            ActivyItem();
        }
    }

    private void ActivyItem()
    {
        // The text is filled in right away, so it is not blank until the first Update.
        int seconds = m_CdEndTimestamp - UtcTimeStamp.Now;
        m_TimeCountDown.SetActive(true);
        UpdateCountDownTime(seconds);
        m_ClickToUnlock.SetActive(false);
        m_CostTimeText.SetActive(false);
        m_OpenTips.SetActive(false);
        m_Diamond.SetActive(true);
        m_SplitLine.SetActive(true);
        if (m_TimeSpriteBg != null)
        {
            m_Bg.GetComponent<Image>().sprite = m_TimeSpriteBg;
        }
    }

    private void OpenAvailable()
    {
        if (m_OpenedSpriteBg != null)
        {
            m_Bg.GetComponent<Image>().sprite = m_OpenedSpriteBg;
        }

        m_TimeCountDown.SetActive(false);
        m_OpenRightNowTxt.SetActive(false);
        m_ClickToUnlock.SetActive(false);
        m_CostTimeText.SetActive(false);
        m_OpenTips.SetActive(true);
        m_Diamond.SetActive(false);
        m_SplitLine.SetActive(false);
        // This refreshes the lobby highlight, which lights up once any box is ready.
        if (TreasureBox.Inst != null)
        {
            TreasureBox.Inst.UpdateStatus();
        }
    }

    public void UpdateCountDownTime(int seconds)
    {
        if (m_TimeCountDown != null)
        {
            m_TimeCountDown.GetComponentInChildren<Text>().text = BoxTimeManager.GetFormatTime(seconds);
        }
    }

    public void UpdateDamondTxt()
    {
        if (m_Diamond.activeSelf)
        {
            float temp = m_CdEndTimestamp-UtcTimeStamp.Now;
            // The cost is the remaining time rounded up to whole minutes, times OpenCostDiamond.
            // temp is a float, so temp / 60 is not integer division. For example, 125 s left at 2
            // per minute gives ceil(2.083) = 3, and 3 × 2 = 6.
            int nowNeedDiamond = Mathf.CeilToInt(Mathf.CeilToInt(temp / 60) * m_BoxInfo.OpenCostDiamond);
            m_Diamond.GetComponentInChildren<Text>().text = nowNeedDiamond.ToString();
        }
    }

    void Update()
    {
        // While time remains, the text is refreshed each frame. A slot with timestamp 0 fails both
        // tests, so it is left alone.
        if (m_CdEndTimestamp - UtcTimeStamp.Now > 0)
        {
            UpdateCountDownTime(m_CdEndTimestamp - UtcTimeStamp.Now);
            UpdateDamondTxt();
        }
        else if (!m_CanOpened && m_CdEndTimestamp != 0)
        {
            m_CanOpened = true;
            OpenAvailable();
        }
    }
}
