/*
 * Heartbeat request carrying two integer times, nowTime and startTime, answered only by errorCode
 * and errorMsg.
 */
using LightNet;
using System;

namespace GameMessages
{
    /// <summary>
    /// 请求心跳
    /// </summary>
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.Heartbeat)]
    public class HttpRequestHeartbeat : HttpRequestCommon<HttpResponseBase>
    {
        public int nowTime;
        public int startTime;
    }
}
