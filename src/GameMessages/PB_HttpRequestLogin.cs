/*
 * Login request and reply; the request derives from HttpRequestBase rather than HttpRequestCommon,
 * so it carries no authKey, accountName or roleID and fills only bundleIdentifier automatically.
 */
using System;
using LightNet;

namespace GameMessages
{
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.Login)]
    public class HttpRequestLogin : HttpRequestBase<HttpResponseLogin>
    {
        public string openID;
        public string openKey;
        public int pfID;
        public string version;
        public int lastLoginTimeStamp;      //服务器返回的上次登录时间戳
        public string sign;
        public string bundleIdentifier = UnityEngine.Application.bundleIdentifier;
    }

    [Serializable]
    public class HttpResponseLogin : HttpResponseBase
    {
        public string authKey;
        public string accountName;
        public uint roleID;
        public int serverTimeStamp;
        public int changeAccountNameTimeStamp;
        /// <summary>
        /// lastLoginTimeStamp and sign appear in both the login request and this reply.
        /// </summary>
        public int lastLoginTimeStamp;      //服务器返回的上次登录时间戳
        public string sign;
    }
}
