using UnityEngine;

/// <summary>
/// The Android system share sheet. A desktop build has none and says so.
/// </summary>
public static class ShareAdapter
{
    public static void ShareBySystemAndroid(bool withImage, string title, string subject, string text)
    {
        Debug.LogWarning("ShareAdapter: system share is not available: " + title);
    }
}
