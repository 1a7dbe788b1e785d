/*
 * Account rename request sending a new name, password and phone; the reply echoes the new name
 * with a changeAccountNameTimeStamp.
 */
using System;
using LightNet;

namespace GameMessages
{
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.ResetAccountName)]
    public class HttpRequestResetAccountName : HttpRequestCommon<HttpResponseResetAccountName>
    {
        public string newAccountName;
        public string password;
        public string phone;
    }

    [Serializable]
    public class HttpResponseResetAccountName : HttpResponseBase
    {
        public string newAccountName;
        public int changeAccountNameTimeStamp;
    }
}
