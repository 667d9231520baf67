// Stand-in for the VoxelBusters native plugins: the share views (share sheet, Facebook and WhatsApp composers).
using UnityEngine;

namespace VoxelBusters.NativePlugins.Sharing
{
    /// <summary>How a share view ended.</summary>
    public enum eShareResult
    {
        CLOSED,
    }

    /// <summary>Called when a share view is dismissed.</summary>
    public delegate void SharingCompletion(eShareResult result);

    /// <summary>A view that NPBinding.Sharing.ShowView can show.</summary>
    public interface IShareView
    {
    }

    /// <summary>Base of the share views: keeps the attached image.</summary>
    public abstract class ShareImageUtility
    {
        internal Texture2D attachedImage;

        public void AttachImage(Texture2D texture)
        {
            attachedImage = texture;
        }
    }

    /// <summary>The system share sheet.</summary>
    public class ShareSheet : ShareImageUtility, IShareView
    {
    }

    /// <summary>Base of the social network composers.</summary>
    public abstract class SocialShareComposerBase : ShareImageUtility, IShareView
    {
    }

    /// <summary>The Facebook composer.</summary>
    public class FBShareComposer : SocialShareComposerBase
    {
    }

    /// <summary>The WhatsApp composer.</summary>
    public class WhatsAppShareComposer : ShareImageUtility, IShareView
    {
    }
}
