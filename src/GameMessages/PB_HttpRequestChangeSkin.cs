/*
 * Request to switch to skinID; the response echoes a skinID next to the base error fields.
 */
using System;
using LightNet;

namespace GameMessages
{
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.ChangeSkin)]
    public class HttpRequestChangeSkin : HttpRequestCommon<HttpResponseChangeSkin>
    {
        public int skinID;
    }

    [Serializable]
    public class HttpResponseChangeSkin : HttpResponseBase
    {
        public int skinID;
    }
}
