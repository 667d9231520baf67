// Stand-in for the gallery plugin's events (CaptureAndSaveEventListener).
using System;

/// <summary>The results of a gallery save: onSuccess(path) or onError(message).</summary>
public static class CaptureAndSaveEventListener
{
    public static event Action<string> onSuccess;
    public static event Action<string> onError;

    internal static void RaiseSuccess(string path)
    {
        if (onSuccess != null)
        {
            onSuccess(path);
        }
    }

    internal static void RaiseError(string message)
    {
        if (onError != null)
        {
            onError(message);
        }
    }
}
