/*
 * Switches the menu between three tab panels, Library, My Works and More Games, each held in a
 * CanvasGroup. Every tab click first runs Reset, which re-enables all tab buttons, tells the
 * category and ads views they are inactive and hides all three panels. It then disables the
 * clicked button to mark it as current, shows its panel and calls OnActive on that panel's view
 * where it has one. The Invite button only calls the social invite and leaves the tabs as they
 * are.
 */
using ArtColoringBook.Core;
using UnityEngine;
using UnityEngine.UI;

namespace ArtColoringBook.Menu
{
    public class ButtonController : MonoBehaviour
    {
        public CanvasGroup Library;

        public CanvasGroup MyWorks;

        public CanvasGroup MoreGames;

        public MyCategory category;

        public MoreGames ads;

        public Button LibraryBtn;

        public Button InviteBtn;

        public Button MyWorksBtn;

        public Button MoreGamesBtn;

        protected Button active;

        protected void Start()
        {
            LibraryBtn.onClick.AddListener(OnLibraryClick);
            InviteBtn.onClick.AddListener(OnInviteClick);
            MyWorksBtn.onClick.AddListener(OnMyWorksClick);
            MoreGamesBtn.onClick.AddListener(OnMoreGamesClick);
            // Library starts as the current tab, marked by its disabled button; Start itself shows
            // or hides no panel.
            LibraryBtn.interactable = false;
        }

        public void OnLibraryClick()
        {
            // Reset runs first on each switch, so only the clicked button ends up disabled and
            // only its panel ends up visible.
            Reset();
            LibraryBtn.interactable = false;
            Activate(Library, true);
        }

        public void OnInviteClick()
        {
            CController.Instance.social.Invite();
        }

        public void OnMyWorksClick()
        {
            Reset();
            MyWorksBtn.interactable = false;
            Activate(MyWorks, true);
            category.OnActive();
        }

        public void OnMoreGamesClick()
        {
            Reset();
            MoreGamesBtn.interactable = false;
            Activate(MoreGames, true);
            ads.OnActive();
            // The event carries no payload.
            CEventCrier.Cry(this, CCryEvents.MoreGamesClicked, null);
        }

        protected void Reset()
        {
            LibraryBtn.interactable = true;
            InviteBtn.interactable = true;
            MyWorksBtn.interactable = true;
            MoreGamesBtn.interactable = true;
            category.OnInactive();
            ads.OnInactive();
            Activate(Library, false);
            Activate(MyWorks, false);
            Activate(MoreGames, false);
        }

        /// <summary>
        /// When showing, the object is activated before alpha and input are set; when hiding, alpha
        /// and input are cleared before deactivating. Either way the group ends fully shown and
        /// interactive, or fully hidden and inert.
        /// </summary>
        protected void Activate(CanvasGroup group, bool active)
        {
            if (active)
            {
                group.gameObject.SetActive(active);
                group.alpha = 1;
                group.interactable = true;
                group.blocksRaycasts = true;
            }
            else
            {
                group.alpha = 0;
                group.interactable = false;
                group.blocksRaycasts = false;
                group.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// Plain activation that leaves alpha and input untouched, unlike Activate.
        /// </summary>
        protected void SetActive(GameObject go, bool active)
        {
            go.SetActive(active);
        }

        protected void SetActive(CanvasGroup cg, bool active)
        {
            SetActive(cg.gameObject, active);
        }
    }
}
