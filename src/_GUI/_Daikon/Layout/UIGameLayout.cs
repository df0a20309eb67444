/*
 * Publishes itself as a static instance and exposes HUD part references assigned in the inspector.
 * Other code reaches those parts through this instance instead of searching the scene.
 */
using _GUI._Daikon.HUD;
using Assets._GUI._Daikon.HUD;

namespace _GUI._Daikon.Layout
{
    /// <summary>
    /// The in-game layout: holds the HUD parts the game reaches through GUIManager.GameLayout.
    /// </summary>
    public class UIGameLayout : UILayout
    {
        public static UIGameLayout instance;

        public HUDPlayer HudPlayer;
        public HUDTarget HudTarget;
        public HUDSkills HUDSkills;
        public HUDStats HUDStats;
        public HUDScore HudScore;
        public HUDShop HUDShop;
        public HUDConsumables HudConsumables;
        public HUDOptions HUDOptions;
        public HUDQuickMessage HUDQuickMessage;
        public HUDGameMessage HUDGameMessage;
        public HUDConquest HudConquest;
        public HUDRespawn HudRespawn;
        public HUDSummary HUDSummary;
        public HUDQuitGame HudQuit;
        public ChannelingHUDItem ChannelingHUDItem;
        public BoostQueue BoostQueue;

        protected override void Awake()
        {
            // Set before base.Awake runs, so this instance is already reachable from anything that
            // base.Awake triggers.
            instance = this;
            base.Awake();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Cleared only when it still points here. A layout that has since replaced it keeps
            // its reference even when this one is destroyed after it.
            if (instance == this)
                instance = null;
        }
    }
}
