/*
 * Drives social sharing from a single instance kept across scene loads, with m_ShareMethod
 * starting as ByShareSDK. Initialize fills the ShareSDK component's WeChat settings from the
 * player settings and hooks the result handler. Share stores the three callbacks and then builds
 * the content. The SDK's result comes back through OnShareResultHandler, which turns it into a
 * "1", "-1" or "0" code, and OnShareResultCallback then calls the matching callback. Each Share
 * overwrites the stored callbacks, so a reply that arrives after a newer Share reaches the newer
 * callbacks.
 */
using cn.sharesdk.unity3d;
using System;
using System.Collections;
using UnityEngine;

public class ShareManager : MonoBehaviour
{
    public enum ShareMethod
    {
        ByShareSDK,
        BySystem,
        ByCustom,
        ByNone
    }

    public string m_DefaultTitle;
    public string m_DefaultMsgText;
    public string m_DefaultImageUrl;

    Delegates.VoidCallback m_OnShareSuccess;
    Delegates.VoidCallback m_OnShareFail;
    Delegates.VoidCallback m_OnShareCancel;

    ShareMethod m_ShareMethod = ShareMethod.ByShareSDK;

    ShareSDK m_ShareSDK;

    public static ShareManager Inst;

    // Use this for initialization
    void Awake()
    {
        // A second instance destroys its own GameObject and stops, leaving the first instance as
        // Inst.
        if (Inst != null)
        {
            Destroy(gameObject);
            return;
        }

        Inst = this;

        DontDestroyOnLoad(gameObject);

        Initialize();
    }

    void Initialize()
    {
        switch (m_ShareMethod)
        {
            case ShareMethod.ByShareSDK:
                // The ShareSDK component must sit on this same GameObject; if it is missing,
                // reading devInfo throws.
                m_ShareSDK = gameObject.GetComponent<ShareSDK>();
                DevInfoSet infoSet = m_ShareSDK.devInfo;

                // Without loaded settings, neither Initialize nor shareHandler is set on the SDK,
                // so share results never reach the callbacks.
                if (LocalPlayerDatabase.Settings != null)
                {
                    var shareInfo = LocalPlayerDatabase.Settings.shareInfo;

                    // A missing WeChat app ID or key disables both WeChat and WeChat Moments
                    // instead of configuring them with partial data.
                    if (string.IsNullOrEmpty(shareInfo.wechatAppID) ||
                        string.IsNullOrEmpty(shareInfo.wechatAppKey))
                    {
                        infoSet.wechat.Enable = false;
                        infoSet.wechatMoments.Enable = false;
                    }
                    else
                    {
                        infoSet.wechat.AppId = shareInfo.wechatAppID;
                        infoSet.wechat.AppSecret = shareInfo.wechatAppKey;

                        infoSet.wechatMoments.AppId = shareInfo.wechatAppID;
                        infoSet.wechatMoments.AppSecret = shareInfo.wechatAppKey;
                    }

                    m_ShareSDK.Initialize();
                    m_ShareSDK.shareHandler = OnShareResultHandler;
                }
                break;
            case ShareMethod.BySystem:
                break;
            case ShareMethod.ByCustom:
                break;
            default:
                break;
        }
    }

    public void ShareTest(string url, Delegates.VoidCallback onSuccess, Delegates.VoidCallback onFail, Delegates.VoidCallback onCancel)
    {
        string title = m_DefaultTitle;
        string msg = m_DefaultMsgText;
        string imageUrl = m_DefaultImageUrl;
        // A fixed file name in the temporary cache folder; ShareByShareSDK uses it only when no
        // image URL is taken.
        string imagePath = Application.temporaryCachePath + "/1.png";
        string cusUrl = url;

        Share(title, msg, imageUrl, imagePath, cusUrl, onSuccess, onFail, onCancel);
    }

    public void Share(string title, string desc, string imageUrl, string imagePath, string url, 
                      Delegates.VoidCallback onSuccess = null, Delegates.VoidCallback onFail = null, Delegates.VoidCallback onCancel = null)
    {
        m_OnShareSuccess = onSuccess;
        m_OnShareFail = onFail;
        m_OnShareCancel = onCancel;

        switch (m_ShareMethod)
        {
            case ShareMethod.ByShareSDK:
                ShareByShareSDK(title, desc, imageUrl, imagePath, url);
                break;
            case ShareMethod.BySystem:
                ShareAdapter.ShareBySystemAndroid(true, title, title, desc);
                break;
            case ShareMethod.ByCustom:
                break;
        }
    }

    void ShareByShareSDK(string title, string desc, string imageUrl, string imagePath, string url)
    {
        // type starts at 4 and becomes 2 only when imageUrl is null or empty and imagePath is not;
        // the same value goes to both contents.
        int type = 4;
        if (String.IsNullOrEmpty(imageUrl) && !string.IsNullOrEmpty(imagePath))
        {
            type = 2;
        }
        ShareContent content = new ShareContent();
        content.SetText(desc);
        // These checks test only for null, unlike the IsNullOrEmpty checks for WeChat below: with
        // imageUrl "" and a path given, this content gets an empty image URL while the WeChat
        // content gets the path.
        if (imageUrl != null)
        {
            content.SetImageUrl(imageUrl);
        }
        else if (imagePath != null)
        {
            content.SetImagePath(imagePath);
        }
        content.SetTitle(title);
        content.SetTitleUrl(url);
        content.SetSite(title);
        content.SetSiteUrl(url);
        content.SetUrl(url);
        content.SetShareType(type);

        // A second content that overrides the first for WeChat Timeline only; it has no site
        // fields.
        ShareContent weChatShareContent = new ShareContent();
        weChatShareContent.SetText(desc);
        if (!string.IsNullOrEmpty(imageUrl))
        {
            weChatShareContent.SetImageUrl(imageUrl);
        }
        else if (!string.IsNullOrEmpty(imagePath))
        {
            weChatShareContent.SetImagePath(imagePath);
        }
        weChatShareContent.SetTitle(title);
        weChatShareContent.SetTitleUrl(url);
        weChatShareContent.SetUrl(url);
        weChatShareContent.SetShareType(type);
        content.SetShareContentCustomize(PlatformType.WeChatTimeline, weChatShareContent);

        // Opens the SDK's platform list with the combined content; the outcome arrives later
        // through shareHandler.
        m_ShareSDK.ShowPlatformList(null, content, 100, 100);
    }

    void OnShareResultCallback(string retStr)
    {
        //成功返回1，失败返回-1,取消返回0
        int retVal = int.Parse(retStr);

        if (retVal == 1)
        {
            if (m_OnShareSuccess != null)
            {
                m_OnShareSuccess();
            }
        }
        else if (retVal == -1)
        {
            if (m_OnShareFail != null)
            {
                m_OnShareFail();
            }
        }
        else if (retVal == 0)
        {
            if (m_OnShareCancel != null)
            {
                m_OnShareCancel();
            }
        }
    }

    void OnShareResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result)
    {
        // Defaults to the cancel code, so a state other than Success, Fail or Cancel is reported
        // as a cancel.
        string resStr = "0";

        if (state == ResponseState.Success)
        {
            resStr = "1";
        }
        else if (state == ResponseState.Fail)
        {
            UnityEngine.Debug.Log("fail! throwable stack = " + result["stack"] + "; error msg = " + result["msg"]);

            resStr = "-1";
        }
        else if (state == ResponseState.Cancel)
        {
            resStr = "0";
        }

        OnShareResultCallback(resStr);
    }
}
