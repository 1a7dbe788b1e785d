/*
 * Serializable data records used inside game messages: wheel reward entries, match award lists,
 * mails with item enclosures, and exchange rewards. They hold only fields, apart from
 * WheelRewardInfo.ToString.
 */
using System;
namespace GameMessages
{
    [Serializable]
    public class WheelRewardInfo
    {
        public uint roleID;
        public string roleName;
        public int itemID;
        public int itemCount;
        public int time;
        public bool isSuperReward;

        /// <summary>
        /// Builds one comma-separated line of all six fields; a null roleName prints as empty text
        /// because string concatenation treats null as empty.
        /// </summary>
        public override string ToString()
        {
            return "roleID=" + roleID + " , roleName=" + roleName + " , itemID=" + itemID + " , itemCount=" + itemCount + " , time=" + time + " , isSuper=" + isSuperReward;
        }
    }

    [Serializable]
    public class MatchAwardItemInfo
    {
        public string numStr;
        /// <summary>
        /// itemIds and itemNums are separate arrays; nothing here keeps their lengths equal.
        /// </summary>
        public int[] itemIds;
        public int[] itemNums;
    }

    [Serializable]
    public class MailInfo
    {
        public uint mailID;
        public string title;
        public string sender;
        public int time;
        public bool read;
        public string content;
        public int valid;
        public MailEnclosureInfo[] enclosures;
        public MailType mailType;
    }

    [Serializable]
    public class MailEnclosureInfo
    {
        public int itemID;
        public int itemCount;
    }

    [Serializable]
    public class ExchangeRewardInfo
    {
        public int itemID;
        public int itemCount;
        public int expiredID;
    }
}
