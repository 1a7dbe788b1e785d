/*
 * Notice request with no fields; the reply carries a notice string and two contact strings.
 */
using System;
using LightNet;

namespace GameMessages
{
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.Notice)]
    public class HttpRequestNotice : HttpRequestCommon<HttpResponseNotice>
    {
    }

    [Serializable]
    public class HttpResponseNotice : HttpResponseBase
    {
        public string notice;
        public string contact1;
        public string contact2;
    }
}
