/*
 * Relays clicks from the menu's control buttons to public delegate fields, so other components can
 * react without touching the buttons. Start wires each assigned button to a protected handler, and
 * each handler invokes its delegate only when something has been attached. The sound button also
 * shows an on or off sprite taken from SoundManager, set in Start and again whenever
 * UpdateSoundButton is called.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace ArtColoringBook.Menu
{
    public class CControlPanel : MonoBehaviour
	{
		public delegate void LibrarySelect();
        public delegate void MyWorksSelect();
        public delegate void SoundClick();
        public delegate void InviteClick();
        public delegate void MoreGamesSelect();
        public delegate void PremiumClick();
        public delegate void InstagramClick();
        public delegate void RateUsClick();

        /// <summary>
        /// These are public delegate fields rather than events, so assigning with = replaces any
        /// earlier subscriber while += adds one, and a null field means nobody is listening.
        /// </summary>
        public LibrarySelect OnLibrarySelect;
		public MyWorksSelect OnMyWorksSelect;
        public InviteClick OnInviteClick;
        public MoreGamesSelect OnMoreGamesSelect;
        public PremiumClick OnPremiumClick;
        public InstagramClick OnRateUsClick;
        public InstagramClick OnInstagramClick;        
        public SoundClick OnSoundClick;                

        public Button LibraryBtn;
        public Button MyWorkBtn;
        public Button InviteBtn;
        public Button MoreGamesBtn;        
        public Button PremiumBtn;
        public Button RateUsBtn;
        public Button InstagramBtn;  
        public Button SoundBtn;

        public Sprite soundOn;
        public Sprite soundOff;
        
		/// <summary>
		/// Unassigned buttons are skipped, so a scene may leave any of these references empty
		/// without errors.
		/// </summary>
		void Start()
		{            
            if(LibraryBtn!=null)LibraryBtn.onClick.AddListener(handleLibraryClickEvent);
            if (MyWorkBtn != null) MyWorkBtn.onClick.AddListener(handleMyWorkClickEvent);
            if (InviteBtn != null) InviteBtn.onClick.AddListener(handleInviteClickEvent);
            if (MoreGamesBtn != null) MoreGamesBtn.onClick.AddListener(handleMoreGamesClickEvent);
            if (PremiumBtn != null) PremiumBtn.onClick.AddListener(handlePremiumClickEvent);
            if (InstagramBtn != null) InstagramBtn.onClick.AddListener(handleInstagramClickEvent);
            if (RateUsBtn != null) RateUsBtn.onClick.AddListener(handleRateUsClickEvent);
            if (SoundBtn != null)
            {
                // The icon is set before the listener is added, so it already matches the current
                // setting when the panel first appears.
                UpdateSoundButton();
                SoundBtn.onClick.AddListener(handleSoundClickEvent);
            }            
        }

        /// <summary>
        /// This is public so a sound-toggle handler can refresh the icon, because
        /// handleSoundClickEvent only raises OnSoundClick and never changes the sprite itself.
        /// </summary>
        public void UpdateSoundButton()
        {
            Debug.Log("CControlPanel: UpdateSoundButton");
            if (SoundBtn == null)
                return;
            
            // This needs SoundManager.Instance to exist once SoundBtn is assigned; for example,
            // IsSoundEnabled true shows soundOn and false shows soundOff.
            if (SoundManager.Instance.IsSoundEnabled)
                SoundBtn.image.sprite = soundOn;
            else
                SoundBtn.image.sprite = soundOff;
        }

        #region scene handling

        protected void handleLibraryClickEvent()
		{
            // The null check avoids a NullReferenceException when no listener is attached, and
            // every handler below follows the same pattern.
            if (OnLibrarySelect!=null)
                OnLibrarySelect();

        }
		
		protected void handleMyWorkClickEvent()
		{            
            if(OnMyWorksSelect!=null)OnMyWorksSelect();
		}

        protected void handleInviteClickEvent()
        {            
            if (OnInviteClick != null) OnInviteClick();
        }

        protected void handleMoreGamesClickEvent()
        {
            if (OnMoreGamesSelect != null) OnMoreGamesSelect();
        }

        protected void handlePremiumClickEvent()
        {
            // Premium, Instagram and rate-us clicks are also written to the Unity console before
            // their delegate runs.
            Debug.Log("CControlPanel: handlePremiumClickEvent");
            if (OnPremiumClick != null) OnPremiumClick();
        }

        protected void handleInstagramClickEvent()
        {
            Debug.Log("CControlPanel: handleInstagramClickEvent");
            if (OnInstagramClick != null) OnInstagramClick();
        }

        protected void handleRateUsClickEvent()
        {
            Debug.Log("CControlPanel: handleRateUsClickEvent");
            if (OnRateUsClick != null) OnRateUsClick();
        }

        protected void handleSoundClickEvent()
        {
            if (OnSoundClick != null) OnSoundClick();
        }


        #endregion
	}
}
