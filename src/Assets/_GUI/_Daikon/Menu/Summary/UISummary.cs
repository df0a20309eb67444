/*
 * Shows the end-of-match summary screen. BringIn fills the two team panels, the score labels, the
 * timer and the winner and loser icons from PlayerManager's cached match data, then asks the
 * reward dialog to show rewards for the last finished match. The exit button is hidden or shown
 * according to ServiceManager.ServiceManagerCheck(), and is shown again when the reward dialog
 * closes or two seconds after Show. While the screen is up it listens for the user profile and
 * reports kills, wins and summed character experience to leaderboards, and Dismiss and OnDestroy
 * remove that listener. Close hides the screen, clears cached player data and runs the main menu's
 * version check and the rate-app popup.
 */
using System.Collections;
using System.Collections.Generic;
using Assets._GUI._Daikon.Popup;
using Assets._Manager;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;

namespace Assets._GUI._Daikon.Menu.Summary
{
    using global::_GUI._Daikon.Core;
    using global::_GUI._Daikon.Item;

    public class UISummary : UIMenu
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it refers to the most recently awakened
        /// summary screen, or null once it is destroyed.
        /// </summary>
        public static UISummary instance;
        public dfButton exitButton;
        /// <summary>
        /// SetupPlayer indexes these lists by each player's slot, so every list needs at least as
        /// many items as the highest slot plus one.
        /// </summary>
        public List<HUDSummaryPlayerItem> westTeam;
        public List<HUDSummaryPlayerItem> eastTeam;
        public dfPanel westTeamPanel;
        public dfPanel eastTeamPanel;
        public dfSprite eastTeamWinnerIcon;
        public dfSprite eastTeamLoserIcon;

        public dfSprite westTeamWinnerIcon;

        public dfSprite westTeamLoserIcon;
        public UIRewardDialog RewardDialog;
        public dfSprite resultsBG;
        public dfLabel westTeamScoreLabel;
        public dfLabel eastTeamScoreLabel;
        public dfLabel timerLabel;

        /// <summary>
        /// Copied from ServiceManager.lastFinishedMatchID in BringIn, and only once that value has
        /// been checked to be other than -1.
        /// </summary>
        private long _lastMatchId;

        /// <summary>
        /// Both lists are cleared and refilled from PlayerManager's caches on every Initialize, so
        /// bringing the screen in again does not add duplicate players.
        /// </summary>
        private List<HeroSummaryContainer> enemyTeam = new List<HeroSummaryContainer>();
        private List<HeroSummaryContainer> playerTeam = new List<HeroSummaryContainer>();

        protected override void Awake()
        {
            base.Awake();
            instance = this;
            // Subscribing in Awake means RewardDialog must already be assigned at that point;
            // OnDestroy removes the handler.
            RewardDialog.onRewardsClosed += OnRewardsClosed;
        }

        private void OnDestroy()
        {
            instance = null;

            // A destroyed Unity object compares equal to null, so the dialog may already be gone
            // when this screen is torn down.
            if (RewardDialog != null)
            {
                RewardDialog.onRewardsClosed -= OnRewardsClosed;
            }

            if (PersistentSingleton<ServiceManager>.instance != null)
            {
                // Removes the profile handler as well in case the screen is destroyed without
                // Dismiss being called.
                PersistentSingleton<ServiceManager>.instance.onUserProfileRecieve -= OnUserProfileRecieve;
            }
        }

        private void OnRewardsClosed()
        {
            exitButton.Show();

            // With a gamepad, focus is given to the button through a coroutine that waits until
            // the end of the frame before calling Focus.
            if (InputManager.InputType == InputType.Pad)
            {
                StartCoroutine(FocusButton(exitButton));
            }
        }

        private void OnUserProfileRecieve(UserProfile profile)
        {
            PersistentSingleton<SocialManager>.instance.ReportScore(LeaderboardType.TotalKills, profile.OverallMatchStatistics.TotalKills);
            PersistentSingleton<SocialManager>.instance.ReportScore(LeaderboardType.MatchesWon, profile.OverallMatchStatistics.TotalWins);

            // The leaderboard value is the sum of Exp over all characters; for example, characters
            // with 1200 and 800 report 2000.
            var exp = 0;
            foreach (var character in profile.Characters)
            {
                exp += character.Exp;
            }

            PersistentSingleton<SocialManager>.instance.ReportScore(LeaderboardType.ExperienceEarned, exp);
        }

        private IEnumerator FocusButton(dfControl button)
        {
            yield return new WaitForEndOfFrame();

            button.Focus();
        }

        public override void BringIn()
        {
            // Initialize runs before base.BringIn, so labels, icons and panel positions are
            // already set when the base class brings the menu in.
            Initialize();
            base.BringIn();
            if (InputManager.InputType == InputType.Pad)
            {
                dfGUIManager.SetFocus(exitButton);
            }
            if (ServiceManager.ServiceManagerCheck())
            {
                exitButton.Hide();
            }
            else
            {
                exitButton.Show();
            }

            // Setting up after game windows - rewards etc.
            if (ServiceManager.lastFinishedMatchID == -1)
            {
                Debug.LogError("Couldn't get last match ID");
                return;
            }

            // Subscribed for each BringIn that gets this far; Dismiss and OnDestroy remove it.
            PersistentSingleton<ServiceManager>.instance.onUserProfileRecieve += OnUserProfileRecieve;

            _lastMatchId = ServiceManager.lastFinishedMatchID;
            RewardDialog.DisplayWindow(_lastMatchId);

        }

