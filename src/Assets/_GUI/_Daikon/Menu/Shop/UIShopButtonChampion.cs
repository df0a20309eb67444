/*
 * Represents one champion button in the shop's scrolling champion list. Init binds the hero, the
 * click callback, the owning menu and section, and the button's list index, and loads the hero's
 * icon. A mouse click calls the callback, and so does a focus change while the pad is the input
 * type. The menu then calls Select and Deselect as the current champion changes.
 */
using _GUI._Daikon.Menu.Champion;
using UnityEngine;
using Assets._Manager;
using Assets._GUI._Daikon.Menu.Shop.Panel;
using Assets._OutGame;

namespace Assets._GUI._Daikon.Menu.Shop
{
	public class UIShopButtonChampion : UIShopButton
	{
		public dfTextureSprite AvatarIcon;
		public Hero hero;
		public dfButton AvatarButon;
		private ShopButtonChampionClicked delegateClicked;

		private dfScrollPanel _scrollPanelParentList; 
		private UIShopMenu _shopMenu;
		private UIShopSection _shopSection;
		/// <summary>
		/// Position in the champion list, set by the menu's load loop and used by MoveToIndex to
		/// scroll to this button.
		/// </summary>
		private int _index;
		private dfPanel _container;

		public void Init(Hero hero, ShopButtonChampionClicked delegateClicked, UIShopMenu shopMenu, UIShopSection shopSection, int index)
		{
			this.hero = hero;
			this.delegateClicked = delegateClicked;
			AvatarIcon.Texture = Singleton<TextureManager>.instance.GetIconForEntity(hero.HeroInitDataValues.codeName);
			this.Blood.IsVisible = false;
			_shopMenu = shopMenu;
			_index = index;
			_scrollPanelParentList = shopMenu.ChampionScrollPanel;
			_shopSection = shopSection;
			_container = gameObject.GetComponent<dfPanel>();
		}

		public override void Select(dfControl control, dfMouseEventArgs mouseEvent)
		{
			if (delegateClicked != null)
			{
				delegateClicked(this);
			}
		}

		public void OnGotFocus(dfControl control, dfFocusEventArgs args)
		{
			if (delegateClicked != null && InputManager.InputType == InputType.Pad)
			{
				delegateClicked(this);
			}
		}

		public void Select()
		{
			if (InputManager.InputType == InputType.Pad)
			{
				_scrollPanelParentList.MoveToIndex(_index);
				_shopMenu.SelectChampion(hero);
				// Giving the icon the highest child index draws it above its siblings, and
				// PerformLayout applies the new order.
				AvatarIcon.zindex = _container.Controls.Count - 1;
				_container.PerformLayout();
			}
			else
			{
				// With mouse input, the chosen button stays disabled until Deselect enables it
				// again.
				AvatarButon.Disable();
			}			
			_shopSection.ChampionChanged(gameObject.GetComponent<dfControl>());
		}

		public void Deselect()
		{
			if (InputManager.InputType != InputType.Pad)
			{
				AvatarButon.Enable();
			}
		}

	}
}
