/*
 * Covers the login screen with an opaque veil that blocks input, then waits two seconds. It logs
 * in with the user that CController can restore or, if there is none, with a new CUser, and then
 * loads the menu scene. The Login event is raised only for a user with a non-empty fbId.
 */
using ArtColoringBook.Core;
using ArtColoringBook.Model;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ArtColoringBook.Login
{
    public class CLoginController : MonoBehaviour
    {
        public Button guestLoginBtn;

        public Button fbLoginBtn;

        public CanvasGroup veil;

        private void Start()
        {
            veil.alpha = 1f;
            veil.blocksRaycasts = true;
            StartCoroutine(Splashing());
        }

        protected IEnumerator Splashing()
        {
            yield return new WaitForSeconds(2f);

            // A null result means no user could be restored, so a new guest user is logged in
            // instead.
            CUser user = CController.Instance.TryRetrieveUser();

            if (user != null)
            {
                LoginAndLoadMenu(user, false);
            }
            else
            {
                OnGuestLogin();
            }
        }

        public void OnGuestLogin()
        {
            LoginAndLoadMenu(new CUser());
        }

        /// <summary>
        /// Login on the shared controller runs before the menu load is requested, so the menu
        /// starts with a user already set.
        /// </summary>
        protected void LoginAndLoadMenu(CUser user, bool save = true)
        {
            CController.Instance.Login(user);
            CController.Instance.sceneManager.LoadMenu();
            if (!string.IsNullOrEmpty(user.fbId))
            {
                CEventCrier.Cry(this, CCryEvents.Login, user);
            }
        }
    }
}
