/*
 * Runs a short feedback prompt: RateUs opens a question popup, and either answer records it
 * through CController before swapping to a follow-up popup. The positive path can open the rating
 * page, and OnMailUs emails a screenshot as feedback.
 */
using UnityEngine;
using DG.Tweening;
using ArtColoringBook.Core;
using ArtColoringBook.Menu.Popups;
using VacuumShaders;

namespace ArtColoringBook.Menu
{
    public class CRateManager : MonoBehaviour
    {
        public CPopup doYouLikePopup;
        public CPopup likePopup;
        public CPopup noPopup;

        public string mailbox = "feedback@mail.example";

        public void RateUs()
        {
            doYouLikePopup.Open();
        }

        public void OnOfCourse()
        {
            // Both answers call Rated, so the prompt is recorded as answered even when the user
            // declines.
            CController.Instance.Rated();
            doYouLikePopup.Close();
            likePopup.Open();
        }

        public void OnNo()
        {
            CController.Instance.Rated();
            doYouLikePopup.Close();
            noPopup.Open();
        }

        public void OnGoTo()
        {
            likePopup.Close();
            Application.OpenURL(JalleraMonatization.Instance.rateURL);
        }

        public void OnClosePopup()
        {
            // All three popups are closed whichever one is open, so any popup's close button can
            // share this method.
            doYouLikePopup.Close();
            likePopup.Close();
            noPopup.Close();
        }

        public void OnMailUs()
        {
            // Copies the full screen into a new texture, and Apply commits the pixels before the
            // texture goes to the email call.
            Texture2D screen = new Texture2D(Screen.width, Screen.height);
            screen.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            screen.Apply();
            NativeShare.SendEmail(screen, "User Feedback", "What I love about Color Wolf:", mailbox, string.Empty);
        }
    }
}
