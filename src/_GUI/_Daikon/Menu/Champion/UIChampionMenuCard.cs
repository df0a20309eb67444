/*
 * Card that shows a hero portrait with two buy buttons and an eye button. Setup stores the hero
 * values and loads the portrait, UnlockBuyButtons shows both buy buttons and BoughtChampion hides
 * them.
 */
using UnityEngine;

namespace _GUI._Daikon.Menu.Champion
{
    public class UIChampionMenuCard : MonoBehaviour
    {
        public dfButton BuyFreePointsButton;
        public dfButton BuyPremiumPointsButton;
        public dfButton EyeButton;

        public dfTextureSprite PortraitTextureSprite;
        private HeroInitValues _heroValues;
        private bool _blockBuy;

        /// <summary>
        /// Calling Setup again replaces the stored values and the portrait and clears the buy block
        /// flag.
        /// </summary>
        public void Setup(HeroInitValues heroInitVals)
        {
            _blockBuy = false;
            _heroValues = heroInitVals;
            SetupAvatar(GUIManager.GetEntityPortrait(heroInitVals.lobbyDataPackage));
        }

        private void SetupAvatar(Texture2D getEntityPortrait)
        {
            PortraitTextureSprite.Texture = getEntityPortrait;
        }

        public void UnlockBuyButtons()
        {
            BuyFreePointsButton.IsVisible = true;
            BuyPremiumPointsButton.IsVisible = true;
            _blockBuy = false;
        }

        public void BoughtChampion()
        {
            BuyFreePointsButton.IsVisible = false;
            BuyPremiumPointsButton.IsVisible = false;
        }
    }
}
