/*
 * Names the menus of the main GUI, from login through the match summary.
 */
namespace _GUI._Daikon.Core
{
    public enum UIMenuType
    {
        Login,
        MainMenu,
        PlayMenu,
        PracticeMenu,
        COOPMenu,
        ShopMenu,
        Friends,
        RoomLobby,
        MatchSummary
    }
}
