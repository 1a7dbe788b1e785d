/// <summary>
/// A device id for this machine. A desktop build has no hardware id to read, so it makes a random
/// one; VirtualUniqueDeviceID keeps it in its file.
/// </summary>
public static class UniqueIdentifierTool
{
    public static string DeviceUniqueIdentifier
    {
        get { return System.Guid.NewGuid().ToString("N"); }
    }
}
