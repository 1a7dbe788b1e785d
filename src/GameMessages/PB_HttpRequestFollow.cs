/*
 * Follow request for followRoleID; the reply adds a friend flag to the base error fields.
 */
using System;
using LightNet;

namespace GameMessages
{
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.Follow)]
    public class HttpRequestFollow : HttpRequestCommon<HttpResponseFollow>
    {
        public uint followRoleID;
    }

    public class HttpResponseFollow : HttpResponseBase
    {
        public bool friend;
    }
}
