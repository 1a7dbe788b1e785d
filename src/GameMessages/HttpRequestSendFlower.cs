/*
 * Flower request naming the receiving role ID plus a byte marking a free send; the reply holds
 * only the base error fields.
 */
using LightNet;
using System;

namespace GameMessages
{
    /// <summary>
    /// 送花
    /// </summary>
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.SendFlower)]
    public class HttpRequestSendFlower : HttpRequestCommon<HttpResponseBase>
    {
        public uint receiverRoleID; //收花人的角色ID
        public byte free;           //本次发花是否属于免费赠送
    }
}
