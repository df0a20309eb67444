/*
 * Shop buttons made of an icon, a highlight sprite and a button. Selecting one disables the button
 * and shows the highlight, and deselecting reverses both. UIShopButtonBundle fills the icon from
 * an equipment item, fits it into a 150-pixel box and reports clicks to the delegate given in
 * Init.
 */
using UnityEngine;
using Assets._OutGame;

namespace Assets._GUI._Daikon.Menu.Shop
{
    public abstract class UIShopButton : MonoBehaviour
    {
        public dfTextureSprite Icon;
        public dfSprite Blood;
        public dfButton Buton;

        public void Select()
        {
            Buton.Disable();
            Blood.IsVisible = true;
        }

        public void Deselect()
        {
            Buton.Enable();
            Blood.IsVisible = false;
        }

        /// <summary>
        /// Click handler signature; the bundle button forwards the click to its delegate.
        /// </summary>
        public abstract void Select(dfControl control, dfMouseEventArgs mouseEvent);
    }

    public class UIShopButtonBundle : UIShopButton
    {
        public EquipmentItem equipmentItem;
        private ShopButtonBundleClicked delegateClicked;
        private int maxItemSize = 150;

        public void Init(EquipmentItem equipmentItem, ShopButtonBundleClicked delegateClicked)
        {
            this.equipmentItem = equipmentItem;
            this.delegateClicked = delegateClicked;

            Icon.Texture = equipmentItem.Texture;

            SetTextureSize();

            Blood.IsVisible = false;
        }

        /// <summary>
        /// Scales the longer side to maxItemSize and keeps the aspect ratio. A 300 by 150 texture
        /// has ratio 2 and becomes 150 by 75, and a 100 by 200 one has ratio 0.5 and becomes 75 by
        /// 150. Without a texture the size is left unchanged.
        /// </summary>
        void SetTextureSize()
        {
            if (Icon.Texture != null)
            {
                float ratio = (float)Icon.Texture.width / (float)Icon.Texture.height;

                if (Icon.Texture.height != Icon.Texture.width)
                {
                    if (Icon.Texture.width > Icon.Texture.height)
                    {
                        Icon.Size = new Vector2(maxItemSize, (float)maxItemSize / ratio);
                    }
                    else
                    {
                        Icon.Size = new Vector2((float)maxItemSize * ratio, maxItemSize);
                    }
                }
                else
                {
                    Icon.Size = new Vector2(maxItemSize, maxItemSize);
                }
            }
        }

        public override void Select(dfControl control, dfMouseEventArgs mouseEvent)
        {
            delegateClicked(this);
        }

        /// <summary>
        /// Hides the base Select and Deselect with the same bodies; which pair runs depends on the
        /// type of the reference used.
        /// </summary>
        public new void Select()
        {
            Buton.Disable();
            Blood.IsVisible = true;
        }

        public new void Deselect()
        {
            Buton.Enable();
            Blood.IsVisible = false;
        }
    }
}
