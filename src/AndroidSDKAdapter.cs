/// <summary>
/// Bridge to the channel SDK. A desktop build has no channel: there is no channel login and no
/// open id, and an exit needs no SDK confirmation.
/// </summary>
public class AndroidSDKAdapter
{
    public static Delegates.VoidCallback OnLoginEvent;
    public static Delegates.VoidCallback OnExitEvent;

    private static AndroidSDKAdapter s_Instance;

    public static AndroidSDKAdapter Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new AndroidSDKAdapter();
            }
            return s_Instance;
        }
    }

    public static bool LoginByChannel
    {
        get { return false; }
    }

    public static string OpenId
    {
        get { return string.Empty; }
    }

    public void Initialize()
    {
    }

    public void OnApplicationPause(bool pause)
    {
    }

    public void OnApplicationFocus(bool focus)
    {
    }

    /// <summary>
    /// The exit is confirmed at once.
    /// </summary>
    public void Exit()
    {
        if (OnExitEvent != null)
        {
            OnExitEvent();
        }
    }
}
