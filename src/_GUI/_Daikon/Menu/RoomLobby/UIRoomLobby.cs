using System.Collections.Generic;
using System.Linq;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu.Champion;
using UnityEngine;

namespace _GUI._Daikon.Menu.RoomLobby
{
    /// <summary>
    /// The room lobby menu: the champion cards to pick from and the ready and start buttons.
    /// Show lays out a card for each hero used in the game; clicking a card chooses that hero for
    /// the local player. Start loads the game on the client that runs it (the local one in a solo
    /// game); ready marks the local player ready in a room.
    /// </summary>
    public class UIRoomLobby : UIMenu
    {
        public static UIRoomLobby instance;

        public List<UIChampionMenuCard> ChampionCards = new List<UIChampionMenuCard>();
        public dfControl ChampionCardsScrollList;
        public dfButton readyButton;
        public dfButton startButton;
        public dfLabel selectedHeroLabel;
        public UIChampionMenuCard ChampionCardPrefab;

        private readonly List<HeroInitValues> cardHeroes = new List<HeroInitValues>();

        protected override void Awake()
        {
            base.Awake();
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        public override void Show()
        {
            base.Show();
            // Online the room gives the local player's slot and team; in a solo game the lobby
            // takes the default ones.
            if (!Singleton<NetworkManager>.instance.isMultiplayer && RoomLobbyLogic.instance != null)
            {
                RoomLobbyLogic.ChooseSlotAndTeam(RoomLobbyLogic.GetDefaultSlot(false), RoomLobbyLogic.GetDefaultTeam(false));
            }
            RefreshCards();
            RefreshButtons();
            RefreshSelectedHero();
        }

        private void RefreshCards()
        {
            foreach (UIChampionMenuCard card in ChampionCards)
            {
                if (card != null)
                {
                    card.GetComponent<dfControl>().Click -= OnChampionCardClick;
                }
            }
            ChampionCards.Clear();
            cardHeroes.Clear();
            ChampionCardsScrollList.Clear();

            foreach (HeroInitValues hero in PersistentSingleton<InitDataManager>.instance.GetAviableHeroes().Where(h => h.isUsedInGame))
            {
                dfControl cardControl = ChampionCardsScrollList.AddPrefab(ChampionCardPrefab.gameObject);
                cardControl.name = hero.codeName;
                UIChampionMenuCard card = cardControl.GetComponent<UIChampionMenuCard>();
                card.Setup(hero);
                cardControl.Click += OnChampionCardClick;
                ChampionCards.Add(card);
                cardHeroes.Add(hero);
            }
        }

        private void RefreshButtons()
        {
            bool multiplayer = Singleton<NetworkManager>.instance.isMultiplayer;
            startButton.IsVisible = NetworkManager.IsGameMaster && !multiplayer;
            readyButton.IsVisible = multiplayer;
        }

        private void RefreshSelectedHero()
        {
            HeroInitValues hero = cardHeroes.FirstOrDefault(h => h.entityName == Singleton<NetworkManager>.instance.LocalPlayer.CharacterName);
            selectedHeroLabel.Text = hero != null ? hero.entityName : string.Empty;
        }

        private void OnChampionCardClick(dfControl control, dfMouseEventArgs args)
        {
            int index = ChampionCards.FindIndex(card => card != null && card.gameObject == control.gameObject);
            if (index < 0 || RoomLobbyLogic.instance == null || RoomLobbyLogic.instance.IsGameStarted)
                return;

            RoomLobbyLogic.ChooseCharacter(cardHeroes[index].entityName);
            RefreshSelectedHero();
        }

        public void OnStartClick()
        {
            if (RoomLobbyLogic.instance == null || RoomLobbyLogic.instance.IsGameStarted)
                return;

            RoomLobbyLogic.instance.StartLoadGame();
        }

        public void OnReadyClick()
        {
            if (RoomLobbyLogic.instance == null || RoomLobbyLogic.instance.IsGameStarted)
                return;

            Singleton<NetworkManager>.instance.IsPlayerReady = true;
            readyButton.Disable();
        }
    }
}
