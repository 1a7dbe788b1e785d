/*
 * Base types for the HTTP messages: the generic parameter names the response type a request
 * expects, and HttpRequestCommon stamps identity fields on each request.
 */
using LightNet;
namespace GameMessages
{
    public class HttpRequestBase<T> where T : HttpResponseBase { }

    public class HttpRequestCommon<T> : HttpRequestBase<T> where T : HttpResponseBase
    {
        /// <summary>
        /// These initializers read LoginInfo when the request object is constructed, so a request
        /// built before login keeps whatever values LoginInfo held at that moment.
        /// </summary>
        public string authKey = LocalPlayerDatabase.LoginInfo.authKey;
        public string accountName = LocalPlayerDatabase.LoginInfo.accountName;
        public uint roleID = LocalPlayerDatabase.LoginInfo.roleID;
        public int pfID = (int)LocalPlayerDatabase.LoginPlatformID;
        public string deviceID = VirtualUniqueDeviceID.ID;
        public string bundleIdentifier = UnityEngine.Application.bundleIdentifier;
        public string version = UnityEngine.Application.version;
    }

    public class HttpResponseBase
    {
        public int errorCode;
        public string errorMsg;
    }
}
