/*
 * Runs the share page. On entry it shows tabs according to server settings, builds the personal
 * share link and icon URL, and starts two coroutines: one fetches a shortened link for the copy
 * field and the other fetches a QR code image. It also subscribes to share-info updates until
 * exit. Sharing goes through the share manager, except in the editor, where the link is copied.
 * Exchange codes are sent to the server, and each granted reward is announced in a timed sequence
 * of tips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
public class ShareUI : UIEventListener
{
    /// <summary>
    /// Seconds between consecutive reward tips in ShowRewardsGradually.
    /// </summary>
    public float m_ShowTipsInterval = 0.4f;
    public InputField m_ShareLink;
    public InputField m_ExchangeCodeLink;
    public RemoteTexture m_TwoDimension;
    public Text m_NowShareInfo;
    public Text m_AllShareInfo;
    public UITabButton m_ShareButton;
    public UITabButton m_WechatButton;
    public UITabButton m_ExchangeButton;
    public UITabPage m_TabPage;
    string m_ShareUrl;
    string m_IconUrl;

    /// <summary>
    /// QR image address from the last successful lookup; once it is set, later entries reuse it and
    /// skip the request.
    /// </summary>
    public string m_CacheTwoDimensionUrl;
    public override void OnEnterUI()
    {
        m_ShareButton.gameObject.SetActive(LocalPlayerDatabase.Settings.enableSharing);
        m_WechatButton.gameObject.SetActive(LocalPlayerDatabase.Settings.enableWechat);
        m_ExchangeButton.gameObject.SetActive(LocalPlayerDatabase.Settings.enableExchange);
        // Resets to the default tab each time the page opens.
        m_TabPage.SetSelectedTabIndex(m_TabPage.m_DefaultTabIndex);
        string shareUrl = LocalPlayerDatabase.Settings.shareInfo.shareURL +
                         "?account=" + WWW.EscapeURL(LocalPlayerDatabase.PlayerInfo.publicInfo.accountName +
                                       "&role_id=" + LocalPlayerDatabase.LoginInfo.roleID +
                                       "&bundle=" + Application.bundleIdentifier);
        string iconUrl = LocalPlayerDatabase.Settings.shareInfo.iconURL + Application.bundleIdentifier + ".png";
        // Kept for OnShare, which sends the same link and icon.
        m_ShareUrl = shareUrl;
        m_IconUrl = iconUrl;

        string eWeiSortUrl = "http://50r.cn/urls/add.text?url=" + shareUrl;
        string twoDimensionUrl =
            "http://api.wwei.cn/wwei.html?data=" + shareUrl +
            "&apikey=YOUR_API_KEY&logo=http://update.example/snake/icon/logo2.png";

        // Both downloads run as coroutines, so the page opens without waiting; their results
        // arrive later in the link field and the QR image.
        StartCoroutine(DownloadSortURL(eWeiSortUrl));
        StartCoroutine(DownloadTwoDimensionURL(twoDimensionUrl));
        // Subscribed before the refresh so its result updates the labels. OnExitUI removes the
        // handler, so entry and exit must pair up, or ChangeShareInfo would be attached twice.
        LocalPlayerDatabase.OnShareInfoChanged += ChangeShareInfo;
        LocalPlayerDatabase.RefreshShareInfo();
    }

    public override void OnExitUI()
    {
        LocalPlayerDatabase.OnShareInfoChanged -= ChangeShareInfo;
    }

    void ChangeShareInfo()
    {
        // Shows today's claimed count over the total claimable, for example 2/5, and the lifetime
        // total through CountFormat.
        var textShowNowReward = LocalPlayerDatabase.ShareInfo.todayGetShareReward.ToString() + "/" +
                                LocalPlayerDatabase.ShareInfo.allCanGetShareReward.ToString();
        m_NowShareInfo.text = textShowNowReward;
        m_AllShareInfo.text = string.Format(Localization.CountFormat, LocalPlayerDatabase.ShareInfo.allGetShareReward);
    }

    public void OnCopy()
    {
        ClipboardTool.CopyToSystemClipboard(m_ShareLink.text);
        UILobby.Current.ShowTips(Localization.TipsShareLinkCopySuccess);
    }
    public void OnShare()
    {
        var shareInfo = LocalPlayerDatabase.Settings.shareInfo;
        // In the editor the link is copied to the clipboard in place of calling the share manager.
        if(Application.isEditor)
        {
            ClipboardTool.CopyToSystemClipboard(m_ShareUrl);
            UILobby.Current.ShowTips(Localization.TipsShareLinkCopySuccess);
            return;
        }
        ShareManager.Inst.Share(shareInfo.shareTitle, shareInfo.shareDesc, m_IconUrl, null, m_ShareUrl, () =>
        {
            UILobby.Current.ShowTips(Localization.TipsShareSuccess);
        }, () =>
        {
            UILobby.Current.ShowTips(Localization.TipsShareFail);
        }, null);
    }

    public void OnExchageReward()
    {
        string exchangeCode = m_ExchangeCodeLink.text;
        // Only an empty code is rejected here; any other code is sent as typed, untrimmed.
        if(string.IsNullOrEmpty(exchangeCode))
        {
            UILobby.Current.ShowTips(Localization.TipsInvalidExchangeCode);
            return;
        }
        GameMessages.HttpRequestExchangeRewards request = new GameMessages.HttpRequestExchangeRewards();
        request.exchangeCode = exchangeCode;
        GameHttpManager.Inst.Send<GameMessages.HttpResponseExchangeRewards>(request, (GameMessages.HttpResponseExchangeRewards response) =>
        {
            if(response.rewards != null)
            {
                StartCoroutine(ShowRewardsGradually(response.rewards));
            }
            else
            {
                Debug.Log("<color=red>response.rewards == null</color>");
            }
            // Player info is refreshed whether or not rewards came back.
            LocalPlayerDatabase.RefreshPlayerInfo();
        });
    }

    /// <summary>
    /// Shows one tip per reward with a pause of m_ShowTipsInterval seconds between them. Unknown
    /// item IDs are logged instead of shown but still take their pause.
    /// </summary>
    IEnumerator ShowRewardsGradually(GameMessages.ExchangeRewardInfo[] rewards)
    {
        for(int i = 0, len = rewards.Length; i < len; ++i)
        {
            var reward = rewards[i];
            var item = LocalResources.DropItemTable.Find(reward.itemID);
            if(item != null)
            {
                UILobby.Current.ShowTips(string.Format(Localization.TipsExchangeRewardFormat, reward.itemCount, item.Name));
            }
            else
            {
                Debug.LogError("Can't find the item by this itemID : " + reward.itemID);
            }
            yield return new WaitForSeconds(m_ShowTipsInterval);
        }
    }

    IEnumerator GenerateTwoDimension()
    {
        yield break;
    }

    IEnumerator DownloadTwoDimensionURL(string url)
    {
        // A cached address is applied after waiting to the end of the frame, with no request.
        if(!string.IsNullOrEmpty(m_CacheTwoDimensionUrl))
        {
            yield return new WaitForEndOfFrame();
            m_TwoDimension.SetTexture(m_CacheTwoDimensionUrl);
            yield break;
        }
        using(WWW www = new WWW(url))
        {
            yield return www;
            if(!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("DownloadTwoDimensionURL:" + www.error);
            }
            else
            {
                string stringReturn = www.text;
                if(stringReturn != null)
                {
                    // The reply is parsed as JSON into TwoDimensionResponse. Only data.qr_filepath
                    // is used; it is set as the texture source and cached for later entries.
                    TwoDimensionResponse stringreturnMessage = JsonUtility.FromJson(stringReturn, typeof(TwoDimensionResponse)) as TwoDimensionResponse;
                    string newGetPictureURL = stringreturnMessage.data.qr_filepath;
                    m_TwoDimension.SetTexture(newGetPictureURL);
                    m_CacheTwoDimensionUrl = newGetPictureURL;
                }
            }
        }
    }
    IEnumerator DownloadSortURL(string url)
    {
        using(WWW www = new WWW(url))
        {
            yield return www;
            if(!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("DownloadSortURL:" + www.error);
            }
            else
            {
                string stringReturn = www.text;
                if(stringReturn != null)
                {
                    // The whole response body becomes the copyable link.
                    m_ShareLink.text = stringReturn;
                }
            }
        }
    }

    /// <summary>
    /// Field names must match the JSON keys, since JsonUtility maps fields by name.
    /// </summary>
    [Serializable]
    public class TwoDimensionResponse
    {

        public string msg;
        public TwoDimensionData data;
        public int status = -1;
    }
    [Serializable]
    public class TwoDimensionData
    {

        public string qr_filepath;
        public string qr_data;
        public string new_descr;
        public int new_version;
    }

}
