// Stand-in for the native share/mail plugin (NativeShare): writes the picture under persistentDataPath/Shared and prints the message.
using Plugins;
using UnityEngine;

/// <summary>Mail and share through the device: the picture is written as a PNG, the rest printed.</summary>
public static class NativeShare
{
    /// <summary>How a share ended.</summary>
    public enum SharingResult
    {
        Unknown,
        Shared,
        NotShared,
    }

    /// <summary>"Sends" a mail with the picture attached (written as persistentDataPath/Shared/MailN.png).</summary>
    public static void SendEmail(Texture2D texture, string subject, string body, string to, string cc)
    {
        string path = texture == null ? "none" : PluginFiles.SavePng(texture, "Shared", "Mail");
        Debug.Log("NativeShare: mail to " + to + (string.IsNullOrEmpty(cc) ? string.Empty : " cc " + cc)
            + ", subject \"" + subject + "\", body \"" + body + "\", attachment " + path);
    }

    /// <summary>"Shares" the picture (written as persistentDataPath/Shared/ShareN.png) with the target app, or any when empty.</summary>
    public static void ShareTexture(Texture2D texture, string target)
    {
        string path = texture == null ? "none" : PluginFiles.SavePng(texture, "Shared", "Share");
        Debug.Log("NativeShare: share " + path + " with " + (string.IsNullOrEmpty(target) ? "any app" : target));
    }
}
