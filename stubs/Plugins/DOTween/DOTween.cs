// Stand-in for DOTween (DG.Tweening): tweens a RectTransform's anchoredPosition.x frame by frame.
using System.Collections;
using Plugins;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>A running tween; IsPlaying() is true until it has reached its end (or its target is gone).</summary>
    public class Tweener
    {
        private bool playing = true;

        internal Tweener()
        {
        }

        public bool IsPlaying()
        {
            return playing;
        }

        /// <summary>
        /// Moves anchoredPosition.x from its value now to endValue over duration seconds of game time,
        /// one step a frame from the next frame on, with DOTween's default ease (OutQuad).
        /// </summary>
        internal IEnumerator AnchorPosX(RectTransform target, float endValue, float duration)
        {
            float start = target.anchoredPosition.x;
            float elapsed = 0f;
            while (elapsed < duration)
            {
                yield return null;
                if (target == null)
                {
                    playing = false;
                    yield break;
                }
                elapsed += Time.deltaTime;
                float t = Mathf.Clamp01(elapsed / duration);
                SetX(target, t >= 1f ? endValue : start + (endValue - start) * t * (2f - t));
            }
            if (target != null)
            {
                SetX(target, endValue);
            }
            playing = false;
        }

        private static void SetX(RectTransform target, float x)
        {
            Vector2 position = target.anchoredPosition;
            position.x = x;
            target.anchoredPosition = position;
        }
    }

    /// <summary>The tween shortcuts the game uses.</summary>
    public static class DOTweenModuleUI
    {
        /// <summary>Tweens target.anchoredPosition.x to endValue over duration seconds.</summary>
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            Tweener tweener = new Tweener();
            PluginRunner.Run(tweener.AnchorPosX(target, endValue, duration));
            return tweener;
        }
    }
}
