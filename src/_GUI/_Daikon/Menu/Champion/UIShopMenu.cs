/*
 * Drives the out-game shop: tabbed panels, a scrolling champion list and pooled skin ribbons.
 * Start runs a coroutine that waits for init data, hides the ribbons, hooks the visibility events
 * and hides the menu. Show builds the champion buttons once, applies any forced panel and hero,
 * and refreshes the categories. When a panel becomes visible, it becomes the current panel. It
 * then either starts its own page or shows the current champion's page and ribbons.
 * HandleSelection keeps one champion button current, and PageChangingEnd clears the forced state
 * when a page change ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _GUI._Daikon.Core;
using Assets._GUI._Daikon.Menu.Shop;
using Assets._GUI._Daikon.Menu.Shop.Interfaces;
using Assets._GUI._Daikon.Menu.Shop.MainRibbon;
using Assets._GUI._Daikon.Menu.Shop.Page;
using Assets._GUI._Daikon.Menu.Shop.Page.ItemPreBestia;
using Assets._GUI._Daikon.Menu.Shop.Panel;
using Assets._GUI._Daikon.Menu.Shop.Utilities;
using Assets._Manager;
using Assets._OutGame;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;
using System;

namespace _GUI._Daikon.Menu.Champion
{
	public class UIShopMenu : UIMenu
	{
		public dfPanel BookPanel;
		public dfTabstrip TabStrip;

		/// <summary>
		/// Set as soon as the init coroutine starts, so Start launches it at most once.
		/// </summary>
		bool _isIinited = false;

		int defaultStartTab;

		/// <summary>
		/// Set in Awake and cleared in OnDestroy.
		/// </summary>
		public static UIShopMenu instance;


		#region ShopStack

		/// <summary>
		/// Called with the callback to run when the page turn ends. The menu passes PageChangingEnd
		/// or PageChangingEnded.
		/// </summary>
		public System.Action<Action> PageChanged;
		public event Action PageChangingEnd;

		public dfScrollPanel ChampionScrollPanel;
		public dfControl ChampionsVerticalRibbon;
		public PanelHero CurrentSkinPanel;
		public UIShopButtonChampion CurrentChampionButton;

		#endregion

		#region Bundles

		public dfScrollPanel BundlesScrollPanel;

		#endregion

		public GameObject SkinRibbonPrefab;
		/// <summary>
		/// A ribbon whose control is hidden counts as free. GetRibbon adds a new one when none is
		/// free.
		/// </summary>
		public List<UIShopSkinRibbon> SkinRibbons;
		/// <summary>
		/// Fixed pool: GetHeroRibbon never adds to it.
		/// </summary>
		public List<UIShopSkinRibbon>HeroRibbons;
		public CharacterRotation characterRotation;

		#region PanelsLists

		public List<PanelHero> SkinsPanels;
		public PanelInventory PanelInventory;
		public PanelRestore PanelRestore;
		public PanelReedem PanelReedem;
		/// <summary>
		/// When true, LoadChampions skips auto-selection and SelectChampion ends the change without
		/// turning the page. UIShopMenu_PageChangingEnd resets it.
		/// </summary>
		public static bool DontSelectHeroOnStart;

		#endregion

		public GameObject ChampionButtonPrefab;
		public GameObject BundleButtonPrefab;

		/// <summary>
		/// Makes LoadChampions run only on the first Show.
		/// </summary>
		bool heroesLoaded;
		bool buttonsBundlesLoaded;

		public dfButton HeroesButton;


		protected override void Awake()
		{
			base.Awake();
			instance = this;
		}

		public Action OnCategoryChanged = delegate {};

		/// <summary>
		/// Removes the handlers that AddEvents and Start added to other controls and clears the
		/// static instance.
		/// </summary>
		void OnDestroy()
		{
			DebugConsole.UnRegisterCommand("IAPInit");
			DebugConsole.UnRegisterCommand("IAPFinish");

			if (Control != null)
				Control.IsVisibleChanged -= ShopVisibleChanged;

			foreach (var panelHero in SkinsPanels)
			{
				panelHero.Control.IsVisibleChanged -= ShopSkinsPanelVisibleChanged;
			}

			PanelInventory.Control.IsVisibleChanged -= ShopSkinsPanelVisibleChanged;
			PanelRestore.Control.IsVisibleChanged -= ShopSkinsPanelVisibleChanged;
			PanelReedem.Control.IsVisibleChanged -= ShopSkinsPanelVisibleChanged;

			PageChangingEnd -= UIShopMenu_PageChangingEnd;

			instance = null;
		}

		protected override void Start()
		{
			if(!_isIinited)
				StartCoroutine(Initialzie());

			PageChangingEnd += UIShopMenu_PageChangingEnd;

			
			DebugConsole.RegisterCommand("AddReagents", AddReagents);
			DebugConsole.RegisterCommand("ShowProducts", ShowProducts);
		}

		void UIShopMenu_PageChangingEnd()
		{
			// Runs at the end of each page change, so a forced hero or panel applies only to the
			// navigation that set it.
			DontSelectHeroOnStart = false;
			ForcedHero = null;
			ForcedPanel = null;
		}


		public override void Show()
		{
			base.Show();

			PersistentSingleton<InAppPurchaseManager>.instance.RetryDownloading();

			if (!heroesLoaded)
			{
				LoadChampions();
			}
				
			// ForcedPanel and ForcedHero are used only when both were set before navigating
			// here, as ForceOpenHero and ForceOpenSkin do.
			if (ForcedPanel != null && ForcedHero != null)
			{
				// The forced panel becomes current and shows the forced hero before the matching
				// button is marked as current.
				CurrentSkinPanel = ForcedPanel;
				CurrentSkinPanel.ShowPageAndRibbons(ForcedHero);
				// Matches by entity name. FirstOrDefault gives null when the forced hero has no
				// button, for example when the hero is unavailable.
				var button = ChampionScrollPanel.GetComponentsInChildren<UIShopButtonChampion>().FirstOrDefault(a => a.hero.GetEntityName() == ForcedHero.GetEntityName());
				if (button != null)
					HandleSelection(button);
			}

			ChampionScrollPanel.Parent.Show();

			// Hiding and re-showing the list, then firing OnCategoryChanged, refreshes the
			// categories. It also marks them as initialized, so later panel switches fire the
			// event again.
			TempHackForList();

			// With selection suppressed, no page turn will end, so the change is ended here to
			// reset the flag.
			if (DontSelectHeroOnStart)
				PageChangingEnd();
		}

		public void TempHackForList()
		{
			ChampionScrollPanel.Parent.Hide();
			ChampionScrollPanel.Parent.Show();

			OnCategoryChanged();

			_categoriesInited = true;
		}

		/// <summary>
		/// Clears the current and forced panels so the next Show starts fresh, and turns off the
		/// preview camera.
		/// </summary>
		public override void Hide()
		{
			base.Hide();
			_categoriesInited = false;
			CurrentSkinPanel = null;
			ForcedPanel = null;
			ForcedHero = null;
			OutGameCharacterPreview.instance.DisableCamera(true);
		}

		bool _categoriesInited;

		IEnumerator Initialzie()
		{
			_isIinited = true;
			// Checks at each end of frame until the init data manager exists and has its data
			// loaded. Only then are the ribbons hidden, the events hooked and the menu hidden.
			while (PersistentSingleton<InitDataManager>.instance == null || !PersistentSingleton<InitDataManager>.instance.DataLoaded)
			{
				yield return new WaitForEndOfFrame();
			}

			HideRibbons();
			AddEvents();
			Hide();
		}

		/// <summary>
		/// OnDestroy removes each of these handlers again.
		/// </summary>
		void AddEvents()
		{
			Control.IsVisibleChanged += ShopVisibleChanged;

			foreach (var panelHero in SkinsPanels)
			{
				panelHero.Control.IsVisibleChanged += ShopSkinsPanelVisibleChanged;
			}

			PanelInventory.Control.IsVisibleChanged += ShopSkinsPanelVisibleChanged;
			PanelRestore.Control.IsVisibleChanged += ShopSkinsPanelVisibleChanged;
			PanelReedem.Control.IsVisibleChanged += ShopSkinsPanelVisibleChanged;

		}

		void ShopVisibleChanged(dfControl control, bool value)
		{
			// When the shop hides, the preview skin is removed and the current panel's page and
			// ribbons are hidden.
			if (!value)
			{
				OutGameCharacterPreview.instance.RemoveSkin();
				if (CurrentSkinPanel != null)
					CurrentSkinPanel.HidePageAndRibbons();
			}
		}

		void BundlesVisibleChanged(dfControl control, bool value)
		{
			// When bundles show, the champion panel and list give way to the bundle list.
			if (value)
			{
				OutGameCharacterPreview.instance.RemoveSkin();
				if (CurrentSkinPanel != null)
				{
					CurrentSkinPanel.HidePageAndRibbons();
					CurrentSkinPanel = null;
					ChampionScrollPanel.Parent.Hide();
				}

				#region Bundles
				BundlesScrollPanel.Parent.Show();
				#endregion
			}
		}

		PanelHero ForcedPanel;
		Hero ForcedHero;
		
		void ShopSkinsPanelVisibleChanged(dfControl control, bool value)
		{
			if (value)
			{
				// While a panel is forced, visibility changes from every other panel are ignored.
				if(ForcedPanel == null || control.GetComponentInChildren<PanelHero>() == ForcedPanel)
				{
					ChampionScrollPanel.Parent.Show();

					if (CurrentSkinPanel != null)
					{
						// The old panel's page is hidden first, so only one panel shows its
						// ribbons.
						CurrentSkinPanel.HidePageAndRibbons();
					}

					CurrentSkinPanel = control.GetComponent<PanelHero>();

					// Inventory, restore and redeem panels each turn the page, call
					// DisableCamera(false) and hide the champion ribbon. The first two also init
					// their page.
					if (control.gameObject.GetComponentInChildren<PageBuyInventory>() != null)
					{
						if (PageChanged != null)
							PageChanged(PageChangingEnd);
						control.gameObject.GetComponentInChildren<PageBuyInventory>().Init();

						OutGameCharacterPreview.instance.DisableCamera(false);

						ChampionsVerticalRibbon.Hide();
					}
					else if (control.gameObject.GetComponentInChildren<PageBuyRestore>() != null)
					{
						if (PageChanged != null)
							PageChanged(PageChangingEnd);
						control.gameObject.GetComponentInChildren<PageBuyRestore>().Init();

						OutGameCharacterPreview.instance.DisableCamera(false);

						ChampionsVerticalRibbon.Hide();
					}
					else if (control.gameObject.GetComponentInChildren<PageReedemCode>() != null)
					{
						if(PageChanged != null)
							PageChanged(PageChangingEnd);

						OutGameCharacterPreview.instance.DisableCamera(false);

						ChampionsVerticalRibbon.Hide();
					}
					else
					{
						// Hero panels show the champion ribbon and the current champion's page.
						// The category event fires only if TempHackForList has run since the last
						// Hide.
						ChampionsVerticalRibbon.Show();

						if (CurrentChampionButton != null)
							CurrentSkinPanel.ShowPageAndRibbons(CurrentChampionButton.hero);
						if (_categoriesInited)
						{
							OnCategoryChanged();
						}
					}
				}



			}
		}

		void LoadChampions()
		{
			heroesLoaded = true;
			// Only available heroes get a button. The loop index becomes the button's scroll
			// index.
			List<Hero> heroes = PersistentSingleton<InitDataManager>.instance.OutGameHeroes.Where(h => h.IsAvilable).ToList();

			for (int i = 0; i < heroes.Count; i++)
			{
				var heroControl = ChampionScrollPanel.AddPrefab(ChampionButtonPrefab);
				heroControl.gameObject.name = heroes[i].GetEntityName();
				var heroItem = heroControl.GetComponent<UIShopButtonChampion>();
				heroItem.Init(heroes[i], ChampionButtonSelected, this, CharacterButtonsSection, i);
				if (!DontSelectHeroOnStart)
				{
					// Each call makes that button current. With three heroes, buttons 0, 1 and 2
					// are selected in turn and button 2 stays current.
					ChampionButtonSelected(heroItem);
				}
			}

			// The parent is laid out before the panel so that the new buttons get their positions.
			ChampionScrollPanel.Parent.PerformLayout();
			ChampionScrollPanel.PerformLayout();

			DebugConsole.RegisterCommand("IAPInit", IAPInit);
			DebugConsole.RegisterCommand("IAPFinish", FinishTransaction);
		}

		/// <summary>
		/// Debug command. args[0] is the command name and args[1] the amount, so "AddReagents 500"
		/// sends 500. Any other argument count returns a hint.
		/// </summary>
		static object AddReagents(string[] args)
		{
			if (args.Length == 2)
			{
				PersistentSingleton<ServiceManager>.instance.Test_AddReagents(Convert.ToInt32(args[1]), delegate(object a, Galmetec.ServerEngine.Client.Threading.AsyncTask t)
				{
					Debug.Log("Reagents added: " + (bool)a);
					ServiceManager.OutGameUserProfile.RefreshReagents();
				});
				return "Send!";
			}
			return "You need to write 1 parameter!";
		}

		object ShowProducts(string[] args)
		{
			foreach (var product in PersistentSingleton<InAppPurchaseManager>.instance.DownloadedProducts)
			{
				Debug.Log(product);
			}
			return "END OF PRODUCTS. Total - " + PersistentSingleton<InAppPurchaseManager>.instance.DownloadedProducts.Count;
		}

		void BuyForReagentsCallback(object obj)
		{
			// A null result means the purchase failed. Otherwise the result is cast to a server
			// Item.
			if (obj == null)
			{
				Debug.LogError("Error when purchasing item!");
				return;
			}
			var item = (Galmetec.ServerEngine.Client.Model.Item)obj;
			Debug.Log("Purchased - " + item.ItemName);
		}

		/// <summary>
		/// Sets the forced ownership panel and hero before navigating, so Show opens that hero. The
		/// strip is re-shown, and focus goes to tab 1 to match SelectHeroStrip.
		/// </summary>
		public void ForceOpenHero(Hero hero)
		{
			ForcedPanel = GetComponentInChildren<PanelHeroOwnership>();
			ForcedHero = hero;
			SelectHeroStrip();
			UIMenuManager.GoToMenu(UIMenuType.ShopMenu);
			TabStrip.Hide();
			TabStrip.Show();
			dfGUIManager.SetFocus(TabStrip.Controls[1]);
		}

		/// <summary>
		/// Like ForceOpenHero, but for the armors panel and tab 2.
		/// </summary>
		public void ForceOpenSkin(Hero hero, string skinName)
		{
			ForcedPanel = GetComponentInChildren<PanelHeroArmors>();
			ForcedHero = hero;
			SelectSkinStrip();
			UIMenuManager.GoToMenu(UIMenuType.ShopMenu);
			TabStrip.Hide();
			TabStrip.Show();
			dfGUIManager.SetFocus(TabStrip.Controls[2]);
		}

		public void SelectHeroStrip()
		{
			TabStrip.SelectedIndex = 1;
		}

		public void SelectSkinStrip()
		{
			TabStrip.SelectedIndex = 2;
		}

		object IAPInit(string[] args)
		{
			IAP.init("com.example.twba");
			return null;
		}

		object FinishTransaction(string[] args)
		{
			return "how to finish on adnroid!?";
		}

		/// <summary>
		/// A second click on the current button does nothing. Otherwise the preview rotation resets
		/// and the current panel shows the new hero.
		/// </summary>
		public void ChampionButtonSelected(UIShopButtonChampion championButton)
		{
			if (HandleSelection(championButton))
			{
				return;
			}

			OutGameCharacterPreview.instance.ResetRotation();
			CurrentSkinPanel.ShowPageAndRibbons(CurrentChampionButton.hero);
		}

		/// <summary>
		/// Selects the first button whose HeroDefId matches. It then either turns the page, ending
		/// with PageChangingEnded, or ends the change at once.
		/// </summary>
		public void SelectChampion(Hero hero, bool turnPage = true)
		{
			for (int i = 0; i < ChampionScrollPanel.Controls.Count; i++)
			{
				var control = ChampionScrollPanel.Controls[i];
				var heroButton = control.GetComponent<UIShopButtonChampion>();
				if (heroButton != null && heroButton.hero.HeroDefId == hero.HeroDefId)
				{
					ChampionButtonSelected(heroButton);
					break;
				}
			}
			if (turnPage && !DontSelectHeroOnStart)
				PageChanged(new System.Action(PageChangingEnded));
			else
				PageChangingEnd();
		}

		/// <summary>
		/// Returns true only if the button is already current. CurrentChampionButton is assigned
		/// before Select runs, because with a pad Select calls back into SelectChampion. That
		/// re-entry then sees this button as current and stops.
		/// </summary>
		bool HandleSelection(UIShopButtonChampion championButton)
		{
			if (CurrentChampionButton == championButton)
			{
				return true;
			}
			
			if (CurrentChampionButton != null)
			{
				// Deselecting the old button enables its avatar again under mouse input.
				CurrentChampionButton.Deselect();
			}
			CurrentChampionButton = championButton;
			CurrentChampionButton.Select();
			return false;
		}
		#region Bundles

		/// <summary>
		/// Creates one bundle button per out-game inventory item, the first time only.
		/// </summary>
		void LoadBundlesButtons()
		{
			if (!buttonsBundlesLoaded)
			{
				buttonsBundlesLoaded = true;
				var bundles = PersistentSingleton<InitDataManager>.instance.OutGameInventoryItems;
				foreach (var item in bundles)
				{
					var bundleItem = BundlesScrollPanel.AddPrefab(BundleButtonPrefab);
					var championButton = bundleItem.GetComponent<UIShopButtonBundle>();
					championButton.Init(item, BundleButtonSelected);
				}
			}
		}

		public void BundleButtonSelected(UIShopButtonBundle bundleButton)
		{
			if (HandleSelection(bundleButton))
			{
				return;
			}
			OutGameCharacterPreview.instance.ResetRotation();
		}

		/// <summary>
		/// Only reports whether the bundle button is already current. It never changes the
		/// selection.
		/// </summary>
		bool HandleSelection(UIShopButtonBundle bundleButton)
		{
			if (CurrentChampionButton == bundleButton)
			{
				return true;
			}
			
			return false;
		}
		#endregion

		#region Ribbons
		public UIShopSkinRibbon GetRibbon()
		{
			// The first hidden ribbon is reused. PoolRibbon hands a ribbon back by hiding it.
			var freeRibbon = SkinRibbons.FirstOrDefault(a => !a.Control.IsVisible);
			if (freeRibbon == null)
			{
				freeRibbon = ((GameObject)Instantiate(SkinRibbonPrefab)).GetComponent<UIShopSkinRibbon>();
				SkinRibbons.Add(freeRibbon);
			}
			return freeRibbon;
		}
		public UIShopSkinRibbon GetHeroRibbon()
		{
			var freeRibbon = HeroRibbons.FirstOrDefault(a => !a.Control.IsVisible);
			if (freeRibbon == null)
			{
				// When every hero ribbon is visible, this logs an error and returns null.
				Debug.LogError("No enought Ribbons!");
			}
			return freeRibbon;
		}
		public void PoolRibbon(UIShopSkinRibbon ribbon)
		{
			ribbon.Control.Hide();
		}
		void HideRibbons()
		{
			foreach (var ribbon in SkinRibbons)
			{
				ribbon.Control.Hide();
			}
		}
		#endregion

		#region OutGame Shop
		public PageBuyInventory ShopPageInventoryExpander;

		public UIShopSection CharacterButtonsSection; 

		#endregion

		/// <summary>
		/// Method form of PageChangingEnd so it can be passed to PageChanged as a callback.
		/// </summary>
		public void PageChangingEnded()
		{
			PageChangingEnd();
		}
	}
}
