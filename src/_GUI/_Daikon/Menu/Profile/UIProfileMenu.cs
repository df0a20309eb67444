/*
 * Builds and pages a hero grid for a profile screen. On first Show it creates one list item per
 * available hero from InitDataManager. It adds placeholder tiles when there are fewer heroes than
 * a page holds, and caches the hero list for later shows. HandlefilterChanged decides which items
 * pass the power/range/melee filter, stores that count in VisibleHeroes and shows only the slice
 * for actualPage. The page methods and arrow checks read the same actualPage, maxHeroesOnPage and
 * VisibleHeroes. Clicking an item either opens the character menu for that hero or, for an
 * unavailable hero, offers a popup that leads to the shop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Assets._OutGame;
using _GUI._Daikon.Menu.Champion;

namespace _GUI._Daikon.Menu.Profile
{
    using System.Linq;
    using Core;
    using Popup;

    public class UIProfileMenu : UIMenu
    {
        public float offsetOffset;
        public Action<UICharacterMenu> onCharacterClick;
        public dfScrollPanel CharactersList;
        public GameObject profileCharacterListItem;
        public GameObject profileCharacterListPlaceholder;
        public FilterPanel filterPanel;
        public int VisibleHeroes;
        public UICharacterMenu onCharacterClickMenu;
        public ParticleSystem ambientSparks;
        
        /// <summary>
        /// Tiles created by GetAllHeroes, in hero order; paging indexes into the filtered subset of
        /// this list.
        /// </summary>
        private List<ProfileCharacterListItem> profileCharacterListItems = new List<ProfileCharacterListItem>();
        private List<ProfileCharacterListPlaceholder> profileCharacterListPlaceholders = new List<ProfileCharacterListPlaceholder>();
        public List<string> placeholderChars; 

        /// <summary>
        /// Set in Start and cleared in OnDestroy only while it still points at this menu.
        /// </summary>
        public static UIProfileMenu instance;

        private HeroInitValues[] AllAvailableHeroes;

        /// <summary>
        /// Null until the first Show; once filled, later shows reuse the same tiles instead of
        /// rebuilding them.
        /// </summary>
        private List<Hero> AllHeroes;

        /// <summary>
        /// Remembered on every click so GoToShop can open the shop on that hero after the popup.
        /// </summary>
        private Hero lastSelectedHero;

        public int ColumnsCount;
        public int maxHeroesOnPage;
        /// <summary>
        /// Zero-based page index; the page starts at item actualPage*maxHeroesOnPage of the
        /// filtered list.
        /// </summary>
        public int actualPage;

        public PageChanger PagesChanger;
        public List<dfControl> DisableWhenTurningPage;

        public CameraScreenGrabber screenGrabber;
        public UIProfileMenuSectionNavigation SectionNavigation;

        protected override void Start()
        {
            // Set before base.Start and before any Show, since GetAllHeroes and all the paging
            // math rely on this value.
            maxHeroesOnPage = 12;

            base.Start();

            filterPanel.filterChanged += HandlefilterChanged;

            UIProfileMenu.instance = this;
            // Sparks stay off until Show turns them on.
            ambientSparks.gameObject.SetActive(false);
        }

        protected void OnDestroy()
        {
            if (filterPanel != null)
            {
                filterPanel.filterChanged -= HandlefilterChanged;
            }

            // Another menu may have replaced the static reference; clearing it only when it is
            // this one keeps that other instance registered.
            if (UIProfileMenu.instance == this)
            {
                UIProfileMenu.instance = null;
            }
        }

        private void HandlefilterChanged(bool power, bool range, bool melee)
        {
            List<ProfileCharacterListItem> visibleChars = new List<ProfileCharacterListItem>();

            for (int i = 0; i < profileCharacterListItems.Count; i++)
            {
                ProfileCharacterListItem listItem = profileCharacterListItems[i];
                if (HeroMatchRoles(power, range, melee, listItem))
                {
                    visibleChars.Add(listItem);
                    // Matching items have their glow reset and are collected; the rest are hidden
                    // here, and the page loop below decides which matches become visible.
                    listItem.ResetGlow();
                    continue;
                }

                listItem.Hide();
            }

            // True only when some but not all roles are selected, e.g. power alone gives true,
            // while none or all three give false, since both cases show every hero.
            bool filtered = (!power || !melee || !range) && (power || melee || range);

            if (filtered)
            {
                // Dont allow to show placeholders while filter results
                foreach (ProfileCharacterListPlaceholder placeholder in profileCharacterListPlaceholders)
                {
                    placeholder.Hide();
                }
            }
            else
            {
                foreach (ProfileCharacterListPlaceholder placeholder in profileCharacterListPlaceholders)
                {
                    placeholder.Show();
                }
            }

            VisibleHeroes = visibleChars.Count;
            // Must run after VisibleHeroes is updated: with 12 per page, being on page 2 (start
            // 24) when a filter leaves 10 heroes resets to page 0.
            CheckActualPageIsVisible();
            
            foreach (ProfileCharacterListItem listItem in profileCharacterListItems)
            {
                listItem.Hide();
            }
            // Shows items from actualPage*maxHeroesOnPage up to the next page start or the end of
            // the filtered list; e.g. page 2 with 30 matches shows indices 24 to 29.
            for (int i = actualPage*maxHeroesOnPage; i < (actualPage*maxHeroesOnPage)+maxHeroesOnPage && visibleChars.Count > i; i++)
            {
                visibleChars[i].Show();
            }

            PagesChanger.SetChangePageButtons();

            if (InputManager.InputType == InputType.Pad)
            {
                // Pad navigation links are rebuilt because the set of visible tiles changed.
                SectionNavigation.RefreshAll();
            }
        }

        private bool HeroMatchRoles(bool power, bool range, bool melee, ProfileCharacterListItem character)
        {
            // Roles combine with OR: a hero passes if any selected role applies, and every hero
            // passes when no role is selected.
            if ((power && character.IsHeroUsingPower()) || (range && character.IsHeroRange()) || (melee && character.IsHeroMelee()) || (!power && !range && !melee))
            {
                return true;
            }

            return false;
        }

        public void RefreshNeighbors()
        {
            gameObject.GetComponent<UIProfileMenuSectionNavigation>().RefreshNeighbors();
        }

        public override void Show()
        {
            // Each opening starts at the first page.
            actualPage = 0;
            ambientSparks.gameObject.SetActive(true);

            if (AllHeroes == null)
            {
                GetAllHeroes();
            }

            // Runs on every Show, so availability and glow reflect the current state even when the
            // tiles were built earlier.
            InitCharactersAvailbility();

            filterPanel.UpdateCharacters();
            PagesChanger.SetChangePageButtons();

            base.Show();
        }

        private void InitCharactersAvailbility()
        {
            dfList<dfControl> icons = this.CharactersList.Controls;

            for (int i = 0; i < this.CharactersList.Controls.Count; i++)
            {
                dfControl icon = icons[i];

                ProfileCharacterListItem item = icon.GetComponent<ProfileCharacterListItem>();

                if (item != null)
                {
                    item.UpdateAvailbility();
                    item.ResetGlow();
                }
            }
        }

        private void GetAllHeroes()
        {
            // Removes existing children and tile references before rebuilding from the hero data,
            // keeping only heroes flagged IsAvilable.
            CharactersList.Clear();
            profileCharacterListItems.Clear();

            this.AllHeroes = PersistentSingleton<InitDataManager>.instance.OutGameHeroes.Where(h => h.IsAvilable).ToList();

            for (int i = 0; i < this.AllHeroes.Count; i++)
            {
                Hero hero = AllHeroes[i];

                //Profile
                dfControl icon = this.CharactersList.AddPrefab(this.profileCharacterListItem);
                ProfileCharacterListItem item = icon.GetComponent<ProfileCharacterListItem>();

                this.profileCharacterListItems.Add(item);

                item.Init(hero);
                item.ResetGlow();
                item.characterButton.MouseDown += OnCharacterClick;

                // With a gamepad, the whole tile's Click is routed through OnCharacterParentClick
                // so selecting a tile acts like pressing its character button.
                if (InputManager.InputType == InputType.Pad)
                {
                    dfButton buttonParent = item.GetComponent<dfButton>();
                    buttonParent.Click += OnCharacterParentClick;
                }
            }

            // Fills the rest of a single page with placeholder tiles, capped by the number of
            // placeholderChars; e.g. 9 heroes, 12 per page and 2 names add 2 placeholders.
            if (AllHeroes.Count < maxHeroesOnPage)
            {
                for (int i = 0; i < maxHeroesOnPage - AllHeroes.Count; i++)
                {
                    if (i >= placeholderChars.Count)
                    {
                        break;
                    }

                    dfControl icon = this.CharactersList.AddPrefab(this.profileCharacterListPlaceholder);
                    ProfileCharacterListPlaceholder item = icon.GetComponent<ProfileCharacterListPlaceholder>();

                    this.profileCharacterListPlaceholders.Add(item);

                    item.Init(placeholderChars[i]);
                }
            }

        }

        private void OnCharacterClick(dfControl control, dfMouseEventArgs args)
        {
            // Skips events already consumed; this one is marked used below so another handler does
            // not act on it again.
            if (args.Used)
                return;

            ProfileCharacterListItem item = control.Parent.GetComponent<ProfileCharacterListItem>();
            this.lastSelectedHero = item.OutGameHero;

            if (item.IsAvailable)
            {
                this.onCharacterClickMenu.BringIn(item.OutGameHero);
            }
            else
            {
                // The first popup button has no action; the second opens the shop.
                UIDialog.OnButtonClick[] businesses =
                {
                    null,
                    GoToShop
                };
                UIPopup.instance.Show(UIPopup.PopupType.DO_YOU_WANT_TO_GO_TO_SHOP, businesses, false, false);
            }

            args.Use();
            // The external callback only fires for available heroes, after the character menu was
            // brought in.
            if (onCharacterClick != null && item.IsAvailable)
            {
                onCharacterClick(onCharacterClickMenu);
            }
        }

        private void OnCharacterParentClick(dfControl control, dfMouseEventArgs args)
        {
            // Synthesizes a single left-click on the tile's character button so pad selection goes
            // through the same checks as a mouse click.
            this.OnCharacterClick(control.GetComponent<ProfileCharacterListItem>().characterButton, new dfMouseEventArgs(control.GetComponent<ProfileCharacterListItem>().characterButton, dfMouseButtons.Left, 1, default(Ray), Vector2.zero, 0f));
        }

        private void GoToShop()
        {
            // ForceOpenHero is given lastSelectedHero, the hero from the click that raised the
            // popup.
            UIShopMenu.DontSelectHeroOnStart = true;
            UIMenu shop = PersistentSingleton<GUIManager>.instance.MenuLayout.GetUIMenuItem(UIMenuType.ShopMenu).Menu;
            (shop as UIShopMenu).ForceOpenHero(this.lastSelectedHero);
        }

        public override void Hide()
        {
            base.Hide();
            ambientSparks.gameObject.SetActive(false);
            // Tiles are hidden here; only HandlefilterChanged shows them again.
            this.PagesChanger.Hide();

            foreach (var item in this.profileCharacterListItems)
            {
                item.Hide();
            }
        }

        // Arrows

        public bool IsThereNextPage()
        {
            // True while the next page's first index is below the filtered count; e.g. 30 visible
            // and 12 per page: page 1 gives 24 < 30, true, while page 2 gives 36, false.
            return actualPage*maxHeroesOnPage + maxHeroesOnPage < VisibleHeroes;
        }

        public bool IsTherePreviousPage()
        {
            return actualPage > 0;
        }

        private void CheckActualPageIsVisible()
        {
            // Leaves page 0 unchanged when nothing matches, since 0 >= 0 resets to the same page.
            if (actualPage*maxHeroesOnPage >= VisibleHeroes)
            {
                actualPage = 0;
            }
        }

        public bool PreviousPage(bool force = false)
        {
            if (IsTherePreviousPage())
            {
                // A turn in progress blocks another unless force is passed; the return value tells
                // whether the page changed.
                if (!PagesChanger.IsTurningPage || force)
                {
                    actualPage--;
                    filterPanel.UpdateCharacters();

                    return true;
                }
            }

            return false;
        }

        public bool NextPage(bool force = false)
        {
            if (IsThereNextPage())
            {
                if (!PagesChanger.IsTurningPage || force)
                {
                    actualPage++;
                    // The new page is laid out through the filter panel's refresh rather than
                    // here.
                    filterPanel.UpdateCharacters();
                    
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Locks the listed controls and every button inside each hero tile, e.g. while a page turn
        /// runs; EnableButtons undoes it.
        /// </summary>
        public void DisableButtons()
        {
            foreach (dfControl control in DisableWhenTurningPage)
            {
                control.IsInteractive = false;
            }

            foreach (var item in profileCharacterListItems)
            {
                foreach (dfButton button in item.GetComponentsInChildren<dfButton>())
                {
                    button.IsInteractive = false;
                }
            }
        }

        public void EnableButtons()
        {
            foreach (dfControl control in DisableWhenTurningPage)
            {
                control.IsInteractive = true;
            }

            foreach (var item in profileCharacterListItems)
            {
                foreach (dfButton button in item.GetComponentsInChildren<dfButton>())
                {
                    button.IsInteractive = true;
                    // Invalidate forces the button to redraw with its interactive state restored.
                    button.Invalidate(true);
                }
            }
        }
    }
}
