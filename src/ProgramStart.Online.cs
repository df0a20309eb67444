using System.Linq;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu.Play;
using UnityEngine;

/// <summary>
/// Online play's part of the program's start: the host started with "headless" runs the program
/// as the headless master, a component of the main scene that reads the host's arguments; the
/// play menu's buttons to the custom rooms' menus.
/// </summary>
public static partial class ProgramStart
{
    /// <summary>Set by the host when its arguments begin with "headless".</summary>
    public static bool Headless;

    static void HeadlessMaster()
    {
        if (Headless)
            new GameObject("HeadlessMasterClient").AddComponent<HeadlessMasterClient>();
    }

    /// <summary>
    /// The play menu's buttons that bring in the menus creating and joining a custom room, online
    /// buttons as PvP and co-op are.
    /// </summary>
    static void CustomRoomButtons(UIPlayMenu playMenu, UICreateGame createGame, UIJoinGame joinGame)
    {
        playMenu.buttonsOnline = playMenu.buttonsOnline.Concat(new[]
        {
            MenuButton<UIMenuButton>(playMenu.gameObject, "CreateGameButton", createGame),
            MenuButton<UIMenuButton>(playMenu.gameObject, "JoinGameButton", joinGame),
        }).ToArray();
    }
}
