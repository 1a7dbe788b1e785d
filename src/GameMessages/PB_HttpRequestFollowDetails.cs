/*
 * Request for follow details, filtered by followType and bounded by a startID to endID range.
 */
using System;
using LightNet;

namespace GameMessages
{
    [Serializable]
    [MessageID((ushort)HttpRequestMessageID.FollowDetails)]
    public class HttpRequestFollowDetails : HttpRequestCommon<HttpResponseFollowDetails>
    {
        public int followType;
        public int startID;
        public int endID;
    }

    [Serializable]
    public class HttpResponseFollowDetails : HttpResponseBase
    {
        /// <summary>
        /// The reply returns each attribute as its own array instead of one record per role; the
        /// code does not require the arrays to have equal lengths.
        /// </summary>
        public string[] names;
        public string[] icons;
        public uint[] roleID;
        public int[] grade;
        public int[] status;
        public int[] lastestStatus;
        public int[] sex;
        public string[] ips;
        public string[] areas;
        public int[] level;
    }
}
