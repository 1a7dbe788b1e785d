/*
 * Account search by name; the reply reuses HttpResponseFollowDetails. HttpResponseRelationCount
 * carries the same five relation counters that HttpResponsePlayerInfo also holds.
 */
using System;
using LightNet;

namespace GameMessages
{
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.SearchAccount)]
    public class HttpRequestSearchAccount : HttpRequestCommon<HttpResponseFollowDetails>
    {
        public string searchAccountName;
    }

    [Serializable]
    public class HttpResponseRelationCount : HttpResponseBase
    {
        public int followNum;
        public int fansNum;
        public int friendNum;
        public int flowerTotalNum;
        public int flowerSenderNum;
    }
}
