/*
 * Runs one match from scene start to quitting back to the main scene, keeping all match times in
 * server-time seconds relative to gameStartTime. Start wires the network start callback, console
 * commands and a per-second loop, then enters Initializing. A start time comes either from
 * StartGameForAll, which picks it and in multiplayer broadcasts it, or from the network callback;
 * both wait until that server time and then call StartGame, which enters PlayingGame and waits for
 * the player lock to run out. The match ends through ShowWinner, which is called by other code or
 * by the length check. ShowWinner records results, enters AfterGame and schedules FinishGame,
 * which calls QuitGame no sooner than four seconds after the winner was shown.
 */
using _GUI._Daikon.Screen;
using Assets._Client;
using Assets._Controllable;
using Assets._Data.Unlocks;
using Assets._Debug;
using Assets._GUI._Daikon.Screen;
using Assets._Manager;
using Assets._Network;
using Assets._QuickGame.Arena;
using Assets._Sound;
using P31.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.game {
    public class GameManager : Singleton<GameManager> {
        /// <summary>
        /// 1200 seconds is 20 minutes, measured on GameCurrentGuiTime, so the start lock time does
        /// not count toward the limit.
        /// </summary>
        public const int MaxGameLengthInSeconds = 1200;
        public event Action onGameStartEvent;
        public event Action<Team, float> onGameEndEvent;
        public event Action onPlayersUnlockedEvent;
        public event Action onGameQuit;
        public event Action onPerSecondUpdate;

        #region "GameData"
        /// <summary>
        /// Server time in seconds at which play begins, taken from a millisecond start time times
        /// 0.001.
        /// </summary>
        private float gameStartTime = 0;
        private DateTime gameStartDate;
        private Team winner;
        private bool IsWinnerDisplayed = false;
        /// <summary>
        /// Read with Time.time, the local clock, not server time; FinishGame measures its
        /// four-second minimum from this value.
        /// </summary>
        private float WinnerDisplayedTime = 0;
        /// <summary>
        /// Keeps FinishGame from running twice; StartGame and QuitGame clear it.
        /// </summary>
        private bool isFinishingGame = false;
        public bool IsGameReadyToReceiveData = false;
        public long matchId;

        public Team Winner {
            get {
                return winner;
            }
        }

        public float GameStartTime {
            get {
                return gameStartTime;
            }
        }

        /// <summary>
        /// Negative until the agreed start time is reached.
        /// </summary>
        public float GameCurrentTime {
            get {
                return NetworkManager.instance.ServerTimeInSeconds - gameStartTime;
            }
        }

        /// <summary>
        /// Example: a 10 s lock and GameCurrentTime 25 give 15; during the lock the raw value is
        /// negative and is clamped to 0.
        /// </summary>
        public float GameCurrentGuiTime {
            get {
                float guiTime = GameCurrentTime - InGameSettings.currentInstance.playersStartLockTime;
                return guiTime < 0 ? 0 : guiTime;
            }
        }

        public DateTime GameStartDate {
            get {
                return gameStartDate;
            }
        }
        #endregion "GameData"

        #region "MonoMethods"
        /// <summary>
        /// Only SecurityCheck itself returns when the scene is wrong; Start still runs every later
        /// step.
        /// </summary>
        void Start() {
            SecurityCheck();
            ApplicationSettings();

            RegisterEventHandlers();
            RegisterConsoleCommands();

            StartCoroutine(PerSecondUpdate());

            GameStateManager.GoToState(GameStateType.Initializing);
        }

        void SecurityCheck() {
            if (FindObjectOfType<UpdateManager>() == null) {
                Debug.LogWarning("Gra uruchomiona ze zlej sceny!!! (uruchamiac zaczaynajac od Updater)");
                Application.LoadLevel("updater");
                return;
            }
        }

        private void ApplicationSettings() {
            LocManager.InitLocation(LoactionType.eng_GB);
        }

        private void RegisterEventHandlers() {
            // Removed again by StartGame on its first call, or by OnDestroy.
            NetworkManager.instance.StartGameCallback += StartGame;
        }

        protected override void OnDestroy() {
            // The network instance can be null during teardown, so the unsubscribe is guarded.
            if (NetworkManager.instance != null) {
                NetworkManager.instance.StartGameCallback -= StartGame;
            }
            base.OnDestroy();
        }
        #endregion "MonoMethods"

        #region "ConsoleMethods"
        private void RegisterConsoleCommands() {
            DebugConsole.RegisterCommand("reportBug", ConsoleCommands.ReportBug, "Shows up report bug screen");
            DebugConsole.RegisterCommand("reportLog", ConsoleCommands.ReportLog);
            DebugConsole.RegisterCommand("reportLastLog", ConsoleCommands.ReportLastLog);
        }
        #endregion "ConsoleMethods"

        #region "GameMethod"
        public void QuitRoom() {
            NetworkManager.instance.Spectator = false;
            if (NetworkManager.instance.isMultiplayer) {
                // When this is the last player in the room, the stored reconnect data is removed
                // before leaving.
                if (NetworkManager.instance.lobby.IsInRoom && NetworkManager.instance.CurrentRoom.PlayerCount <= 1) {
                    PrefsKeys.RemoveReconnectData();
                }
                NetworkManager.instance.LeaveRoom();
            }
        }


        public void QuitGame() {
            // The quit event fires first, while the room and state still exist for listeners.
            if (onGameQuit != null) {
                onGameQuit();
            }
            IsGameReadyToReceiveData = false;
            QuitRoom();
            GameStateManager.GoToState(GameStateType.LoadingMenu);
            MemoryManager.ClearBeforeLoadingMain();
            // The scene load waits for the end of the frame, after the state change and memory
            // clearing above have run.
            StartCoroutine(QuitGame_Coroutine());
            isFinishingGame = false;
        }

        private IEnumerator QuitGame_Coroutine() {
            yield return new WaitForEndOfFrame();
            Application.LoadLevel("goToMain");
        }

        public void StartGameForAll() {
            DebugManager.LogCommand(this, null);
            // Adds a 500 ms lead in multiplayer and 200 ms otherwise. Example: server time 10,000
            // ms in multiplayer gives 10,500, so gameStartTime is 10.5.
            int startTime = NetworkManager.instance.ServerTimeInMilliSeconds + (NetworkManager.instance.isMultiplayer ? 500 : 200);
            gameStartTime = startTime * 0.001f;
            StartCoroutine(StartGameDelay(startTime));

            if (NetworkManager.instance.isMultiplayer) {
                NetworkManager.instance.SendStartToAll(startTime);
            }
        }

        /// <summary>
        /// The handler unsubscribes itself, so only the first start message is acted on.
        /// gameStartTime is set in every state, but the game is started only in LoadingGame; if
        /// loading is not finished, the game is flagged as reconnecting instead.
        /// </summary>
        public void StartGame(System.Object oSender, EventArgs oEventArgs) {
            if (NetworkManager.instance != null) {
                NetworkManager.instance.StartGameCallback -= StartGame;
            }
            gameStartTime = 0.001f * ((_Network.Delegates.StartArgs)oEventArgs).StartTime;
            if (GameStateManager.Current.Type == GameStateType.LoadingGame) {
                if (NetworkManager.instance.LoadingProgress < 1) {
                    NetworkManager.instance.reconnecting = true;
                }
                else {
                    StartCoroutine(StartGameDelay(((_Network.Delegates.StartArgs)oEventArgs).StartTime));
                }
            }
        }

        private IEnumerator StartGameDelay(int time) {
            // The wait is the target minus the current server time, in ms, divided by 1000.
            // Example: target 10,500 with server time 10,200 waits 0.3 s.
            yield return new WaitForSeconds((time - NetworkManager.instance.ServerTimeInMilliSeconds) / 1000.0f);
            StartGame();
        }

        public void StartGame() {
            // Clears the per-match flags so ShowWinner and FinishGame work again in this match.
            isFinishingGame = false;
            IsWinnerDisplayed = false;
            gameStartDate = DateTime.Now;

            DebugManager.LogCommand(this, null);
            if (onGameStartEvent != null) {
                onGameStartEvent();
            }

            GameStateManager.GoToState(GameStateType.PlayingGame);
            DebugManager.Log("Game started: " + RoomLobbyLogic.TimeSinceLoadStarted);

            if (NetworkManager.instance.Spectator) {
                // Only a spectator gets the time-scale controller component.
                gameObject.AddComponent<TemporaryTimeScaleController>();
            }

            StartCoroutine(UnlockPlayers());
        }

        /// <summary>
        /// Polls once per frame and raises the unlock event a single time, after the lock ends.
        /// </summary>
        private IEnumerator UnlockPlayers() {
            while (ArePlayersLocked) {
                yield return null;
            }

            if (onPlayersUnlockedEvent != null) {
                onPlayersUnlockedEvent();
            }
        }

        public bool ArePlayersLocked {
            get {
                // Example: a 10 s lock and GameCurrentTime 3 give 7 > 0, so locked; at 10 s or
                // later, unlocked.
                return InGameSettings.currentInstance.playersStartLockTime - GameCurrentTime > 0;
            }
        }

        public void SaveDataForReconnect() {
            if (NetworkManager.instance.isMultiplayer) {
                StartCoroutine(SaveDataForReconnectCorutine());
            }
        }

        /// <summary>
        /// Saves the reconnect data at once, then polls each frame until the room reports a matchID
        /// of 0 or more and stores it.
        /// </summary>
        private IEnumerator SaveDataForReconnectCorutine() {
            PrefsKeys.SaveDataForReconnect();
            do {
                matchId = NetworkManager.instance.CurrentRoom.matchID;
                yield return 0;
            }
            while (matchId < 0);
            PrefsKeys.SaveMatchID(matchId);
        }
        #endregion "GameMethod"

        #region "WinMethodMethods"
        public void ShowWinner(Team winner) {
            // The winner is shown at most once a game: StartGame resets IsWinnerDisplayed.
            if (IsWinnerDisplayed) {
                return;
            }

            IsWinnerDisplayed = true;
            WinnerDisplayedTime = Time.time;

            this.winner = winner;
            int westTicketsCount = 0;
            int eastTicketsCount = 0;
            // Ticket counts stay 0 when the scene has no TicketCaptureQuest.
            TicketCaptureQuest ticketCaptureQuest = FindObjectOfType<TicketCaptureQuest>();
            if (ticketCaptureQuest != null) {
                westTicketsCount = ticketCaptureQuest.WestTicketsCount;
                eastTicketsCount = ticketCaptureQuest.EastTicketsCount;
            }
            Debug.LogWarning("GameCurrentGuiTime: " + GameCurrentGuiTime);
            // Results are cached before the state check below, so they are recorded even when the
            // game is no longer in PlayingGame.
            PlayerManager.instance.CachePlayersData(winner, GameCurrentGuiTime, westTicketsCount, eastTicketsCount);

            if (GameStateManager.Current.Type != GameStateType.PlayingGame) {
                return;
            }

            GameStateManager.GoToState(GameStateType.AfterGame);

            // The achievements are the local player's: a copy without its own hero (the headless
            // master, a spectator) has none.
            if (PlayerManager.instance.LocalHero != null) {
                AddEndGameAchievements(winner);
            }

            if (onGameEndEvent != null) {
                // The duration passed here is the full server time since gameStartTime, so it
                // includes the lock period, unlike GameCurrentGuiTime.
                onGameEndEvent(winner, NetworkManager.instance.ServerTimeInSeconds - gameStartTime);
            }

            // The loading screen is shown after 4 s. Clients other than the multiplayer game
            // master also schedule FinishGame after 20 s; the master does not get it from here.
            StartCoroutine(ShowLoadingScreenAfterTime(4));
            if (!NetworkManager.IsMultiplayerGameMaster) {
                StartCoroutine(FinishGameAfterTime(20));
            }
        }

        private IEnumerator ShowLoadingScreenAfterTime(float time) {
            yield return new WaitForSeconds(time);
            if (GameStateManager.Current.Type != GameStateType.LoadingMenu) {
                global::_GUI._Daikon.Screen.UILoadingScreen.instance.Show(global::_GUI._Daikon.Screen.UILoadingScreen.LoadingType.LoadingMenu);
            }
        }

        private IEnumerator QuitGameAfterTime(float time) {
            yield return new WaitForSeconds(time);
            QuitGame();
        }

        public IEnumerator FinishGameAfterTime(float time) {
            yield return new WaitForSeconds(time);
            FinishGame();
        }

        public void FinishGame() {
            if (isFinishingGame) {
                return;
            }

            isFinishingGame = true;
            // Example: called 1.5 s after the winner was shown, the quit is delayed another 2.5 s;
            // at 4 s or more it quits at once.
            float timeFromWinning = Time.time - WinnerDisplayedTime;

            if (timeFromWinning < 4) {
                StartCoroutine(QuitGameAfterTime(4 - timeFromWinning));
            }
            else {
                QuitGame();
            }
        }

        private void AddEndGameAchievements(Team winner) {
            // Each win adds 1 to every win-count achievement; the power-type, speed and no-death
            // achievements are checked only on a win.
            if (PlayerManager.instance.InputPlayer.Team == winner) {
                AchievementManager.instance.AddProgressToAchievement("10_wins", 1);
                AchievementManager.instance.AddProgressToAchievement("25_wins", 1);
                AchievementManager.instance.AddProgressToAchievement("50_wins", 1);
                AchievementManager.instance.AddProgressToAchievement("75_wins", 1);
                AchievementManager.instance.AddProgressToAchievement("100_wins", 1);
                AchievementManager.instance.AddProgressToAchievement("200_wins", 1);
                AchievementManager.instance.AddProgressToAchievement("500_wins", 1);
                AchievementManager.instance.AddProgressToAchievement("1000_wins", 1);

                if (PlayerManager.instance.LocalHero.PowerType == Assets._Controllable.BasicEntity.AttackPowerType.Magic) {
                    AchievementManager.instance.AddProgressToAchievement("100_wins_as_a_magic_char", 1);
                    AchievementManager.instance.AddProgressToAchievement("500_wins_as_a_magic_char", 1);
                    AchievementManager.instance.AddProgressToAchievement("1000_wins_as_a_magic_char", 1);
                }

                if (PlayerManager.instance.LocalHero.PowerType == Assets._Controllable.BasicEntity.AttackPowerType.Physical) {
                    AchievementManager.instance.AddProgressToAchievement("100_wins_as_a_physical_char", 1);
                    AchievementManager.instance.AddProgressToAchievement("500_wins_as_a_physical_char", 1);
                    AchievementManager.instance.AddProgressToAchievement("1000_wins_as_a_physical_char", 1);
                }

                // The 8 minutes (480 s) are counted from gameStartTime, so the lock period counts
                // too.
                if ((NetworkManager.instance.ServerTimeInSeconds - gameStartTime) <= 8 * 60f) {
                    AchievementManager.instance.AddProgressToAchievement("win_the_game_within_8_minutes", 1);
                }

                if (PlayerManager.instance.AllyDeaths == 0) {
                    AchievementManager.instance.AddProgressToAchievement("win_the_game_without_anyone_in_your_team_losing_a_life", 1);
                }

                if (PlayerManager.instance.LocalHero.Score.Deaths == 0) {
                    AchievementManager.instance.AddProgressToAchievement("win_the_game_without_losing_a_life", 1);
                }
            }
        }
        #endregion "WinMethodMethods"

        #region "UpdateMethods"
        /// <summary>
        /// Runs for the life of this component; each second it raises onPerSecondUpdate and then
        /// checks the game length.
        /// </summary>
        IEnumerator PerSecondUpdate() {
            while (true) {
                yield return new WaitForSeconds(1.0f);
                if (onPerSecondUpdate != null) {
                    onPerSecondUpdate();
                }
                CheckGameLength();
            }
        }

        /// <summary>
        /// On the game master, a game that has lasted MaxGameLengthInSeconds of play ends: the team
        /// whose heroes made the most kills wins, and a tie is a draw (no winner).
        /// </summary>
        private void CheckGameLength() {
            if (GameStateManager.Current.Type != GameStateType.PlayingGame || !NetworkManager.IsGameMaster || GameCurrentGuiTime < MaxGameLengthInSeconds) {
                return;
            }
            // Sums hero kills per team and sorts the totals from high to low. A team with no
            // heroes has no entry, so a single team present wins outright.
            var kills = EntityManager.instance.GetEntitiesOfType(Assets._Controllable.BasicEntity.EType.Hero).Cast<IHeroControllable>()
                .GroupBy(hero => hero.EntityTeam)
                .Select(team => new KeyValuePair<Team, int>(team.Key, team.Sum(hero => hero.Score.Kills)))
                .OrderByDescending(team => team.Value).ToList();
            // Example: West 15 and East 12 give West; 12 and 12, or no heroes at all, give
            // Team.None.
            bool tie = kills.Count == 0 || (kills.Count > 1 && kills[0].Value == kills[1].Value);
            ShowWinner(tie ? Team.None : kills[0].Key);
        }
        #endregion "UpdateMethods"

        #region "Utils"
        /// <summary>
        /// The call runs as a coroutine on this component, so it is dropped if the component is
        /// destroyed before the delay ends.
        /// </summary>
        public void StartFunctionAfterTime(Action fun, float time) {
            StartCoroutine(StartFunctionAfterTimeCoroutine(fun, time));
        }

        IEnumerator StartFunctionAfterTimeCoroutine(Action fun, float time) {
            yield return new WaitForSeconds(time);
            fun();
        }
        #endregion "Utils"
    }
}
