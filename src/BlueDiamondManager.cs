/// <summary>
/// QQ blue-diamond VIP infos. They come from the QQ platform, which a desktop build doesn't have,
/// so every info stays null here.
/// </summary>
public class BlueDiamondManager
{
    public static BlueDiamondManager Inst = new BlueDiamondManager();

    /// <summary>
    /// The local player's VIP info from a QQ login; null without one.
    /// </summary>
    public GameMessages.BlueVipInfo PlayerBlueVipInfo;

    /// <summary>
    /// Other players' infos would need the QQ batch query, so only the local one is known.
    /// </summary>
    public GameMessages.BlueVipInfo GetVipInfo(uint roleID)
    {
        return (roleID == LocalPlayerDatabase.LoginInfo.roleID) ? PlayerBlueVipInfo : null;
    }
}
