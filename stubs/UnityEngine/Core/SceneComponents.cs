// Stand-in for the Unity engine: Camera, Canvas and BoxCollider2D (scene components that only hold values).
namespace UnityEngine
{
    /// <summary>A camera; nothing is rendered. Camera.main is the enabled one tagged MainCamera.</summary>
    public class Camera : Behaviour
    {
        /// <summary>Where the camera would render (kept only).</summary>
        public RenderTexture targetTexture { get; set; }

        /// <summary>The first active, enabled camera of the scene tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Runtime.SceneObjects())
                {
                    if (go.m_Tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }
    }

    /// <summary>A UI canvas; the outermost one's scaleFactor scales everything below it on the screen.</summary>
    public class Canvas : Behaviour
    {
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private Camera m_WorldCamera;

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = value; }
        }

        public Camera worldCamera
        {
            get { return m_WorldCamera; }
            set { m_WorldCamera = value; }
        }
    }

    /// <summary>A 2D box collider: its object's RectTransform rect is the box that takes mouse presses.</summary>
    public class BoxCollider2D : Behaviour
    {
    }
}
