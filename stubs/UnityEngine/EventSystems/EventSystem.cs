// Stand-in for the Unity engine: UnityEngine.EventSystems (UI raycasts over the Graphics on screen).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components: active means enabled on an active GameObject.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        /// <summary>True when the component is enabled and its GameObject active in the hierarchy.</summary>
        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }

    /// <summary>
    /// The UI event system. EventSystem.current always exists (no GameObject is needed for it);
    /// RaycastAll finds the Graphics under a screen point.
    /// </summary>
    public class EventSystem
    {
        private static EventSystem s_Current = new EventSystem();

        /// <summary>The event system in use; never null unless set so.</summary>
        public static EventSystem current
        {
            get { return s_Current; }
            set { s_Current = value; }
        }

        /// <summary>
        /// Clears raycastResults and fills it with every active, enabled Graphic of the scene whose
        /// screen rect holds eventData.position, topmost first: raycastTarget on, and no
        /// CanvasGroup above it that stops raycasts.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            Vector2 point = eventData.position;
            foreach (Graphic graphic in Runtime.ActiveTopmostFirst<Graphic>())
            {
                if (!graphic.raycastTarget || !Runtime.ScreenRect(graphic.rectTransform).Contains(point))
                {
                    continue;
                }
                if (!CanvasGroup.Allows(graphic, g => g.blocksRaycasts))
                {
                    continue;
                }
                RaycastResult result = new RaycastResult();
                result.gameObject = graphic.gameObject;
                result.screenPosition = point;
                result.index = raycastResults.Count;
                raycastResults.Add(result);
            }
        }
    }

    /// <summary>Event data base, tied to an event system.</summary>
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            currentEventSystem = eventSystem;
        }

        public EventSystem currentEventSystem { get; private set; }
    }

    /// <summary>Pointer event data: only the screen position is used.</summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem)
            : base(eventSystem)
        {
        }

        /// <summary>Screen position in pixels (origin bottom-left).</summary>
        public Vector2 position { get; set; }
    }

    /// <summary>One hit of a raycast: the object hit, where, and its rank (0 = topmost).</summary>
    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
        public int index;

        public bool isValid
        {
            get { return gameObject != null; }
        }
    }
}
