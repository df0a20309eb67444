using System.Collections.Generic;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu.Champion;

namespace _GUI._Daikon.Menu.RoomLobby
{
    /// <summary>
    /// The room lobby menu: the champion cards to pick from and the ready and start buttons.
    /// </summary>
    public class UIRoomLobby : UIMenu
    {
        public static UIRoomLobby instance;

        public List<UIChampionMenuCard> ChampionCards = new List<UIChampionMenuCard>();
        public dfControl ChampionCardsScrollList;
        public dfButton readyButton;
        public dfButton startButton;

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
    }
}
