/*
 * Match header showing the clock and either team scores or, in capture-the-flag, team tickets.
 * Setup runs on the game manager's start event: labels are reset to zero, then capture-the-flag
 * subscribes to the TicketCaptureQuest drop events while other modes subscribe to the entity
 * manager's death and score callbacks. West counts fill the blue labels and East counts the red
 * ones, and a local hero on East flips the background. OnDestroy removes each subscription made.
 */
using System;
using System.Collections;
using System.Linq;
using _GUI._Daikon.Popup;
using Assets._Client;
using Assets._Manager;
using UnityEngine;

namespace _GUI._Daikon.HUD
{
    public class HUDResults : HUDElement
    {
        public static HUDResults instance;
        public event Action OnRedTeamTicketDrop;
        public event Action OnBlueTeamTicketDrop;

        public dfSprite BackgroundSprite;
        public dfTextureSprite TutorialBackgroundSprite;
        public dfLabel labelScoreTeamRed;
        public dfLabel labelScoreTeamBlue;
        public dfLabel timeSpriteText;
        public dfLabel labelTicketsTeamRed;
        public dfLabel labelTicketsTeamBlue;

        /// <summary>
        /// -1 is below any count of zero or more, so the first seeding call writes the label
        /// without firing a drop event.
        /// </summary>
        private int ticketsBlue = -1;
        private int ticketsRed = -1;
        private TicketCaptureQuest quest;

        protected override void Start()
        {
            base.Start();
            Singleton<Assets.game.GameManager>.instance.onGameStartEvent += OnLoadMapFInished;
        }

        private void OnLoadMapFInished()
        {
            GameMode gameMode = InGameSettings.currentInstance.gameMode;
            InitStats();
            if (gameMode == GameMode.CaptureTheFlag)
            {
                // In this mode a TicketCaptureQuest must exist in the scene, because the result is
                // used unchecked.
                quest = FindObjectOfType<TicketCaptureQuest>();
                quest.OnWestTeamTicketDrop += BlueTeamTicketDrop;
                quest.OnEastTeamTicketDrop += RedTeamTicketDrop;
                labelTicketsTeamBlue.gameObject.SetActive(true);
                labelTicketsTeamRed.gameObject.SetActive(true);
                labelScoreTeamBlue.gameObject.SetActive(false);
                labelScoreTeamRed.gameObject.SetActive(false);
                BlueTeamTicketDrop();
                RedTeamTicketDrop();
            }
            else
            {
                labelScoreTeamBlue.gameObject.SetActive(true);
                labelScoreTeamRed.gameObject.SetActive(true);
                labelTicketsTeamBlue.gameObject.SetActive(false);
                labelTicketsTeamRed.gameObject.SetActive(false);
                // Score callbacks are attached from a coroutine that waits a frame at a time until
                // EntityManager exists.
                StartCoroutine(InitCallbacks());
            }
            if (PlayerManager.instance.LocalHero != null && PlayerManager.instance.LocalHeroTeam == Team.East)
            {
                BackgroundSprite.Flip = dfSpriteFlip.FlipHorizontal;
            }
        }
        IEnumerator InitCallbacks()
        {
            while (EntityManager.instance == null)
            {
                yield return new WaitForEndOfFrame();
            }
            Singleton<EntityManager>.instance.NotifyAboutDeathCallback += OnScore;
            Singleton<EntityManager>.instance.ScoreChangeCallback += OnScore;
            yield return null;
        }
        protected void InitStats()
        {
            // OnScore parses these labels back as ints, so they must already hold numbers before
            // any score callback arrives.
            labelScoreTeamRed.Text = "0";
            labelScoreTeamBlue.Text = "0";
            labelTicketsTeamBlue.Text = "0";
            labelTicketsTeamRed.Text = "0";
            timeSpriteText.Text = "00:00";
        }

