// Stand-in for the Unity engine: render textures and Graphics.Blit (a scaled copy, no shaders run).
namespace UnityEngine
{
    /// <summary>Render texture formats the game names; the stand-in keeps float colours either way.</summary>
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Default = 7,
    }

    /// <summary>
    /// A render target holding pixels in memory (rows bottom to top). Graphics.Blit writes into it,
    /// Texture2D.ReadPixels reads from the active one.
    /// </summary>
    public class RenderTexture : Texture
    {
        private static RenderTexture s_Active;

        public RenderTexture(int width, int height, int depth)
            : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            SetStorage(width, height, null);
            this.format = format;
            this.depth = depth;
        }

        /// <summary>The target that Blit last drew into or that was set; ReadPixels reads it.</summary>
        public static RenderTexture active
        {
            get { return s_Active; }
            set { s_Active = value; }
        }

        public RenderTextureFormat format { get; set; }

        public int depth { get; set; }

        /// <summary>Resizing drops the contents.</summary>
        public override int width
        {
            get { return base.width; }
            set { SetStorage(value, base.height, null); }
        }

        /// <summary>Resizing drops the contents.</summary>
        public override int height
        {
            get { return base.height; }
            set { SetStorage(base.width, value, null); }
        }

        /// <summary>A new render texture (Unity pools them; here each call makes a fresh one).</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            return new RenderTexture(width, height, depthBuffer, format);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null)
            {
                temp.Release();
            }
        }

        /// <summary>Allocates the pixels (clear); they are also allocated on first use.</summary>
        public bool Create()
        {
            Color[] unused = Pixels;
            return true;
        }

        /// <summary>Frees the pixels; the texture can still be used, starting clear again.</summary>
        public void Release()
        {
            DropPixels();
        }
    }

    /// <summary>Drawing calls: only Blit, as a scaled copy.</summary>
    public static class Graphics
    {
        /// <summary>
        /// Copies source scaled to dest's size (bilinear; exact at equal size) and makes dest the
        /// active render texture. The material's shader is not run: the stand-in draws nothing.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            if (source != null && dest != null)
            {
                source.CopyScaledTo(dest);
            }
            RenderTexture.active = dest;
        }

        public static void Blit(Texture source, RenderTexture dest)
        {
            Blit(source, dest, null);
        }
    }
}
