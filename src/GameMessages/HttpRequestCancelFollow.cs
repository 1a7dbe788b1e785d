/*
 * Request to stop following the role in followRoleID, answered with the plain base error reply.
 */
using System;
using LightNet;

namespace GameMessages
{
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.CancelFollow)]
    public class HttpRequestCancelFollow : HttpRequestCommon<HttpResponseBase>
    {
        public uint followRoleID;
    }
}
