/*
 * Runs the main news screen. Start finds the news overlay, lays out the screen from the camera
 * aspect ratio and re-lays it on resize, and sets the static instance. It also fills both news
 * panels, registers the enableshop console command and, on Game Center or Google Play, wires the
 * leaderboards button. Show builds the free-rotation heroes once, downloads their preview skins,
 * raises the offline popup when needed, focuses Play and turns the news cameras on; Hide turns
 * them and the character preview off. Once a user profile arrives, each inventory item update
 * enables Play.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Galmetec.ServerEngine.Client.Model;
using Galmetec.ServerEngine.Client.Service;

namespace _GUI._Daikon.Menu
{
    using Assets._Manager;
    using Assets._OutGame;
    using Core;
    using Selection;
    using Popup;
    using _GUI._Daikon.Menu.Champion;
    using _GUI._Daikon.Menu.Profile;
    using Item = Galmetec.ServerEngine.Client.Model.Item;

    public class UINewsMenu : UIMenu
    {
        /// <summary>
        /// Assigned in Start and cleared in OnDestroy; EnableShop reaches the menu through it.
        /// </summary>
        public static UINewsMenu instance;
        public dfControl PlayButton;
        public dfControl ProfileButton;
        public dfControl LeaderboardsButton;
        public dfControl ShopButton;
        public dfControl SettingsButton;
        public dfControl buttonsContainer;
        public dfControl newsImagesContainer;
        public UICharacterMenu CharacterMenu;
        public List<dfButton> HeroButtons;

        public Camera news1Camera;
        public Camera news2Camera;

        /// <summary>
        /// Set only by the offline popup's close callback, so the popup is raised on each Show
        /// while offline until it is closed.
        /// </summary>
        private bool displayedOfflinePopup;
        private bool displayedOverflowPopup;

        private NewsOverlay newsOverlay;

        /// <summary>
        /// Filled in InitNews; the label lists are read in pairs by index, 0 for the first panel
        /// and 1 for the second.
        /// </summary>
        private List<Texture>  newsTextures;
        private List<string> newsTopLabels;
        private List<string> newsBottomLabels;

        private List<HeroInitValues> heroesInRotation;
        /// <summary>
        /// Guards InitRotationCharacters so the rotation list is built and button clicks are
        /// attached only once.
        /// </summary>
        private bool rotationInited;

        public override void Show()
        {
            base.Show ();
            InitRotationCharacters ();
            OfflineNotification ();
            FocusPlayButton ();

            if (newsOverlay != null)
                newsOverlay.Show ();
            news1Camera.gameObject.SetActive (true);
            news2Camera.gameObject.SetActive (true);

            // Layout is recomputed on each Show as well as on size changes.
            OnAspectRatioChange ();
        }

        public override void Hide()
        {
            base.Hide ();

            if (newsOverlay != null)
                newsOverlay.Hide ();

            news1Camera.gameObject.SetActive (false);
            news2Camera.gameObject.SetActive (false);

            OutGameCharacterPreview.instance.gameObject.SetActive (false);
            OutGameCharacterPreview.instance.NewsDust.SetActive(false);
        }

        /// <summary>
        /// With a loaded profile inventory, CheckInventory enables Play and focuses it under pad
        /// input. Otherwise Play is only focused under pad input, and its enabled state is left as
        /// is.
        /// </summary>
        public void FocusPlayButton()
        {
            if (ServiceManager.OutGameUserProfile != null && ServiceManager.OutGameUserProfile.Inventory != null)
            {
                CheckInventory ();
            }

            else if (InputManager.InputType == InputType.Pad)
                PlayButton.Focus ();
        }

        private void OfflineNotification()
        {
            if(ServiceManager.ServiceCrash || NetworkManager.isOfflineMode)
            {
                if(!displayedOfflinePopup)
                {
                    // The close callback sets the flag whatever dontshowagain holds.
                    UITutorialPopup.instance.ShowPopupProportional(LanguageManager.GetLocalizedString (LocalizationKey.POPUP_OFFLINE_TWEAK_PROFICIENCIES), DialogSize.Medium, new OnTutorialMessageClose(OnCloseOfflinePopup), DialogType.OneOkButton)
                ;}
            }
        }

        private void OnCloseOverflowPopup(bool dontshowagain)
        {
            displayedOverflowPopup = true;
        }

        private void OnCloseOfflinePopup(bool dontshowagain)
        {
            displayedOfflinePopup = true;
        }

        protected override void Awake ()
        {
            base.Awake ();

            InputManager.onInputTypeChanged += OnInputTypeChanged;
        }

        /// <summary>
        /// Switching to the pad refocuses Play through FocusPlayButton; any other input unfocuses
        /// it.
        /// </summary>
        private void OnInputTypeChanged(InputType type)
        {
            if (type == InputType.Pad)
                FocusPlayButton ();
            else
                PlayButton.Unfocus ();
        }

        protected override void Start ()
        {
            base.Start ();

            // May be null; Show, Hide and OnAspectRatioChange check it before use.
            newsOverlay = FindObjectOfType<NewsOverlay> ();

            Control.SizeChanged += OnSizeChange;
            // The first layout pass runs after newsOverlay is found, so the overlay is positioned
            // too.
            OnAspectRatioChange ();

            instance = this;

            InitNews();

            DebugConsole.RegisterCommand("enableshop", EnableShop);

            PersistentSingleton<ServiceManager>.instance.onUserProfileRecieve += UserProfileReceived;

            // The leaderboards button is wired only on these two platforms, and it is disabled
            // when the service has crashed.
            if (PersistentSingleton<SocialManager>.instance.CurrentPlatform == SocialPlatform.GameCenter || PersistentSingleton<SocialManager>.instance.CurrentPlatform == SocialPlatform.GooglePlayGameServices)
            {
                if (ServiceManager.ServiceCrash)
                    LeaderboardsButton.Disable ();
                else
                    LeaderboardsButton.Enable ();

				LeaderboardsButton.Click += OnLeaderboardsClick;

                // Profile and Settings are linked vertically through Leaderboards only when it is
                // enabled; otherwise their existing links are kept.
                if (LeaderboardsButton.IsEnabled) 
                {
                    ProfileButton.GetComponent<ControlNavigation> ().SelectOnDown = LeaderboardsButton;
                    SettingsButton.GetComponent<ControlNavigation> ().SelectOnUp = LeaderboardsButton;
                }
            }

            news1Camera.gameObject.SetActive (false);
            news2Camera.gameObject.SetActive (false);
        }

        private void OnLeaderboardsClick (dfControl control, dfMouseEventArgs mouseEvent)
        {
            // When not logged in, UseSocial is set, Game Center is opened through a URL and Google
            // Play starts a login. Once logged in, the leaderboards UI is shown.
            if (!PersistentSingleton<SocialManager>.instance.IsLoggedIn) 
            {
                PlayerAccount.UseSocial = true;
                if (PersistentSingleton<SocialManager>.instance.CurrentPlatform == SocialPlatform.GameCenter) 
                {
                    Application.OpenURL ("gamecenter:");
                } 
                else if (PersistentSingleton<SocialManager>.instance.CurrentPlatform == SocialPlatform.GooglePlayGameServices) 
                {
                    PersistentSingleton<SocialManager>.instance.Login ();
                }
            }
            else
            {
                PersistentSingleton<SocialManager>.instance.ShowLeaderboardsUI ();
            }
        }

        private void OnDestroy ()
        {
            if (PersistentSingleton<ServiceManager>.instance != null)
                PersistentSingleton<ServiceManager>.instance.onUserProfileRecieve -= UserProfileReceived;

            Inventory.OnUserItemsRecieve -= UserItemsRecieve;


			LeaderboardsButton.Click -= OnLeaderboardsClick;

			InputManager.onInputTypeChanged -= OnInputTypeChanged;

            foreach (dfButton button in HeroButtons)
                button.Click -= OnClickFreeRotation;
            
            for (int i = 0; i < HeroButtons.Count; i++)
                HeroButtons[i].Click -= OnClickFreeRotation;

            if(newsOverlay != null)
                newsOverlay.Hide();

            // Cleared so the static field does not keep the destroyed menu.
            instance = null;
        }

        private void UserProfileReceived (UserProfile obj)
        {
            // Item updates are listened for only once a profile has arrived, and each update calls
            // CheckInventory.
            Inventory.OnUserItemsRecieve += UserItemsRecieve;
        }

        private void UserItemsRecieve (List<Item> items, List<Item> list)
        {
            CheckInventory ();
        }

        private void CheckInventory()
        {
            // Play is enabled unconditionally here and focused only under pad input.
            PlayButton.IsEnabled = true;

            if (InputManager.InputType == InputType.Pad)
                PlayButton.Focus ();
        }

        private void InitNews ()
        {
            // Does nothing outside play mode, so the news lists stay null.
            if(!Application.isPlaying) return;

            newsTextures = new List<Texture>
            {
                (Resources.Load("Textures/ad-tutorial", typeof(Texture2D)) as Texture2D),
                (Resources.Load("Textures/ad-silver-saskia", typeof(Texture2D)) as Texture2D)
		    };

            newsTopLabels = new List<string>
            {
                "NEWS_WATCHTHETUTORIAL",
                "NEWS_SILVERDRAGONARMOR"
            };

            newsBottomLabels = new List<string>
            {
                "NEWS_WATCHTHETUTORIAL_DESC",
                "NEWS_SILVERDRAGONARMOR_DESC"
            };

            // Panels are set up again whenever the control raises Localized.
            Control.Localized += (control, mouseEvent) =>
            {
                UpdateNews();
            };

            UpdateNews();
        }

        private void OnSizeChange (dfControl dfControl, Vector2 value)
        {
            OnAspectRatioChange ();
        }

        /// <summary>
        /// Places the buttons, news images and overlay along x, and sets both news camera
        /// viewports, using cubic fits in Camera.main.aspect. At 16:9 (aspect ≈ 1.778), buttonsX ≈
        /// 225, news1X ≈ 0.40 and newsW ≈ 0.47. Both cameras then draw from 40% across at 47%
        /// width, keeping their own top and height.
        /// </summary>
        private void OnAspectRatioChange()
        {
            var aspect = Camera.main.aspect;

            var buttonsX =
                - 512.462f * aspect * aspect * aspect +
                2919.87f * aspect * aspect -
                4724.08f * aspect +
                2274.70f;

            buttonsContainer.Position = new Vector3(buttonsX, buttonsContainer.Position.y, buttonsContainer.Position.z);


            var newsX =
                - 569.31f * aspect * aspect * aspect +
                2158.82f * aspect * aspect -
                1664.17f * aspect +
                358.99404f;

            newsImagesContainer.Position = new Vector3(newsX, newsImagesContainer.Position.y, newsImagesContainer.Position.z);

			if(newsOverlay != null)
            	newsOverlay.Control.RelativePosition = new Vector3(newsX, newsOverlay.Control.RelativePosition.y, newsOverlay.Control.RelativePosition.z);


            var news1X =
                0.11372889866354719f * aspect * aspect * aspect -
                0.81009446398088316f * aspect * aspect +
                1.8353219494500287f * aspect -
                0.94150446057377871f;

            var newsW =
                -0.50781937273911457f * aspect * aspect * aspect +
                2.5873151066661419f * aspect * aspect -
                4.6932852506459532f * aspect +
                3.4857617029860216f;

            news1Camera.rect = new Rect(news1X, news1Camera.rect.top, newsW, news1Camera.rect.height);


            news2Camera.rect = new Rect(news1X, news2Camera.rect.top, newsW, news2Camera.rect.height);
        }

        /// <summary>
        /// Built once: each rotation name is matched with First against the available heroes, which
        /// throws if a name has no match. The first HeroButtons.Count heroes each get a button
        /// named after them with a click handler. Every call then requests skins for all heroes in
        /// rotation and turns on the news dust.
        /// </summary>
        private void InitRotationCharacters ()
        {
            if (!rotationInited)
            {
                var avaliableHeroes = PersistentSingleton<InitDataManager>.instance.GetAviableHeroes ();

                heroesInRotation = new List<HeroInitValues> ();

                var tempRotationCharacters = CharacterRotationService.CurrentRotation.Characters;
                for (int i = 0; i < tempRotationCharacters.Count; i++)
                {
                    var tempRotationCharacter = tempRotationCharacters [i];

                    var hero = avaliableHeroes.First (h => h.entityName == tempRotationCharacter);
                    heroesInRotation.Add (hero);

                    if (HeroButtons.Count > i)
                    {
                        // OnClickFreeRotation finds the hero to open by comparing this button name
                        // with GetEntityName.
                        HeroButtons [i].name = hero.entityName;
                        HeroButtons [i].Click += OnClickFreeRotation;
                    }
                }

                rotationInited = true;
            }

            // Both string arrays match the hero count and hold only null entries;
            // EnableRotationCamera is passed as the callback.
            if(heroesInRotation != null)
                OutGameCharacterPreview.instance.DownloadRotationSkins (heroesInRotation.ToArray(), 
                    new string[heroesInRotation.Count], new string[heroesInRotation.Count], EnableRotationCamera);

            OutGameCharacterPreview.instance.NewsDust.SetActive(true); 
        }

        private void EnableRotationCamera(GameObject model, GameObject weapon, object data)
        {
            OutGameCharacterPreview.instance.EnableCamera ();
        }

        private void OnClickFreeRotation(dfControl control, dfMouseEventArgs mouseEvent)
        {
            CharacterMenu.BringIn(PersistentSingleton<InitDataManager>.instance.OutGameHeroes.First(a => a.GetEntityName () == control.name));
        }

        private void UpdateNews()
        {
            // Setup receives the first and second pairs of label keys.
            newsOverlay.Setup (newsTopLabels [0], newsBottomLabels [0], newsTopLabels [1], newsBottomLabels [1]);
        }

        public static object EnableShop(params string[] args)
        {
            // Console handler for enableshop: it enables the shop button through instance, which
            // Start sets, and returns an empty string.
            instance.ShopButton.Enable ();
            return string.Empty;
        }

        public void OnTutorialClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            Debug.Log ("Opening tutorial: " + LanguageManager.GetLocalizedString (LocalizationKey.TUTORIAL_ADRESS));

            Application.OpenURL (LanguageManager.GetLocalizedString (LocalizationKey.TUTORIAL_ADRESS));
        }

        public void ToggleQuitGame()
        {
            // Asks only when this menu is visible and no popup is already up. The answers array
            // maps Yes to OnYesClick and gives the other button no handler, and FocusPlayButton is
            // handed to the popup as well.
            if (IsVisible && !_GUI._Daikon.Popup.UIPopup.instance.IsVisible)
            {
                UIDialog.OnButtonClick[] onPopupClick = 
                {
                    OnYesClick,
                    null //no click
                };
                UIPopup.instance.Show (UIPopup.PopupType.DO_YOU_WANT_TO_QUIT, onPopupClick, FocusPlayButton, false);
            }
        }

        public void OnYesClick()
        {
            Application.Quit();
        }

        public void OnShopClick (dfControl control, dfMouseEventArgs mouseEvent)
        {
            // Skipped when the shop is already visible. DontSelectHeroOnStart is set before the
            // shop is forced open on the hero found by name with First.
            if (UIShopMenu.instance.IsVisible)
                return;

            UIShopMenu.DontSelectHeroOnStart = true;
            
                var shop = GUIManager.instance.MenuLayout.GetUIMenuItem(UIMenuType.ShopMenu).Menu;
            (shop as UIShopMenu).ForceOpenHero (PersistentSingleton<InitDataManager>.instance.OutGameHeroes.First(a => a.GetEntityName() == ("Letho of Gulet")));
        }

        public void OnFirstNewsClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            // Same action as OnTutorialClick: opens the localized tutorial address.
            Debug.Log ("Opening tutorial: " + LanguageManager.GetLocalizedString (LocalizationKey.TUTORIAL_ADRESS));

            Application.OpenURL (LanguageManager.GetLocalizedString (LocalizationKey.TUTORIAL_ADRESS));
        }

        public void OnSecondNewsClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            // Like OnShopClick, but opens a named skin of the hero and has no visibility check.
            UIShopMenu.DontSelectHeroOnStart = true;

            var shop = GUIManager.instance.MenuLayout.GetUIMenuItem(UIMenuType.ShopMenu).Menu;
            (shop as UIShopMenu).ForceOpenSkin (PersistentSingleton<InitDataManager>.instance.OutGameHeroes.First(a => a.GetEntityName () == ("Saskia of Aerdin")), "SilverDragonScalesSaskiaArmor");
        }
    }
}
