// Stand-in for the VoxelBusters native plugins: the bindings to the device's UI and share sheet.
using Plugins;
using UnityEngine;
using VoxelBusters.NativePlugins.Sharing;

namespace VoxelBusters.NativePlugins
{
    /// <summary>The entry point to the native features.</summary>
    public static class NPBinding
    {
        private static readonly NativeUI ui = new NativeUI();
        private static readonly NativeSharing sharing = new NativeSharing();

        public static NativeUI UI
        {
            get { return ui; }
        }

        public static NativeSharing Sharing
        {
            get { return sharing; }
        }
    }

    /// <summary>The device's UI.</summary>
    public class NativeUI
    {
        internal NativeUI()
        {
        }

        /// <summary>Where a popover (iPad) points; only printed here.</summary>
        public void SetPopoverPointAtLastTouchPosition()
        {
            Debug.Log("NativePlugins: popover points at the last touch " + Input.mousePosition);
        }
    }

    /// <summary>The device's share sheet.</summary>
    public class NativeSharing
    {
        internal NativeSharing()
        {
        }

        /// <summary>
        /// "Shows" the view: writes its attached image as persistentDataPath/Shared/ShareN.png, prints,
        /// and calls back at once with CLOSED.
        /// </summary>
        public void ShowView(IShareView view, SharingCompletion onCompletion)
        {
            ShareImageUtility utility = view as ShareImageUtility;
            string kind = view == null ? "null" : view.GetType().Name;
            if (utility != null && utility.attachedImage != null)
            {
                string path = PluginFiles.SavePng(utility.attachedImage, "Shared", "Share");
                Debug.Log("NativePlugins: share through " + kind + ", image " + path);
            }
            else
            {
                Debug.Log("NativePlugins: share through " + kind + ", no image");
            }
            if (onCompletion != null)
            {
                onCompletion(eShareResult.CLOSED);
            }
        }
    }
}
