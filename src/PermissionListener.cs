/// <summary>
/// Runtime permission state. A desktop build asks for nothing, and every permission is granted.
/// </summary>
public class PermissionListener
{
    public enum Permission
    {
        AUDIO,
    }

    private static PermissionListener s_Instance;

    public static PermissionListener Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new PermissionListener();
            }
            return s_Instance;
        }
    }

    public bool AudioPermissionGranted
    {
        get { return true; }
    }

    public void Initialize()
    {
    }
}

public static class PermissionManager
{
    /// <summary>
    /// Asks for a permission by name; on desktop it is already granted.
    /// </summary>
    public static void CheckPermission(string permissionName)
    {
    }
}
