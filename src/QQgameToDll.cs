using UnityEngine;

/// <summary>
/// Bridge to the PC QQ game hall. A desktop build without the QQ client has no open id, no open key
/// and no invite box, and says so.
/// </summary>
public class QQgameToDll
{
    public static string m_Openid = "";
    public static string m_Openkey = "";

    static QQgameToDll s_Inst;
    public static QQgameToDll Inst { get { return s_Inst ?? (s_Inst = new QQgameToDll()); } }

    public void openQQInviteBox()
    {
        Debug.LogWarning("QQgameToDll: no QQ client, the invite box is not available");
    }
}
