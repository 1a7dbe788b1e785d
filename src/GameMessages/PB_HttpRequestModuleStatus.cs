/*
 * Module status query: the request sends module IDs, and the reply returns module and status
 * arrays.
 */
using LightNet;
using System;

namespace GameMessages
{
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.ModuleStatus)]
    public class HttpRequestModuleStatus : HttpRequestCommon<HttpResponseModuleStatus>
    {
        public int[] module;
    }

    [Serializable]
    public class HttpResponseModuleStatus : HttpResponseBase
    {
        public int[] module;
        public int[] status;  //模块状态
    }
}