        public override void Show()
        {
            base.Show();
            // Shows the exit button two seconds after Show, whether or not BringIn hid it and
            // whether or not the reward dialog has closed.
            StartCoroutine(ShowButtonIn(2));
        }

        private IEnumerator ShowButtonIn(int i)
        {
            // WaitForSeconds counts scaled game time.
            yield return new WaitForSeconds(i);
            exitButton.Show();
        }

        public override void Dismiss()
        {
            base.Dismiss();

            PersistentSingleton<ServiceManager>.instance.onUserProfileRecieve -= OnUserProfileRecieve;
        }

        private void Initialize()
        {
            // All four icons are hidden first, so only the one winner and one loser icon chosen
            // below end up visible.
            eastTeamWinnerIcon.Hide();
            eastTeamLoserIcon.Hide();
            westTeamWinnerIcon.Hide();
            westTeamLoserIcon.Hide();

            enemyTeam.Clear();
            playerTeam.Clear();

            enemyTeam.AddRange(PlayerManager.CachedLocalPlayerEnemyTeam);
            playerTeam.AddRange(PlayerManager.CachedLocalPlayerTeam);

            var westTeamPos = westTeamPanel.Position;
            var eastTeamPos = eastTeamPanel.Position;

            // The losing side's points are shown as 0 when they are under 20. For example, if West
            // wins and East has 15 points, East becomes 0, while 25 points would stay. Any winner
            // value other than West takes the else branch.
            if (PlayerManager.CachedWinnerTeam == _Client.Team.West)
            {
                if (PlayerManager.CachedEastTeamPoints < 20)
                {
                    PlayerManager.CachedEastTeamPoints = 0;
                }
            }
            else
            {
                if (PlayerManager.CachedWestTeamPoints < 20)
                {
                    PlayerManager.CachedWestTeamPoints = 0;
                }
            }

            // Negative point totals are displayed as 0.
            westTeamScoreLabel.Text = (PlayerManager.CachedWestTeamPoints <= 0 ? 0 : PlayerManager.CachedWestTeamPoints).ToString();
            eastTeamScoreLabel.Text = (PlayerManager.CachedEastTeamPoints <= 0 ? 0 : PlayerManager.CachedEastTeamPoints).ToString();

            var time = (int)PlayerManager.CachedGameTime;
            // Formats whole seconds as mm:ss. For example, 125.7 is cast to 125, giving 125/60 = 2
            // minutes and 125 - 120 = 5 seconds, which displays as "02:05".
            timerLabel.Text = (time / 60).ToString("00") + ":" + (time - (time / 60 * 60)).ToString("00");

            if (PlayerManager.CachedWinnerTeam == _Client.Team.West)
            {
                // The winning team's panel takes whichever of the two original positions has the
                // greater y, and the loser takes the other. For example, with west at y=100 and
                // east at y=300, a West win moves west to 300 and east to 100.
                westTeamPanel.Position = westTeamPos.y > eastTeamPos.y ? westTeamPos : eastTeamPos;
                eastTeamPanel.Position = westTeamPos.y > eastTeamPos.y ? eastTeamPos : westTeamPos;

                westTeamWinnerIcon.Show();
                eastTeamLoserIcon.Show();
            }
            else
            {
                eastTeamPanel.Position = westTeamPos.y > eastTeamPos.y ? westTeamPos : eastTeamPos;
                westTeamPanel.Position = westTeamPos.y > eastTeamPos.y ? eastTeamPos : westTeamPos;

                eastTeamWinnerIcon.Show();
                westTeamLoserIcon.Show();
            }

            // The player team is set up first and then the enemy team. Each entry is placed by its
            // own team and slot, so which list it came from does not decide its side.
            SetupPlayersList(playerTeam, enemyTeam);
        }

        public void OnExitButton(dfControl control, dfMouseEventArgs mouseEvent)
        {
            Close();
        }

        public void Close()
        {
            // Close all UI

            Hide();

            // Cached match data is cleared after hiding, so the screen is not visible while its
            // source data is being cleared.
            PlayerManager.instance.ClearPlayersData();

            MainMenuState.instance.CheckGameVersionAndShowMessages();

            PersistentSingleton<SocialManager>.instance.ShowRateAppPopup();
        }

        // SETUP PLAYERS LIST

        private void SetupPlayersList(List<HeroSummaryContainer> playerTeam, List<HeroSummaryContainer> enemyTeam)
        {
            for (int i = 0; i < playerTeam.Count; i++)
            {
                SetupPlayer(playerTeam[i]);
            }

            for (int i = 0; i < enemyTeam.Count; i++)
            {
                SetupPlayer(enemyTeam[i]);
            }
        }

        private void SetupPlayer(HeroSummaryContainer player)
        {
            // Players whose team is neither West nor East are skipped. A slot outside the team
            // list's range throws.
            if (player.EntityTeam == _Client.Team.West)
            {
                westTeam[player.slot].Init(player);
            }
            else if (player.EntityTeam == _Client.Team.East)
            {
                eastTeam[player.slot].Init(player);
            }
        }

        /// <summary>
        /// Calls Refresh on every item of both team lists, including items not given a player by
        /// the last Initialize.
        /// </summary>
        public void RefreshPlayersList()
        {
            for (int i = 0; i < westTeam.Count; i++)
            {
                westTeam[i].Refresh();
            }

            for (int i = 0; i < eastTeam.Count; i++)
            {
                eastTeam[i].Refresh();
            }
        }
    }
}
