namespace _GUI._Daikon.Menu.RoomLobby
{
    /// <summary>
    /// Back navigation of the room lobby. BackToPlayMenu is set when the player goes back from the
    /// lobby, so the main menu returns to the play menu and keeps its navigation.
    /// </summary>
    public class UIRoomLobbyNavigation : UIMenuNavigation
    {
        public static bool BackToPlayMenu;

        public override void GoBack()
        {
            BackToPlayMenu = true;
            base.GoBack();
        }
    }
}
