/*
 * Request that submits one advice string and expects only the base error reply.
 */
using System;
using LightNet;

namespace GameMessages
{
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.SubmitAdvice)]
    public class HttpRequestSubmitAdvice : HttpRequestCommon<HttpResponseBase>
    {
        public string advice;
    }
}
