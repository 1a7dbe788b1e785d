/// <summary>
/// Thin wrappers forwarding messages to Unity's Debug.Log and Debug.LogWarning.
/// </summary>
public static class LogUtility
{
    public static void LogWarning(string msg)
    {
        UnityEngine.Debug.LogWarning(msg);
    }

    public static void Log(string msg)
    {
        UnityEngine.Debug.Log(msg);
    }
}
