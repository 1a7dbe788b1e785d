using UnityEngine;

/// <summary>
/// Copies text to the system clipboard. The desktop build has no clipboard plug-in, so it logs the text.
/// </summary>
public static class ClipboardTool
{
    public static void CopyToSystemClipboard(string text)
    {
        Debug.Log("Clipboard:" + text);
    }
}
