/*
 * Game state shown when a match ends. On logic entry, the multiplayer game master publishes the
 * AFTERGAME room state. On GUI entry, it plays a victory or defeat cue and shows the score HUD.
 * Leaving the GUI hides the popup.
 */
using Assets._Manager;
using Assets.game;
using MatchmakingClient;
using UnityEngine;
using Assets._Client;
using _GUI._Daikon.MobileInput;
using _GUI._Daikon.Popup;
using QuickgameData;

public class AfterGameState : GameState
{
    public override void EnterLogic()
    {
        base.EnterLogic();
        // Only the game master of a multiplayer room writes the shared room property;
        // single-player sessions skip it.
        if (NetworkManager.instance.isMultiplayer && NetworkManager.IsGameMaster)
            NetworkManager.instance.SetRoomProperty(RoomState.AFTERGAME, "RoomState");
    }

    public override void ExitLogic()
    {
        base.ExitLogic();
    }

    public override void EnterGUI()
    {
        base.EnterGUI();
        // No cue plays when Winner is Team.None and differs from the local hero team.
        if (PlayerManager.instance.LocalHeroTeam == GameManager.instance.Winner)
            AudioManager.instance.PlayGUI(GUIAudioEventCode.GAME_VICTORY);
        else if (GameManager.instance.Winner != Team.None)
            AudioManager.instance.PlayGUI(GUIAudioEventCode.GAME_DEFEAT);

        GUIManager.instance.GameLayout.HudScore.Show();
    }

    public override void ExitGUI()
    {
        base.ExitGUI();
        UIPopup.instance.Hide();
    }

    protected override void RegisterLogicEvents()
    {
    }

    protected override void UnregisterLogicEvents()
    {
    }

    protected override void RegisterGUIEvents()
    {
    }

    protected override void UnregisterGUIEvents()
    {
    }
}
