using UnityEngine;

namespace ArtColoringBook.Utils
{
    /// <summary>
    /// One page of a rack (a palette pack or a menu category) holding tappable samples.
    /// </summary>
    public class Shelf : MonoBehaviour
    {
        public MonoBehaviour[] samples = new MonoBehaviour[0];

        /// <summary>
        /// Offset from the resting position in shelf widths, -1..1, set by the rack; 0 is fully in
        /// view.
        /// </summary>
        public float Ratio { get; set; }

        /// <summary>
        /// The shelf became the rack's current one.
        /// </summary>
        public virtual void OnActive()
        {
        }

        /// <summary>
        /// The shelf stopped being the rack's current one.
        /// </summary>
        public virtual void OnInactive()
        {
        }

        /// <summary>
        /// Places the samples for the current Ratio.
        /// </summary>
        public virtual void CorrectPosition()
        {
        }

        /// <summary>
        /// The active sample whose rect holds the screen point, else null.
        /// </summary>
        public MonoBehaviour GetClickedSample(Vector2 screenPoint)
        {
            foreach (MonoBehaviour sample in samples)
            {
                if (sample == null || !sample.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (RectTransformUtility.RectangleContainsScreenPoint((RectTransform)sample.transform, screenPoint, Camera.main))
                {
                    return sample;
                }
            }
            return null;
        }
    }
}
