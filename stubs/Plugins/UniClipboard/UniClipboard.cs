// Stand-in for the clipboard plugin (UniClipboard): a text kept in memory.
using UnityEngine;

/// <summary>The device clipboard.</summary>
public static class UniClipboard
{
    private static string text = string.Empty;

    public static void SetText(string value)
    {
        text = value;
        Debug.Log("UniClipboard: copied \"" + value + "\"");
    }

    public static string GetText()
    {
        return text;
    }
}
