/*
 * A popup for one box that offers the choice of action. SetInfo shows the "open now" button when
 * the box is not started and no other box is counting down; otherwise it shows the diamond button.
 * Update ticks the countdown and price, and switches to the plain open button once the end time
 * passes. UnLockNow asks the server to start the countdown. UnLockWithDiamond checks the player's
 * diamonds and then calls UnLock, which opens the box by position and moves to the opening page.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoxUnLockUI : MonoBehaviour
{
    public BoxSprite m_Box;
    public Text m_CoinText;
    public Text m_Des;
    public Text m_BoxName;
    public Text m_CostTimeTxt;
    public Text m_TimeCountDownTxt;
    public GameObject m_OpenRightNow;
    public GameObject m_OpenWithDimand;
    public GameObject m_Open;
    public Text DamondTxt;
    public Text m_AnotherUnlocking;
    public UIPage m_BoxOpenUI;

    private GameMessages.BoxItemInfo m_BoxItemInfo;
    private BoxInfo m_BoxInfo;
    private float m_nowNeedDiamond;
    /// <summary>
    /// Blocks repeat diamond purchases while a request is pending. It is cleared in OnEnable and by
    /// the lambda passed as Send's last argument in UnLock.
    /// </summary>
    private bool m_OpenFlag;
    private bool m_CanOpened;
    private int m_CdEndTimestamp;
    public Delegates.IntCallback m_OnChangeBoxIcon;

    void OnEnable()
    {
        m_OpenFlag = false;
    }

    void Update()
    {
        if (m_CdEndTimestamp - UtcTimeStamp.Now > 0)
        {
            UpdateCountDownTime(m_CdEndTimestamp - UtcTimeStamp.Now);
            UpdateDamondTxt();
        }
        else if (!m_CanOpened && m_CdEndTimestamp != 0)
        {

            ShowOpen();
            m_CanOpened = true;
        }
    }

    public void SetInfo(BoxInfo BoxInfo, GameMessages.BoxItemInfo boxItemInfo, Delegates.IntCallback onChangeBoxIcon = null)
    {
        m_OnChangeBoxIcon = onChangeBoxIcon;
        m_BoxInfo = BoxInfo;
        m_BoxItemInfo = boxItemInfo;
        m_CdEndTimestamp = boxItemInfo.cdEndTimestamp;
        m_CoinText.text = m_BoxInfo.CoinsRange;

        m_Des.text = m_BoxInfo.Desc;

        m_BoxName.text = m_BoxInfo.Name;

        m_Box.SetBoxId(m_BoxItemInfo.boxID);

        // The full-price case. Because this box's timestamp is 0, Update never overwrites the
        // price. For example, OpenCostTime 30 at 2 per minute costs 60.
        if (TreasureBox.IsAnotherUnlocking(m_BoxItemInfo.boxPosition))
        {
            ShowOpenWithDiamond();
            m_AnotherUnlocking.gameObject.SetActive(true);
            m_TimeCountDownTxt.gameObject.SetActive(false);

            m_nowNeedDiamond = m_BoxInfo.OpenCostTime * m_BoxInfo.OpenCostDiamond;
            DamondTxt.text = m_nowNeedDiamond.ToString();
        }
        else
        {
            m_TimeCountDownTxt.gameObject.SetActive(true);
            m_AnotherUnlocking.gameObject.SetActive(false);
            if (m_CdEndTimestamp == 0)
            {
               ShowOpenNow();
               m_CostTimeTxt.text = TreasureBox.GetTimeStr(m_BoxInfo.OpenCostTime);
            }
            else
            {
               // The box is started, so Update keeps the diamond price in step with the time left.
               // If the time has already passed, Update switches to the open button on its first
               // frame.
               ShowOpenWithDiamond();
            }
        }
    }

    private void ShowOpenWithDiamond()
    {
        m_OpenRightNow.SetActive(false);
        m_OpenWithDimand.SetActive(true);
        m_Open.SetActive(false);
    }

    private void ShowOpenNow()
    {
        m_OpenRightNow.SetActive(true);
        m_OpenWithDimand.SetActive(false);
        m_Open.SetActive(false);
    }

    private void ShowOpen()
    {
        m_OpenRightNow.SetActive(false);
        m_OpenWithDimand.SetActive(false);
        m_Open.SetActive(true);
    }

    public void UpdateCountDownTime(int seconds)
    {
        if (m_TimeCountDownTxt != null)
        {
            m_TimeCountDownTxt.text = BoxTimeManager.GetFormatTime(seconds);
        }
    }

    public void UpdateDamondTxt()
    {
        if (DamondTxt != null)
        {
            float temp = m_CdEndTimestamp-UtcTimeStamp.Now;
            // This uses the same per-minute pricing as BoxItem.UpdateDamondTxt. The value is
            // stored so UnLockWithDiamond compares against the price last shown.
            int nowNeedDiamond = Mathf.CeilToInt(Mathf.CeilToInt(temp / 60) * m_BoxInfo.OpenCostDiamond);
            DamondTxt.text = nowNeedDiamond.ToString();
            m_nowNeedDiamond = nowNeedDiamond;
        }
    }

    public void UnLockNow()
    {
        var request = new GameMessages.HttpRequestBoxUnlock();
        request.boxPosition = m_BoxItemInfo.boxPosition;
        GameHttpManager.Inst.Send<GameMessages.HttpResponseBoxUnlock>(request, (GameMessages.HttpResponseBoxUnlock response) =>
        {
            // The local list is updated from the response before BoxUI rebuilds, because the
            // rebuild reads LocalPlayerDatabase.BoxListInfo.
            LocalPlayerDatabase.UpdateBoxListInfo(response.boxPosition, response.cdEndTimestamp);
            if (BoxUI.Inst != null)
            {
                BoxUI.Inst.UpdateItems();
            }
            if (m_OnChangeBoxIcon != null)
            {
                m_OnChangeBoxIcon(InGameSummaryBottomItem.TIMINＧ);
            }
            UILobby.Current.ShowTips(Localization.BoxUnlocking);
            GetComponent<UIPopup>().GoBack();
        });
    }

    public void UnLockWithDiamond()
    {
        if (!m_OpenFlag)
        {
            string tips = Localization.TipsNoEnoughMoneyOpenNow;
            // The check uses the price last computed, not one recalculated at the moment of the
            // click.
            if (LocalPlayerDatabase.PlayerInfo.diamonds< m_nowNeedDiamond)
            {
                UILobby.Current.ShowTips(string.Format(tips, Localization.Diamond));
            }
            else
            {
                m_OpenFlag = true;
                UnLock();
            }
        }
    }

    public void UnLock()
    {
        var request = new GameMessages.HttpRequestBoxOpenByPosition();
        request.boxPosition = m_BoxItemInfo.boxPosition;
        GameHttpManager.Inst.Send<GameMessages.HttpResponseBoxOpenByPosition>(request, (GameMessages.HttpResponseBoxOpenByPosition response) =>
        {
            if (m_OnChangeBoxIcon != null)
            {
                m_OnChangeBoxIcon(InGameSummaryBottomItem.OPENED);
            }
            // The local entry is removed by the position the server returns. The popup closes
            // before the opening page is shown.
            LocalPlayerDatabase.DeleteBoxListInfo(response.boxPosition);
            GetComponent<UIPopup>().GoBack();
            UILobby.Current.GoToPage(m_BoxOpenUI);
            UILobby.Current.CurrentPage().GetComponent<BoxOpenUI>().SetInfo(m_BoxItemInfo.boxID, response.itemList);
        }, null, () =>
        {
            m_OpenFlag = false;
        });
    }
}
