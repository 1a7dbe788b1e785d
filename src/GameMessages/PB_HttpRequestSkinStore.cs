/*
 * Skin store request without fields; the reply lists store items as SkinStoreItemInfo entries.
 */
using System;
using LightNet;

namespace GameMessages
{
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.SkinStore)]
    public class HttpRequestSkinStore : HttpRequestCommon<HttpResponseSkinStore>
    {
    }

    [Serializable]
    public class HttpResponseSkinStore : HttpResponseBase
    {
        public SkinStoreItemInfo[] skins;
    }
}
