// Stand-in for the Unity engine: UI graphics (Graphic, Image, RawImage, Text); nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A UI element that would be drawn: a colour over its RectTransform. Raycasts
    /// (EventSystem.RaycastAll) hit it when active, enabled and raycastTarget.
    /// </summary>
    public abstract class Graphic : UIBehaviour
    {
        private static Texture2D s_WhiteTexture;

        [SerializeField]
        private Color m_Color = Color.white;

        [SerializeField]
        private bool m_RaycastTarget = true;

        /// <summary>A shared 1x1 white texture: what a Graphic without a texture draws with.</summary>
        protected static Texture2D whiteTexture
        {
            get
            {
                if (s_WhiteTexture == null)
                {
                    s_WhiteTexture = new Texture2D(1, 1);
                    s_WhiteTexture.name = "UnityWhite";
                    s_WhiteTexture.SetPixel(0, 0, Color.white);
                }
                return s_WhiteTexture;
            }
        }

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }

        /// <summary>The texture drawn: the shared white texture unless a subclass has its own.</summary>
        public virtual Texture mainTexture
        {
            get { return whiteTexture; }
        }
    }

    /// <summary>A Graphic that a Mask could clip (no masks are used).</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>Shows a sprite.</summary>
    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        /// <summary>The sprite's texture, or the shared white texture.</summary>
        public override Texture mainTexture
        {
            get { return m_Sprite != null && m_Sprite.texture != null ? m_Sprite.texture : whiteTexture; }
        }
    }

    /// <summary>Shows a texture.</summary>
    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }

        /// <summary>The texture, or the shared white texture when there is none.</summary>
        public override Texture mainTexture
        {
            get { return m_Texture != null ? m_Texture : whiteTexture; }
        }
    }

    /// <summary>Shows a text.</summary>
    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }
}
