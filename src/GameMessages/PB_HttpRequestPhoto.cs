/*
 * Photo messages: starting an upload returns an integer id, icon and full upload URLs and a sign;
 * ending an upload takes an id and returns final URLs with a review state. Changing the player
 * icon and deleting a photo each take an id and expect only the base reply.
 */
using LightNet;
using System;

namespace GameMessages
{
    /// <summary>
    /// 申请上传照片
    /// </summary>
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.StartUploadPhoto)]
    public class HttpRequestStartUploadPhoto : HttpRequestCommon<HttpResponseStartUploadPhoto>
    { }

    [Serializable]
    public class HttpResponseStartUploadPhoto : HttpResponseBase
    {
        public int id;
        public string uploadIconURL;
        public string uploadFullURL;
        public string sign;
    }

    /// <summary>
    /// 结束上传
    /// </summary>
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.EndUploadPhoto)]
    public class HttpRequestEndUploadPhoto : HttpRequestCommon<HttpResponseEndUploadPhoto>
    {
        public int id;
    }

    [Serializable]
    public class HttpResponseEndUploadPhoto : HttpResponseBase
    {
        public int id;
        public string iconURL;
        public string fullURL;
        //图片审核结果
        public int reviewState;
    }

    /// <summary>
    /// Photo list reply holding ids, icon URLs, full URLs and review states as separate arrays; no
    /// request here names it as its response type.
    /// </summary>
    [Serializable]
    public class HttpResponsePhotoList : HttpResponseBase
    {
        public int[] id;
        public string[] iconURL;
        public string[] fullURL;
        //图片审核结果
        public int[] reviewState;
    }

    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.ChangePlayerIcon)]
    public class HttpRequestChangePlayerIcon : HttpRequestCommon<HttpResponseBase>
    {
        public int id;
    }

    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.DeletePhoto)]
    public class HttpRequestDeletePhoto : HttpRequestCommon<HttpResponseBase>
    {
        public int id;
    }
}