        private void Update()
        {
            // The clock stays frozen outside the PlayingGame state and in multiplayer while
            // disconnected.
            if (GameStateManager.Current.Type != GameStateType.PlayingGame || PersistentSingleton<GUIManager>.instance.GameLayout == null)
            {
                return;
            }
            if (NetworkManager.IsMultiplayer && !NetworkManager.IsConnected)
            {
                return;
            }
            var time = TimeSpan.FromSeconds(Singleton<Assets.game.GameManager>.instance.GameCurrentGuiTime);
            // Hours fold into minutes, so 3725 s gives "62:05" and 65 s gives "01:05".
            var timeString = string.Format("{0:#00}:{1:D2}", time.Minutes + time.Hours * 60, time.Seconds);
            if (timeSpriteText.Text != timeString)
            {
                timeSpriteText.Text = timeString;
            }
        }
        private void BlueTeamTicketDrop()
        {
            // The label updates when the stored count is below the quest's or the stored red count
            // is positive. The drop event fires only when the stored count is above the new one,
            // for example 10 to 9. Negative counts display as 0.
            if (ticketsBlue < quest.WestTicketsCount || ticketsRed > 0)
            {
                if (ticketsBlue > quest.WestTicketsCount && OnBlueTeamTicketDrop != null)
                {
                    OnBlueTeamTicketDrop();
                }
                ticketsBlue = Math.Max(quest.WestTicketsCount, 0);
                labelTicketsTeamBlue.Text = ticketsBlue.ToString();
            }
        }
        private void RedTeamTicketDrop()
        {
            // Same steps as BlueTeamTicketDrop, using the East count, the red label and
            // OnRedTeamTicketDrop.
            if (ticketsRed < quest.EastTicketsCount || ticketsBlue > 0)
            {
                if (ticketsRed > quest.EastTicketsCount && OnRedTeamTicketDrop != null)
                {
                    OnRedTeamTicketDrop();
                }
                ticketsRed = Math.Max(quest.EastTicketsCount, 0);
                labelTicketsTeamRed.Text = ticketsRed.ToString();
            }
        }
        /// <summary>
        /// Both overloads adapt the entity manager's callback signatures to the parameterless
        /// OnScore.
        /// </summary>
        private void OnScore(Assets._Controllable.BasicEntity.IEntityControllable target, Assets._Controllable.BasicEntity.IAttackerControllable attacker, System.Collections.Generic.IEnumerable<Assets._Controllable.BasicEntity.HitInfo> assisters)
        {
            OnScore();
        }

        private void OnScore(IHeroControllable hero)
        {
            OnScore();
        }

        public void OnScore()
        {
            if (PlayerManager.instance == null)
            {
                return;
            }
            // Scores are refreshed in the player manager first, then each label is rewritten only
            // when its parsed value differs.
            PlayerManager.instance.UpdateScore();
            if (int.Parse(labelScoreTeamRed.Text) != PlayerManager.instance.ScoreEast)
            {
                labelScoreTeamRed.Text = PlayerManager.instance.ScoreEast.ToString();
            }
            if (int.Parse(labelScoreTeamBlue.Text) != PlayerManager.instance.ScoreWest)
            {
                labelScoreTeamBlue.Text = PlayerManager.instance.ScoreWest.ToString();
            }
        }
        
        private void OnDestroy()
        {
            if (quest != null)
            {
                quest.OnWestTeamTicketDrop -= BlueTeamTicketDrop;
                quest.OnEastTeamTicketDrop -= RedTeamTicketDrop;
            }
            if (EntityManager.instance)
            {
                Singleton<EntityManager>.instance.NotifyAboutDeathCallback -= OnScore;
                Singleton<EntityManager>.instance.ScoreChangeCallback -= OnScore;
            }
            if (Singleton<Assets.game.GameManager>.instance)
            {
                Singleton<Assets.game.GameManager>.instance.onGameStartEvent -= OnLoadMapFInished;
            }
            instance = null;
        }
    }
}
