/*
 * Share reward messages: ShareInfo sends no fields and returns today's, available and collected
 * share reward counts with a new diamond total. ReGetShareReward sends another account and phone
 * and receives only the base error reply.
 */
using LightNet;
using System;

namespace GameMessages
{
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.ShareInfo)]
    public class HttpRequestShareInfo : HttpRequestCommon<HttpResponseShareInfo>
    {
    }

    [Serializable]
    public class HttpResponseShareInfo : HttpResponseBase
    {
        public int todayGetShareReward;
        public int allCanGetShareReward;
        public int allGetShareReward;
        //新的钻石数量
        public int newDiamonds;
    }

    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.ReGetShareReward)]
    public class HttpRequestReGetShareReward : HttpRequestCommon<HttpResponseReGetShareReward>
    {
        public string otherAccount;
        public string otherPhone;
    }

    [Serializable]
    public class HttpResponseReGetShareReward : HttpResponseBase
    {
    }
}
