using System;

namespace _GUI._Daikon.HUD
{
    /// <summary>
    /// The in-game shop window. LockCamera tells whether the camera is locked on the hero.
    /// </summary>
    public class HUDShop : HUDElement
    {
        public static bool LockCamera = true;

        public event Action onShowShow;

        public dfTextureSprite tutorialShopSupport;

        public override void Show()
        {
            base.Show();

            if (onShowShow != null)
                onShowShow();
        }
    }
}
