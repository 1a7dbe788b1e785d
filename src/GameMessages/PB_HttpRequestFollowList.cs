/*
 * Request with no fields of its own; the reply lists followed role IDs and friend role IDs as
 * separate arrays.
 */
using LightNet;
using System;

namespace GameMessages
{
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.FollowList)]
    public class HttpRequestFollowList : HttpRequestCommon<HttpResponseFollowList>
    {
    }

    [Serializable]
    public class HttpResponseFollowList : HttpResponseBase
    {
        public uint[] followIDs;
        public uint[] friendIDs;
    }
}
