/*
 * Holds the latest invite info from the server in a static field and raises a static event
 * whenever a response arrives. RefreshInviteQQFriendInfo sends the request through SendSlient with
 * the caller's onSuccess, and the handler stores the response before raising the event.
 */
using UnityEngine;

public class InviteQQfriend
{
    //邀请QQ好友信息
    public static GameMessages.HttpInviteQQFriendInfo MyInviteQQFriendInfo;

    public static Delegates.VoidCallback OnInviteQQFriendInfoChanged;

    public static void RefreshInviteQQFriendInfo(Delegates.VoidCallback onSuccess = null)
    {
        GameMessages.HttpGetInviteQQFriendInfo msg = new GameMessages.HttpGetInviteQQFriendInfo();
        GameHttpManager.Inst.SendSlient<GameMessages.HttpInviteQQFriendInfo>(msg, InviteQQFriendInfo, onSuccess);
    }

    private static void InviteQQFriendInfo(GameMessages.HttpInviteQQFriendInfo msg)
    {
        MyInviteQQFriendInfo = msg;
        Invoke(OnInviteQQFriendInfoChanged);
    }

    private static void Invoke(Delegates.VoidCallback t)
    {
        if (t != null)
        {
            t();
        }
    }
}
