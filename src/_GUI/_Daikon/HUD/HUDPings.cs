/*
 * Push and retreat ping indicators. Awake gives each of the two GUIPing widgets a type based on
 * the local team and scales both to GUI units. OnPing lights the widget that carries the pinged
 * type for three seconds. While a ping is active, Update keeps both widgets placed at fixed
 * fractions of the screen. A static instance is set in Awake and cleared on destroy.
 */
using Assets._Client;
using Assets._Manager;
using UnityEngine;

namespace _GUI._Daikon.HUD
{
    public class HUDPings : HUDElement
    {
        public static HUDPings instance;

        public GUIPing leftPing;
        public GUIPing rightPing;
        private float pingStartTime;

        private bool isPinged;

        protected override void Awake()
        {
            instance = this;
            // West puts retreat on the left and push on the right; East swaps them. Any other team
            // leaves both types unset.
            if (Singleton<PlayerManager>.instance.LocalHeroTeam == Team.West)
            {
                leftPing.SetType(Team.West, PingType.Retreat);
                rightPing.SetType(Team.West, PingType.Push);
            }
            else if (Singleton<PlayerManager>.instance.LocalHeroTeam == Team.East)
            {
                leftPing.SetType(Team.East, PingType.Push);
                rightPing.SetType(Team.East, PingType.Retreat);
            }
            // The pixel-to-unit ratio rescales the widgets' inspector sizes to match the main
            // layout.
            var ratio = PersistentSingleton<GUIManager>.instance.mainLayout.dfGUIManager.PixelsToUnits();
            leftPing.Trans.localScale = new Vector3(leftPing.Trans.localScale.x * ratio,
                leftPing.Trans.localScale.y * ratio, 1);
            rightPing.Trans.localScale = new Vector3(rightPing.Trans.localScale.x * ratio,
                rightPing.Trans.localScale.y * ratio, 1);
        }

        private void Update()
        {
            if (isPinged)
            {
                // The ping expires three seconds after the last OnPing, and each new ping restarts
                // the timer. The positions below are still written on the frame it expires.
                if (pingStartTime + 3 <= Time.time)
                {
                    isPinged = false;
                    HidePings();
                }
                float screenWidth = PersistentSingleton<GUIManager>.instance.GameLayout.dfGUIManager.GetScreenSize().x;
                float screenHeight = PersistentSingleton<GUIManager>.instance.GameLayout.dfGUIManager.GetScreenSize().y;
                float ratio = PersistentSingleton<GUIManager>.instance.mainLayout.dfGUIManager.PixelsToUnits();
                float realScreenWidth = screenWidth*ratio;
                float realScreenHeight = screenHeight * ratio;
                // Both widgets sit 40% down from the top, at 30% and 70% of the width. On a screen
                // of 1000 x 600 units that is (300, -240) and (700, -240).
                leftPing.Trans.localPosition = new Vector3(realScreenWidth*0.3f, -(realScreenHeight * 0.4f), -0.15f);
                rightPing.Trans.localPosition = new Vector3(realScreenWidth*0.7f, -(realScreenHeight * 0.4f), -0.15f);
            }
        }

        public void OnPing(PingType type)
        {
            isPinged = true;
            pingStartTime = Time.time;
            // Clearing both first leaves only one widget lit at a time.
            HidePings();
            // This mapping matches Awake, so the lit widget is the one carrying the pinged type. A
            // local team other than West or East lights nothing, although the timer still runs.
            if (Singleton<PlayerManager>.instance.LocalHeroTeam == Team.West)
            {
                if (type == PingType.Push)
                {
                    rightPing.IsPinged = true;
                }
                else if (type == PingType.Retreat)
                {
                    leftPing.IsPinged = true;
                }
            }
            else if (Singleton<PlayerManager>.instance.LocalHeroTeam == Team.East)
            {
                if (type == PingType.Push)
                {
                    leftPing.IsPinged = true;
                }
                else if (type == PingType.Retreat)
                {
                    rightPing.IsPinged = true;
                }
                
            }
        }
        
        private void HidePings()
        {
            leftPing.IsPinged = false;
            rightPing.IsPinged = false;
        }

        private void OnDestroy()
        {
            instance = null;
        }
    }
}
