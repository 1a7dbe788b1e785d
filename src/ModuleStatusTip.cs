/*
 * Asks the server for the status of several modules after login and turns the answer into lobby
 * notices. Fan and flower counts show inline tips right away. The other results are stored and
 * then shown as a chain of popups: update rebate, special box, level box, grade up, name occupied,
 * and finally friend-invite polling. Each step either opens its popup and hands the next step to
 * that popup's OnCloseOnce, or goes straight to the next step, so only one popup is open at a
 * time. Inst points at the last instance that ran Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModuleStatusTip : MonoBehaviour
{
    public static ModuleStatusTip Inst;

    public GameObject m_FansTipContainer;
    public Text m_FansTipText;
    public GameObject m_FlowerTipContainer;
    public Text m_FlowerTipText;

    public UIPopup m_LevelRewardUI;
    public UIPopup m_SpecialRewardUI;
    public UIPopup m_GradeUpUI;
    public UIPopup m_QQNameOccupiedUI;
    public FriendInvitePanel m_FriendInvitePanel;
    public UIPopup m_UpdateRebateUI;

    int m_LevelBoxId;
    int m_SpecialBoxId;
    bool m_HasUpdateRebate;
    bool m_QQNameOccupied;

    void Awake()
    {
        Inst = this;
        m_FansTipContainer.SetActive(false);
        m_FlowerTipContainer.SetActive(false);
    }

    public void RequestModuleStatus()
    {
        // Cleared before the request so any earlier fan notification state is gone until a fresh
        // fan count arrives.
        GameRuntimeMP.NewFansNotificationState = null;
        GameMessages.HttpRequestModuleStatus req = new GameMessages.HttpRequestModuleStatus();
        GameHttpManager.Inst.SendSlient<GameMessages.HttpResponseModuleStatus>(req, OnHttpRequestModuleStatus);
        
    }

    void OnHttpRequestModuleStatus(GameMessages.HttpResponseModuleStatus msg)
    {
        // Every flag is reset on each response, so stale results from an earlier request are never
        // shown again.
        m_LevelBoxId = 0;
        m_SpecialBoxId = 0;
        m_QQNameOccupied = false;
        m_HasUpdateRebate = false;

        int[] modules = msg.module;
        int[] status = msg.status;

        // The module and status arrays are read as pairs. If their lengths differ, nothing is
        // read, but the popup chain still runs with all flags cleared.
        if (modules.Length == status.Length)
        {
            for (int i = 0; i < modules.Length; i++)
            {
                switch (modules[i])
                {
                    case 1:
                        ShowNewFansTips(status[i]);
                        Debug.Log("OnHttpRequestModuleStatus:FANS");
                        break;
                    case 2:
                        ShowNewFlowersTips(status[i]);
                        Debug.Log("OnHttpRequestModuleStatus:FLOWERS");
                        break;
                    case 4:
                        Debug.Log("OnHttpRequestModuleStatus:SKINS");
                        break;
                    case 3:
                        // For module 3 the status value is the level box id. An id of 0 later
                        // means there is no level box.
                        m_LevelBoxId = status[i];
                        Debug.Log("OnHttpRequestModuleStatus:LEVEL_BOX");
                        break;
                    case 5:
                        m_QQNameOccupied = true;
                        Debug.Log("OnHttpRequestModuleStatus:QQNAME_OCCUPIED");
                        break;
                    case 7:
                        m_SpecialBoxId = status[i];
                        Debug.Log("OnHttpRequestModuleStatus:SPECIAL_BOX");
                        break;
                    case 9:
                        m_HasUpdateRebate = true;
                        Debug.Log("OnHttpRequestModuleStatus:UPDATE_REBATE");
                        break;
                }

            }
        }
        // Starts the popup chain, whatever the response contained.
        TryShowUpdateRebate();
    }

    void TryShowUpdateRebate()
    {
        if (m_HasUpdateRebate)
        {
            UILobby.Current.Popup(m_UpdateRebateUI);

            // This relies on CurrentPopup returning the popup that was just opened, so the chain
            // continues when it closes.
            UILobby.Current.CurrentPopup().OnCloseOnce = TryShowSpecialLevelBox;
        }
        else
        {
            TryShowSpecialLevelBox();
        }
    }

    void TryShowSpecialLevelBox()
    {
        if (m_SpecialBoxId != 0)
        {
            UILobby.Current.Popup(m_SpecialRewardUI);
            UILobby.Current.CurrentPopup().GetComponent<SpecialRewardUI>().SetReward(m_SpecialBoxId);
            UILobby.Current.CurrentPopup().OnCloseOnce = TryShowNewLevelBox;
        }
        else
        {
            TryShowNewLevelBox();
        }
    }

    void TryShowNewLevelBox()
    {
        if (m_LevelBoxId != 0)
        {
            UILobby.Current.Popup(m_LevelRewardUI);
            UILobby.Current.CurrentPopup().GetComponent<LevelRewardUI>().SetReward(m_LevelBoxId);
            UILobby.Current.CurrentPopup().OnCloseOnce = TryShowGradeUp;
        }
        else
        {
            TryShowGradeUp();
        }
    }

    void TryShowGradeUp()
    {
        // A negative grade skips the grade-up step and goes straight to the name check.
        if (LocalPlayerDatabase.PlayerInfo.publicInfo.grade >= 0)
        {
            var req = new GameMessages.HttpRequestGetStorage();
            GradeMappingInfo gradeMapping;
            GradeInfo grade = LocalResources.GetGradeInfo(LocalPlayerDatabase.PlayerInfo.publicInfo.grade, out gradeMapping);
            // The storage key includes the grade name, so the grade-up popup can show once for
            // each distinct grade name.
            var flagName = "GradeUpTips_" + grade.Name;
            req.fields = new string[] { flagName };
            GameHttpManager.Inst.Send<GameMessages.HttpResponseGetStorage>(req, response =>
            {
                ShowGradeUp(response, flagName);
            });
        }
        else
        {
            TryShowQQNameOccupied();
        }
    }

    void ShowGradeUp(GameMessages.HttpResponseGetStorage response, string flagName)
    {
        // An empty stored value means this grade's popup has not been seen. When it closes, the
        // flag is stored as "1" so it is not shown again.
        if (string.IsNullOrEmpty(response.values[0]))
        {
            UILobby.Current.Popup(m_GradeUpUI);
            UILobby.Current.CurrentPopup().OnCloseOnce = () =>
            {
                var req = new GameMessages.HttpRequestSetStorage();
                req.field = flagName;
                req.value = "1";
                GameHttpManager.Inst.Send<GameMessages.HttpResponseBase>(req, null);
                TryShowQQNameOccupied();
            };
        }
        else
        {
            TryShowQQNameOccupied();
        }
    }

    void TryShowQQNameOccupied()
    {
        if (m_QQNameOccupied)
        {
            UILobby.Current.Popup(m_QQNameOccupiedUI);

            UILobby.Current.CurrentPopup().OnCloseOnce = StartPollingQuery;
        }
        else
        {
            StartPollingQuery();
        }
    }

    void StartPollingQuery()
    {
        m_FriendInvitePanel.StartPollingQuery();
    }

    void ShowNewFansTips(int fansNum)
    {
        LocalPlayerDatabase.RefreshRelationCount();
        LocalPlayerDatabase.RefreshFollowList();

        m_FansTipText.text = string.Format(Localization.NewFansFormat, fansNum);
        m_FansTipContainer.SetActive(true);

        // Fills the notification state with one true entry for each new fan.
        GameRuntimeMP.NewFansNotificationState = ArrayUtility.Create(fansNum, true);
    }

    void ShowNewFlowersTips(int flowersNum)
    {
        LocalPlayerDatabase.RefreshRelationCount();

        m_FlowerTipText.text = string.Format(Localization.NewFlowersFormat, flowersNum);
        m_FlowerTipContainer.SetActive(true);
    }

    public void CloseFansTip()
    {
        m_FansTipContainer.SetActive(false);
    }

    public void CloseFlowerTip()
    {
        m_FlowerTipContainer.SetActive(false);
    }
}
