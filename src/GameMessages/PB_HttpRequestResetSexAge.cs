/*
 * Request setting sex and age as integers; the reply returns sex and age values.
 */
using System;
using LightNet;

namespace GameMessages
{
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.ResetSexAge)]
    public class HttpRequestResetSexAge : HttpRequestCommon<HttpResponseResetSexAge>
    {
        public int sex;
        public int age;
    }

    [Serializable]
    public class HttpResponseResetSexAge : HttpResponseBase
    {
        public int sex;
        public int age;
    }
}
