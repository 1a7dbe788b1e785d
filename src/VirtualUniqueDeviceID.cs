/*
 * Gives a device ID that stays the same across runs by saving it in a text file under
 * persistentDataPath.
 */
using System.IO;
using UnityEngine;

public static class VirtualUniqueDeviceID
{
    private static readonly string file;
    private static readonly string m_ID;

    static VirtualUniqueDeviceID()
    {
        file = Application.persistentDataPath + "/VirtualUniqueDeviceID.txt";

        if (File.Exists(file))
            m_ID = File.ReadAllText(file);
        
        // A missing or empty file falls back to UniqueIdentifierTool and saves that value, so
        // later runs read it back.
        if (string.IsNullOrEmpty(m_ID))
        {
            m_ID = UniqueIdentifierTool.DeviceUniqueIdentifier;

            File.WriteAllText(file, m_ID);
        }
    }

    public static string ID
    {
        get
        {
            // When logged in through a channel, the channel's OpenId replaces the stored ID.
            if (AndroidSDKAdapter.LoginByChannel)
                return AndroidSDKAdapter.OpenId;

            return m_ID;
        }
    }
}
