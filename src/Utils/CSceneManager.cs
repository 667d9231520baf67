/*
 * Switches between three named scenes with a transition. LoadingScene keeps the outgoing scene's
 * controller alive across an async load, finds the incoming controller by tag and lets it prepare.
 * If a controller was found for the previous scene, the two containers slide past each other; if
 * none was found, a veil fades out instead. The old controller is unloaded and destroyed only
 * after the new one reports loaded. Elapsed times are logged rounded to hundredths.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System;
using ArtColoringBook.Core;

namespace ArtColoringBook.Utils
{

    /**
     * CSceneManager
     */
    public class CSceneManager : MonoBehaviour
    {

        public float animationTime = 0.25f;

        /// <summary>
        /// GetSceneControllerName matches these same literal strings, so changing one means
        /// changing the other.
        /// </summary>
        protected string menuName = "Menu";
        protected string coloringName = "Coloring";
        protected string shareName = "Share";

        public string GetMenuSceneName()
        {
            return menuName;
        }

        public string GetColoringSceneName()
        {
            return coloringName;
        }

        public string GetShareSceneName()
        {
            return shareName;
        }

        public void LoadMenu()
        {
            LoadScene(menuName);
        }

        public void LoadColoring()
        {
            LoadScene(coloringName);
        }

        public void LoadShare()
        {
            LoadScene(shareName);
        }

        protected void LoadScene(string name)
        {
            StartCoroutine(LoadingScene(name));
        }

        protected IEnumerator LoadingScene(string name)
        {
            // This marks the start of the whole switch. Each phase logs the time since its start
            // as RoundToInt(seconds * 100) / 100, so 1.234 s shows as 1.23.
            float fullTime = Time.realtimeSinceStartup;

            Debug.Log("CSceneManager: Start Loading " + name);

            string prevName = SceneManager.GetActiveScene().name;

            var previous = GetSceneControllerObject(prevName);

            if (previous != null)
            {
                // Without this, the scene load would destroy the outgoing controller before the
                // slide animation uses its container.
                GameObject.DontDestroyOnLoad(previous.gameObject);
            }

            AsyncOperation ao = SceneManager.LoadSceneAsync(name);
            while (!ao.isDone)
            {
                yield return null;
            }
            
            Debug.Log("CSceneManager: Async Load in " + Mathf.RoundToInt((Time.realtimeSinceStartup - fullTime) * 100) / 100f);

            float time = Time.realtimeSinceStartup;

            
            var next = GetSceneControllerObject(name);

            // When no controller exists for the previous scene, such as at startup, the new scene
            // is covered with its veil, which then fades out instead of sliding.
            if (previous == null)
            {
                HideSceneWithVeil(next.GetVeil());
                yield return next.OnLoading();

                yield return new WaitForEndOfFrame();

                yield return StartCoroutine(FadingOutScene(next.GetVeil()));

                next.OnLoaded();
            }
            else
            {
                // Parks the new container one width to the right so it is off screen while
                // OnLoading runs.
                HideScene(next.GetContainer());
                
                yield return next.OnLoading();
                Debug.Log("CSceneManager: OnLoading in " + Mathf.RoundToInt((Time.realtimeSinceStartup - time) * 100) / 100f);
                time = Time.realtimeSinceStartup;

                yield return new WaitForEndOfFrame();

                yield return StartCoroutine(ChangingScenes(previous.GetContainer(), next.GetContainer(), IsLeft(prevName, name)));

                yield return new WaitForEndOfFrame();

                Debug.Log("CSceneManager: Change in " + Mathf.RoundToInt((Time.realtimeSinceStartup - time) * 100) / 100f);
                time = Time.realtimeSinceStartup;

                // The old scene is unloaded only after the slide, and the new scene is told it is
                // loaded before the old object is destroyed.
                yield return previous.OnUnloading();
                Debug.Log("CSceneManager: UnLoading in " + Mathf.RoundToInt((Time.realtimeSinceStartup - time) * 100) / 100f);
                time = Time.realtimeSinceStartup;

                next.OnLoaded();

                GameObject.Destroy(previous.gameObject);
                System.GC.Collect();
            }

            Debug.Log("From " + prevName + " to " + name + ": " + Mathf.RoundToInt((Time.realtimeSinceStartup - fullTime) * 100) / 100f);

        }

        /// <summary>
        /// Picks the slide direction. Menu to Coloring and anything to Share count as left; Share
        /// to Coloring and anything to Menu do not.
        /// </summary>
        protected bool IsLeft(string prevName, string nextName)
        {
            return (nextName == coloringName && prevName != shareName) || nextName == shareName;
        }

        static protected CSceneController GetSceneControllerObject(string sceneName)
        {
            string controllerName = GetSceneControllerName(sceneName);

            // Scene names outside the three known ones have no tag and yield null.
            if (controllerName == string.Empty)
            {
                return null;
            }

            return GameObject.FindGameObjectWithTag(controllerName).GetComponent<CSceneController>();
        }

        static public CSceneController GetCurrentSceneControllerObject()
        {
            return GetSceneControllerObject(SceneManager.GetActiveScene().name);
        }

        static public string GetSceneControllerName(string sceneName)
        {
            switch (sceneName)
            {
                case "Menu":
                    return "MenuScene";
                case "Coloring":
                    return "ColoringScene";
                case "Share":
                    return "ShareScene";
            }
            return string.Empty;
        }
        
        protected void HideSceneWithVeil(CanvasGroup group)
        {
            group.alpha = 1f;

        }
        protected void HideScene(RectTransform next)
        {
            next.anchoredPosition = new Vector2(next.rect.width, 0);
        }

        protected IEnumerator ChangingScenes(RectTransform prev, RectTransform next, bool left)
        {
            // Left moves both containers leftward, with the new one entering from +width;
            // otherwise it enters from -width and both move right.
            float width = prev.rect.width;

            float nextDest = 0;
            float prevDest;
            if (left)
            {
                prev.anchoredPosition = new Vector2(0, 0);
                next.anchoredPosition = new Vector2(width, 0);
                prevDest = -width;
            }
            else
            {
                prev.anchoredPosition = new Vector2(0, 0);
                next.anchoredPosition = new Vector2(-width, 0);
                prevDest = width;
            }
            float time = animationTime;
            while (time > 0f)
            {
                float change = Time.deltaTime;
                // The last step is cut to the remaining time so the total shift sums to exactly
                // one width. Example: animationTime 0.25 with 0.1 s frames moves 0.4, then 0.4,
                // then 0.2 of the width.
                if (change > time)
                {
                    change = time;
                }

                float dist = change / animationTime * width;
                if (left)
                {
                    dist = -dist;
                }
                prev.anchoredPosition = new Vector2(prev.anchoredPosition.x + dist, 0);
                next.anchoredPosition = new Vector2(next.anchoredPosition.x + dist, 0);
                time -= change;
                yield return new WaitForEndOfFrame();
            }

            // Snaps to the exact end positions, removing any accumulated drift.
            prev.anchoredPosition = new Vector2(prevDest, 0);
            next.anchoredPosition = new Vector2(nextDest, 0);
        }

        protected IEnumerator FadingOutScene(CanvasGroup group)
        {
            group.alpha = 1;
            float time = animationTime;
            while (time > 0f)
            {
                float change = Time.deltaTime;
                // Alpha is not clamped per frame; the final assignment below settles it at 0.
                group.alpha = group.alpha - change / animationTime;
                time -= change;
                yield return new WaitForEndOfFrame();
            }

            group.alpha = 0;
        }

    }
}
