// Stand-in for the device gallery (JalleraMediaService): saves pictures as PNG files under persistentDataPath/Gallery.
using System;
using System.IO;
using Plugins;
using UnityEngine;

/// <summary>
/// The device gallery: SaveTexture writes persistentDataPath/Gallery/ImageN.png and raises
/// CaptureAndSaveEventListener.onSuccess(path), or onError(message) when it cannot.
/// </summary>
public class JalleraMediaService
{
    private static readonly JalleraMediaService instance = new JalleraMediaService();

    private JalleraMediaService()
    {
    }

    public static JalleraMediaService Instance
    {
        get { return instance; }
    }

    public void SaveTexture(Texture2D texture)
    {
        if (texture == null)
        {
            Debug.Log("JalleraMediaService: no picture to save");
            CaptureAndSaveEventListener.RaiseError("No picture to save");
            return;
        }
        string path;
        try
        {
            path = PluginFiles.SavePng(texture, "Gallery", "Image");
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            Debug.Log("JalleraMediaService: saving failed: " + e.Message);
            CaptureAndSaveEventListener.RaiseError(e.Message);
            return;
        }
        Debug.Log("JalleraMediaService: saved to the gallery as " + path);
        CaptureAndSaveEventListener.RaiseSuccess(path);
    }
}
