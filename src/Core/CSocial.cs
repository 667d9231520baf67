using Facebook.Unity;
using UnityEngine;

namespace ArtColoringBook.Core
{
    /// <summary>
    /// Facebook side of the game: initialises the SDK at start, so FireBaseDude can send the
    /// events it holds, and sends invites.
    /// </summary>
    public class CSocial : MonoBehaviour
    {
        public string inviteMessage = "Come and colour with me!";

        protected void Start()
        {
            if (!FB.IsInitialized)
            {
                FB.Init();
            }
        }

        public void Invite()
        {
            if (FireBaseDude.Instance != null)
            {
                FireBaseDude.Instance.LogInviteClick();
            }
            if (!FB.IsInitialized)
            {
                Debug.Log("CSocial: Facebook is not initialised, no invite sent.");
                return;
            }
            FB.AppRequest(inviteMessage);
        }
    }
}
