/*
 * Handles the reward-box button at the bottom of the summary. Start adds the game's reward box to
 * the local box list. ShowBoxInfo then finds that box again by its position and opens the unlock
 * popup. The popup reports status changes back through OnChangeBoxIcon, which switches the box
 * icon between its timing and opened looks.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameSummaryBottomItem : MonoBehaviour
{
    public Button m_Box;
    public Button m_ShareButton;
    public BoxSprite m_BoxSprite;
    public UIPopup m_BoxUnLockInfoUI;
    public UIPage m_BoxOpenUI;
    /// <summary>
    /// Status codes compared in OnChangeBoxIcon; any other value leaves the icon as it is.
    /// </summary>
    public static int TIMINＧ = 1;
    public static int OPENED = 2;

    private void Start()
    {
        if (GameRuntimeMP.GameOverBoxExist)
        {
            // This must run before ShowBoxInfo, which finds the box by position in this same list.
            LocalPlayerDatabase.AddBoxListInfo(GameRuntimeMP.GameRewards.box);
            var box = m_Box.GetComponentInChildren<BoxSprite>();
            if (box != null)
            {
                box.SetBoxId(GameRuntimeMP.GameRewards.box.boxID, null);
            }
        }
    }

    public void SetButtonVisible(bool visible)
    {
        if (visible)
        {
            // The share button is hidden in both branches; only the box button follows the visible
            // flag.
            m_ShareButton.gameObject.SetActive(false);
            m_Box.gameObject.SetActive(GameRuntimeMP.GameOverBoxExist);
        }
        else
        {
            m_ShareButton.gameObject.SetActive(false);
            m_Box.gameObject.SetActive(false);
        }
    }

    public void ShowBoxInfo()
    {
        var box =  LocalPlayerDatabase.FindOneBoxListInfo(GameRuntimeMP.GameRewards.box.boxPosition);
        if (box != null)
        {
            m_BoxSprite.SetBoxId(box.boxID, null);
            UILobby.Current.Popup(m_BoxUnLockInfoUI);
            var info = LocalResources.BoxTable.Get(GameRuntimeMP.GameRewards.box.boxID);
            UILobby.Current.CurrentPopup().GetComponent<BoxUnLockUI>().SetInfo(info, box, OnChangeBoxIcon);
        }
    }

    void OnChangeBoxIcon(int status)
    {
        if (status == TIMINＧ)
        {
            m_BoxSprite.ShowTimeIcon();
        }
        else if (status == OPENED)
        {
            m_BoxSprite.HideTimeIcon();
            m_BoxSprite.OpenBox();
        }
    }
}
