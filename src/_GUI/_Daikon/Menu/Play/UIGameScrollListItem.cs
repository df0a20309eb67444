/*
 * Fills one row of the room list with a room's name, player count and map name. A click on the row
 * goes to the delegate supplied by the owning menu, along with the room and the row's button.
 */
using _GUI._Daikon.Core;
using UnityEngine;


namespace _GUI._Daikon.Menu.Play
{
    public class UIGameScrollListItem : UIElement
    {
        Assets._Network.Room room;
        dfButton button;
        private OnClickDelegate onClickDelegate;
        private bool dragged = false;

        public dfLabel playerLabel;
        public dfLabel mapLabel;

        #region Initialization

        public void Init(dfButton button, Assets._Network.Room room, OnClickDelegate onClick)
        {
            this.room = room;
            this.button = button;

            // Example: a room named Duel with 3 of 8 players shows "Duel  3/8".
            playerLabel.Text = room.displayName + "  " + room.PlayerCount + "/" + room.MaxPlayers;
            mapLabel.Text = Assets.maps.MapManager.instance.GetMapFromScene(room.mapAsset).mapName;

            onClickDelegate = onClick;

            dragged = false;
        }

        #endregion

        #region Event Handlers
        void OnClick(dfControl sender, dfMouseEventArgs args)
        {
            args.Use();
            // Init must have run first; otherwise the delegate is null.
            onClickDelegate(room, button);
        }

        /// <summary>
        /// A mouse-up counts as a click only if no drag has started since the last mouse-up, so
        /// dragging to scroll the list does not select a room.
        /// </summary>
        void OnMouseUp(dfControl control, dfMouseEventArgs mouseEvent)
        {
            if (!dragged)
            {
                OnClick(control, mouseEvent);
            }
            dragged = false;
        }

        void OnDragStart(dfControl control, dfDragEventArgs dragEvent)
        {
            dragged = true;
        }
        #endregion

        #region Public API

        public override void Initialize()
        {
            base.Initialize();
            button = GetComponent<dfButton>();
        }

        public delegate void OnClickDelegate(Assets._Network.Room room, dfButton button);
        #endregion
    }

}
