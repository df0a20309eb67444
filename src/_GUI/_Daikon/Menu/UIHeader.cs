/*
 * Header bar of the out-of-game menus, switching between a player panel and a matchmaking panel.
 * The player panel shows the name, account level and the floored average reagent quantity from
 * ServiceManager.OutGameUserProfile. It refreshes when the static reagent event fires or a new
 * profile arrives. In matchmaking mode it listens to QuickGameClient status updates for the status
 * and ETA captions. Update counts a local wait time down once per second between server updates.
 * Subscriptions made in Awake, Init and SwitchType are undone in OnDestroy, and partly in
 * SwitchType when returning to the player panel.
 */
using Assets._Debug;
using Assets._GUI;
using Assets._GUI.Menus;
using FenvodorCore.User;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Galmetec.ServerEngine.Client.Model;
using MatchmakingClient;
using Assets._Manager;
using _GUI._Daikon.Menu.Play;
using Popup_Variables;
using dfTabular;
using Daikon.Flow;
using Daikon.DaikonUI;
using Daikon.DaikonUtility;
using Daikon.DaikonUX.Input;
using Daikon.DaikonAnalyze;
using System.Timers;

namespace _GUI._Daikon.Menu
{
    public class UIHeader : _GUI._Daikon.Core.UIElement
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so other menus can reach the live header, or get
        /// null after it is destroyed.
        /// </summary>
        public static UIHeader instance;

        public UIHeaderType CurrentType = UIHeaderType.Player;
        public UIMenuNavigation navigation;
        public dfPanel panelPlayer;
        public dfPanel panelMatchmaking;
        public dfLabel WinsLabel;
        public dfLabel GamesLabel;
        public dfLabel PlayerNameLabel;
        public dfLabel PlayerLevelLabel;

        public dfLabel resourceMain;

        public dfLabel labelText;
        public dfLabel labelETA;
        public dfLabel labelETAText;
        public dfButton CancelMatchmakingButton;

        private float waitTime;

        private QuickgameData.QuickgameStatus mmStatus;
        private float timeleft = 1;

        //-------------------------------------------------------------------------
        protected override void Awake()
        {
            instance = this;

            // The reagent event is static and would keep a reference to this header after
            // destruction, so OnDestroy removes the handler again.
            Galmetec.ServerEngine.Client.Model.UserProfile.OnReagentsChange += OnReagentsChange;
        }

        //-------------------------------------------------------------------------
        void OnReagentsChange(int count)
        {
            RefreshReagentsValue();
        }

        //-------------------------------------------------------------------------
        void OnDestroy()
        {
            instance = null;

            Galmetec.ServerEngine.Client.Model.UserProfile.OnReagentsChange -= OnReagentsChange;
            // ServiceManager may already be gone during teardown, so the profile handler is only
            // removed when the singleton still exists.
            if (PersistentSingleton<ServiceManager>.instance != null)
            {
                PersistentSingleton<ServiceManager>.instance.onUserProfileRecieve -= UserProfileReceived;
            }

            QuickGameClient.Instance.OnStatusUpdate -= OnStatusUpdate;
            if (CancelMatchmakingButton != null)
            {
                CancelMatchmakingButton.MouseDown -= CancelMatchmakingButtonOnClick;
            }
        }

        //-------------------------------------------------------------------------
        public void SwitchType(UIHeaderType type)
        {
            Show();

            // Matchmaking mode hides the back button and hooks the status and cancel handlers;
            // Player mode unhooks them so the header stops reacting to matchmaking traffic.
            switch (type)
            {
                case UIHeaderType.Player:
                    panelPlayer.Show();
                    panelMatchmaking.Hide();
                    navigation.BackButton.Show();

                    QuickGameClient.Instance.OnStatusUpdate -= OnStatusUpdate;
                    CancelMatchmakingButton.MouseDown -= CancelMatchmakingButtonOnClick;
                    break;
                case UIHeaderType.Matchmaking:
                    // Start each matchmaking session with an unknown ETA and a zero countdown
                    // until the first status update arrives.
                    labelETA.Text = "--:--";
                    waitTime = 0;

                    navigation.BackButton.Hide();
                    panelMatchmaking.Show();
                    panelPlayer.Hide();

                    QuickGameClient.Instance.OnStatusUpdate += OnStatusUpdate;
                    CancelMatchmakingButton.MouseDown += CancelMatchmakingButtonOnClick;
                    break;
            }

            CurrentType = type;
        }

        public void Init()
        {

            // After this subscription, every received user profile refreshes the level and reagent
            // display via CalculateExpStats.
            PersistentSingleton<ServiceManager>.instance.onUserProfileRecieve += UserProfileReceived;
            PlayerNameLabel.Text = PlayerAccount.PlayerName;

            if (!ServiceManager.ServiceCrash)
            {

            }
            CalculateExpStats();

        }

        void UserProfileReceived(Galmetec.ServerEngine.Client.Model.UserProfile obj)
        {
            CalculateExpStats();
        }

        public void CancelMatchmakingButtonOnClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            UIPlayMenu.instance.ExitMatchmaking(true);
        }

        private void OnStatusUpdate(QuickgameData.QuickgameStatus code, int waitTimeInSeconds)
        {
			mmStatus = code;

            // The server value only replaces the local countdown when they differ by a full second
            // or more. Update already decrements waitTime each second, so equal values do not
            // reset it. Example: local 41, server 41 keeps 41; server 43 replaces it with 43.
            if (Math.Abs(waitTime - waitTimeInSeconds) >= 1)
            {
                waitTime = waitTimeInSeconds;
            }

			if(code == QuickgameData.QuickgameStatus.SEARCHING){
				labelText.Text = LanguageManager.GetLocalizedString(LocalizationKey.MENU_MATCHMAKING_SEARCHING);
				labelETAText.Text = LanguageManager.GetLocalizedString(LocalizationKey.MENU_MATCHMAKING_ETA);
			}
			else if(code == QuickgameData.QuickgameStatus.EXTENDING && waitTimeInSeconds < 0){
				labelText.Text = LanguageManager.GetLocalizedString(LocalizationKey.MENU_MATCHMAKING_WAITING);
				labelETAText.Text = LanguageManager.GetLocalizedString(LocalizationKey.MENU_MATCHMAKING_WAITING_TIME);
			}
			else if(code == QuickgameData.QuickgameStatus.EXTENDING)
			{
				labelText.Text = LanguageManager.GetLocalizedString(LocalizationKey.MENU_MATCHMAKING_EXTENDING);
				labelETAText.Text = LanguageManager.GetLocalizedString(LocalizationKey.MENU_MATCHMAKING_ETA);
			}
			else if(code == QuickgameData.QuickgameStatus.FULL){
				labelText.Text = LanguageManager.GetLocalizedString(LocalizationKey.MENU_MATCHMAKING_SERVER_FULL);			
				labelETAText.Text = LanguageManager.GetLocalizedString(LocalizationKey.MENU_MATCHMAKING_QUEUE);
			}
        }

        public void CalculateExpStats()
        {
            // Without a profile nothing is written. Without a reagent list the name and level are
            // still set, but the reagent label keeps its old text.
            if (ServiceManager.OutGameUserProfile == null)
                return;

            PlayerNameLabel.Text = PlayerAccount.PlayerName;
            PlayerLevelLabel.Text = ServiceManager.OutGameUserProfile.AccountLevel.ToString();

            if (ServiceManager.OutGameUserProfile.Reagents == null)
                return;

            RefreshReagentsValue();
        }

        private void RefreshReagentsValue()
        {
            // Shows the average quantity over all reagents, floored to an int. Example: quantities
            // 5, 8 and 10 give 23 / 3 = 7.67, shown as "7". It reads the profile's reagent list
            // directly, so that list must exist.
            float value = 0;

            foreach (Reagent r in ServiceManager.OutGameUserProfile.Reagents)
            {
                value += r.Quantity;
            }
            value /= ServiceManager.OutGameUserProfile.Reagents.Count;

            resourceMain.Text = ((int)Math.Floor(value)).ToString();
        }

        public void SubstractReagents(List<Reagent> reagents)
        {
            foreach (Reagent reagent in reagents)
            {
                // Each entry is matched to the first profile reagent of the same type; types the
                // profile does not hold are skipped.
                Reagent r = ServiceManager.OutGameUserProfile.Reagents.FirstOrDefault(a => a.ReagentType == reagent.ReagentType);

                if (r != null)
                {
                    r.Quantity -= reagent.Quantity;
                }
            }

            RefreshReagentsValue();
        }

        public void SubstractReagents(int quantity)
        {
            foreach (Reagent r in ServiceManager.OutGameUserProfile.Reagents)
            {
                // Every reagent loses the same amount, so the shown average drops by exactly that
                // amount before flooring. Example: 7.67 minus 2 is 5.67, shown as "5".
                r.Quantity -= quantity;
            }

            RefreshReagentsValue();
        }

        void SetTotalMatches(int matchCount)
        {
            GamesLabel.Text = matchCount.ToString();
        }

        void SetWins(int totalWins)
        {
            WinsLabel.Text = totalWins.ToString();
        }

        void Update()
        {
            if (CurrentType == UIHeaderType.Matchmaking)
            {
                // In FULL status the label shows the raw waitTime number instead of a mm:ss
                // countdown, and the countdown is paused.
                if (mmStatus == QuickgameData.QuickgameStatus.FULL)
                {
                    labelETA.Text = waitTime.ToString();
                    return;
                }

                // timeleft accumulates frame time; once a full second has passed, waitTime drops
                // by one and the label is rebuilt.
                timeleft -= Time.deltaTime;

                if (timeleft <= 0)
                {
                    waitTime--;
                    // The absolute value is formatted, so a countdown that passes zero counts
                    // upward again. Example: waitTime 125 becomes 124, shown as "02:04"; waitTime
                    // -3 is shown as "00:03".
                    var time = (int)Math.Abs(waitTime);
					string text;

					// While still searching, a countdown that has gone negative shows "--:--"
					// instead of an overrun time.
					if(mmStatus == QuickgameData.QuickgameStatus.SEARCHING && waitTime < 0){
						text = "--:--";
					}
					else
					{
						text = (time / 60).ToString("00") + ":" + (time % 60).ToString("00");
					}
                    labelETA.Text = text;

                    // Reset to exactly one second, not added to, so any fraction beyond the tick
                    // is dropped.
                    timeleft = 1;
                }
            }
        }
    }
}
