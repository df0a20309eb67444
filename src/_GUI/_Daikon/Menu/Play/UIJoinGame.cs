/*
 * Lists joinable rooms from the network manager, lets the player pick one, and joins it through
 * the Join button. While the menu is visible, Update rebuilds the list about once a second and
 * enables Join only while a room is selected. Each rebuild destroys the old rows and creates one
 * row per room. Row clicks go to onRoomListItemClick, which owns the selection state in
 * currentRoom and currentRoomButton. SpectatorMode chooses between the running-games collection
 * and the lobby collection.
 */
using System.Collections.Generic;
using _GUI._Daikon.Core;
using Assets._Network;
using Assets._Network.Actions;
using Assets._Debug;
using UnityEngine;

namespace _GUI._Daikon.Menu.Play
{
    public class UIJoinGame : UIMenu
    {

        #region Variables

        public dfScrollPanel roomsList;
        public GameObject gameListItemPrefab;
        public dfButton joinButton;

        public dfLabel labelNoRooms;
        public dfLabel labelRefreshing;

        private const float upInterval = 1f; // on room list refresh
        private float lastUpdateTime = 0;

        private Room currentRoom;
        private dfButton currentRoomButton;

        #endregion

        #region Organizers

        public bool SpectatorMode
        {
            get
            { return NetworkManager.instance.Spectator; }
            set
            {
                // Changing the mode rebuilds the list at once, so rows from the other collection
                // do not stay up until the next timed refresh.
                NetworkManager.instance.Spectator = value;
                LoadAvailableGames();
            }
        }
        #endregion

        #region Initialization

        public override void Initialize()
        {
            base.Initialize();
            labelNoRooms.IsVisible = false;
            labelRefreshing.IsVisible = true;
        }

        #endregion

        #region Event Handlers 

        public void OnJoinClick(dfControl control, dfMouseEventArgs mouseEvent)
        {
            // Does nothing until a room is selected. Otherwise it moves to the connecting state
            // and joins by the room's idName.
            if (currentRoom == null)
                return;

            GameStateManager.GoToState(GameStateType.ConnectingRoom, false);
            NetworkManager.instance.JoinRoom(currentRoom.idName);
        }
        #endregion

        #region Native Callback Methods

        void Update()
        {
            // A hidden menu neither polls for rooms nor changes the Join button.
            if (!IsVisible)
                return;

            // Example: with lastUpdateTime at 10, the next rebuild happens once Time.time passes
            // 11.
            if (lastUpdateTime + upInterval < Time.time)
            {
                LoadAvailableGames();
            }

            // The Join button follows currentRoom every frame, so an empty list leaves Join
            // disabled.
            if (currentRoom != null && !(joinButton.IsEnabled))
            {
                joinButton.Enable();
            }

            if (currentRoom == null && joinButton.IsEnabled)
            {
                joinButton.Disable();
            }
        }

        #endregion

        #region Public API

        public void LoadAvailableGames()
        {

            // This also covers calls from SpectatorMode while the menu is hidden.
            if (!IsVisible)
                return;

            Clear(roomsList);

            bool first = true;
            // Every rebuild keeps the previously selected room if it is still listed, otherwise
            // it selects the first room.
            Room previousRoom = currentRoom;
            currentRoom = null;

            List<Room> rooms = (NetworkManager.instance.Spectator) ? NetworkManager.instance.GetRoomGamesCollection() : NetworkManager.instance.GetRoomLobbyCollection();

            foreach (var room in rooms)
            {
                dfButton control = (dfButton)roomsList.AddPrefab(gameListItemPrefab);
                UIGameScrollListItem component = control.GetComponent<UIGameScrollListItem>();
                component.Init(control, room, onRoomListItemClick);

                if (first)
                {
                    // The first room is selected by default and hides the empty-list label. A
                    // later match on idName then moves the selection to the previously selected
                    // room.
                    onRoomListItemClick(room, control);
                    first = false;
                    labelNoRooms.IsVisible = false;
                }

                if (previousRoom != null && Equals(room.idName, previousRoom.idName))
                    onRoomListItemClick(room, control);
            }

            // No rows means no selection, so the empty-list label is shown.
            if (currentRoom == null)
                labelNoRooms.IsVisible = true;

            if (labelRefreshing.IsVisible)
                labelRefreshing.IsVisible = false;

            // Restarts the one-second timer, so a rebuild triggered from SpectatorMode also delays
            // the next timed one.
            lastUpdateTime = Time.time;
        }

        /// <summary>
        /// The selected row's button is disabled to mark the selection, and the previously selected
        /// button is enabled again. If the same button is chosen twice, it ends up disabled.
        /// </summary>
        private void onRoomListItemClick(Room room, dfButton button)
        {
            if (currentRoomButton != null)
                currentRoomButton.Enable();

            currentRoomButton = button;
            button.Focus();
            button.Disable();

            currentRoom = room;
        }

        private void Clear(dfScrollPanel list)
        {
            // Always removes index 0, so no child is skipped as the collection shrinks. Each child
            // is destroyed immediately, so old rows are gone before new ones are added in the same
            // call.
            while (list.Controls.Count > 0)
            {
                var child = list.Controls[0];
                list.RemoveControl(child);
                DestroyImmediate(child.gameObject);
            }
        }
        #endregion
    }
}
