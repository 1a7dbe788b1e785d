/*
 * Key-value storage requests: SetStorage writes one field and value string pair, while GetStorage
 * sends a list of field names and receives a string array.
 */
using LightNet;
using System;

namespace GameMessages
{
    /// <summary>
    /// 写入单字段
    /// </summary>
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.SetStorage)]
    public class HttpRequestSetStorage : HttpRequestCommon<HttpResponseBase>
    {
        public string field;       //字符串类型，键
        public string value;       //字符串类型，值
    }

    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.GetStorage)]
    public class HttpRequestGetStorage : HttpRequestCommon<HttpResponseGetStorage>
    {
        public string[] fields;    //键名
    }

    [Serializable]
    public class HttpResponseGetStorage : HttpResponseBase
    {
        /// <summary>
        /// Returned as its own array, separate from the fields array that was sent.
        /// </summary>
        public string[] values;    //值
    }
}
