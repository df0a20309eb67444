/*
 * Runs first at startup and makes sure the shared common layout exists before handing control to
 * LoadingMenu. If the layout is missing, it is created and the move to LoadingMenu waits for the
 * layout-created event. If it already exists, as when coming back from a game, the state moves on
 * at once.
 */
using UnityEngine;

public class InitializingState :  GameState
{
    public InitializingState ()
    {
    }

    public override void EnterLogic ()
    {
        base.EnterLogic ();
    }

    public override void ExitLogic ()
    {
        base.ExitLogic ();
    }

    public override void EnterGUI ()
    {
        base.EnterGUI ();

        // Create all layout for all mode
        if (PersistentSingleton<GUIManager>.instance.CommonLayout == null)
        {
            PersistentSingleton<LayoutManager>.instance.CreateCommonLayout(PersistentSingleton<LayoutManager>.instance.CurrentLayoutType);
        }
        else
        {
            // Layout already created
            // Used when going back from game to menu
            GameStateManager.GoToState(GameStateType.LoadingMenu);
        }
    }

    public override void ExitGUI ()
    {
        base.ExitGUI ();

    }

    protected override void RegisterLogicEvents ()
    {

    }

    protected override void UnregisterLogicEvents ()
    {

    }

    protected override void RegisterGUIEvents ()
    {
        // Only the GUI phase listens for layout creation, so the event moves the state on only
        // while this state's GUI is active.
        PersistentSingleton<LayoutManager>.instance.onCommonLayoutCreatedEvent	+= OnCommonLayoutCreated;
    }

    protected override void UnregisterGUIEvents ()
    {
        if (PersistentSingleton<LayoutManager>.instance) {
            PersistentSingleton<LayoutManager>.instance.onCommonLayoutCreatedEvent	-= OnCommonLayoutCreated;
        }
    }

    public void OnCommonLayoutCreated ()
    {
        GameStateManager.GoToState (GameStateType.LoadingMenu);
    }
}
