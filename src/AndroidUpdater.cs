/// <summary>
/// Forced update of the installed package from the store or updateURL. A desktop build has no
/// package to replace, so it never starts one.
/// </summary>
public static class AndroidUpdater
{
    /// <summary>
    /// True when a forced update was started and loading must stop.
    /// </summary>
    public static bool Check(int bundleVersionCode, string updateURL)
    {
        return false;
    }
}
