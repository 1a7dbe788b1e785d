/*
 * Skin purchase request sending an integer id and type; a successful reply returns the bought
 * SkinInfo.
 */
using System;
using LightNet;

namespace GameMessages
{
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.BuySkin)]
    public class HttpRequestBuySkin : HttpRequestCommon<HttpResponseBuySkin>
    {
        public int id;
        public int type;
    }

    [Serializable]
    public class HttpResponseBuySkin : HttpResponseBase
    {
        public SkinInfo skin;
    }
}
