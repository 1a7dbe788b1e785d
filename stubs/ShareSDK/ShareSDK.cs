// Stand-in for the ShareSDK sharing and sign-in service (cn.sharesdk.unity3d): it answers that sharing is not available.
using System.Collections;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType { WeChatTimeline }
    public enum ResponseState { Success, Fail, Cancel }

    public class DevInfo { public bool Enable = true; public string AppId, AppSecret; }
    public class DevInfoSet { public DevInfo wechat = new DevInfo(), wechatMoments = new DevInfo(); }

    public class ShareContent
    {
        readonly Hashtable m_Content = new Hashtable();
        public void SetText(string v) { m_Content["text"] = v; }
        public void SetImageUrl(string v) { m_Content["imageUrl"] = v; }
        public void SetImagePath(string v) { m_Content["imagePath"] = v; }
        public void SetTitle(string v) { m_Content["title"] = v; }
        public void SetTitleUrl(string v) { m_Content["titleUrl"] = v; }
        public void SetSite(string v) { m_Content["site"] = v; }
        public void SetSiteUrl(string v) { m_Content["siteUrl"] = v; }
        public void SetUrl(string v) { m_Content["url"] = v; }
        public void SetShareType(int v) { m_Content["type"] = v; }
        public void SetShareContentCustomize(PlatformType platform, ShareContent content) { m_Content[platform] = content; }
    }

    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

        public DevInfoSet devInfo = new DevInfoSet();
        public EventHandler shareHandler;
        int m_ReqID;

        public void Initialize() { }

        // No sharing platform is reachable here: every share fails with that reason.
        public int ShowPlatformList(PlatformType[] platforms, ShareContent content, int x, int y)
        {
            int reqID = ++m_ReqID;
            Debug.LogWarning("ShareSDK: sharing is not available");
            if (shareHandler != null)
                shareHandler(reqID, ResponseState.Fail, PlatformType.WeChatTimeline, new Hashtable { { "error_msg", "sharing is not available" } });
            return reqID;
        }
    }
}
