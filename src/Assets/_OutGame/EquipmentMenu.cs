/*
 * Runs an equipment and inventory screen for one hero. It keeps a grid of occupied cells
 * (gridList) for each inventory page plus one trailing overflow page, and these grids mirror where
 * item widgets sit. It also builds one panel per page under Grids, with a numbered ribbon for each
 * real page. OnItemsRefresh rebuilds pages, grids and widgets from server item lists, and
 * InitWithHeroInitValues adds widgets for the hero's equipped items into their slots. While an
 * item is held, SetCurrentItem and RefreshGrids recompute occupancy without it, and CanPlaceItem
 * tries the default slot, a typed slot, an inventory cell and a page ribbon in that order. Salvage
 * is a request/reply pair: SalvageItem records the widget and hero, and OnSalvageItemRecieve
 * restores the widget or removes the item and adds the returned reagents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Galmetec.ServerEngine.Client.Model;
using Assets._Others.Tools;
using _GUI._Daikon.Menu.Profile;
using Assets._Manager;
using _GUI._Daikon.Popup;
using _GUI._Daikon.Animation.Profile;
using _GUI._Daikon.Menu;
using Galmetec.ServerEngine.Client.Threading;
namespace Assets._OutGame {
    public partial class EquipmentMenu : UICharacterMenuPage {
        /// <summary>
        /// Static handle to the live menu, set in Awake and cleared in OnDestroy, so it is null
        /// whenever no menu object exists.
        /// </summary>
        public static EquipmentMenu instance;
        /// <summary>
        /// Page height in cells; every page grid in gridList is built with this many rows, and
        /// Start divides the Grids height by it to get the pixel height of one cell.
        /// </summary>
        public static uint InventorySlotsVertical = 7;
        /// <summary>
        /// Page width in cells; each grid row holds this many flags. With Grids 400 pixels wide,
        /// Start gives baseWidth = 400 / 8 = 50.
        /// </summary>
        public static uint InventorySlotsHorizontal = 8;
        public static int OverflowPageIndex = 8;

        /// <summary>
        /// Equipment slots are looked up by ItemType with FirstOrDefault, so the first slot of a
        /// type wins. A slot whose type is None is the target used when an equipped widget is
        /// pushed back into the inventory.
        /// </summary>
        public List<EquipmentSlot> Slots;
        public dfControl Grids;
        public GameObject InventoryItemPrefab;
        public GameObject InventoryRibbonPrefab;
        /// <summary>
        /// Set false by SetCurrentItem while an item is held and back to true when it is released
        /// or the menu is shown again.
        /// </summary>
        [HideInInspector]
        public bool CanDrag = true;
        public InventoryItemTooltip InventoryItemTooltip;
        public dfControl HeroViewPanel;
        public dfControl RibbonsContainer;

        public CraftingMenu CraftingMenu;
        public UICharacterMenu CharacterMenu;
        public dfPanel defaultSlot;

        /// <summary>
        /// Drop target for salvage; TrySalvageItem tests whether the dragged widget's screen
        /// rectangle intersects this control's.
        /// </summary>
        public dfControl SalvageRibbon;
        /// <summary>
        /// Shown by OnItemsRefresh when the server reports overflow items, and hidden by
        /// HideOverflowPage once the inventory's overflow list is empty.
        /// </summary>
        public dfControl OverflowRibbon;
        public ParticleSystem SalvageEffect;
        /// <summary>
        /// Visible only with pad input, as decided in Start. Its size also sets the cell step used
        /// by DisplayEmptyInventorySlotHighlight and MoveItem.
        /// </summary>
        public dfControl InventoryEmptySlotHighlight;

        public dfButton GlovesSelectionControl;
        public dfButton BeltSelectionControl;
        public dfButton BootsSelectionControl;
        public dfButton PotionSelectionControl;
        public dfButton BombSelectionControl;
        public dfButton ArmorSelectionControl;
        public dfButton WeaponSelectionControl;
        public dfControl ArmorSlotControl;
        public dfControl WeaponSlotControl;
        public dfButton ViewButtonSelectionControl;

        /// <summary>
        /// Page panels in page order, followed by one overflow panel, so a panel's index equals its
        /// page number and the overflow panel sits at index PagesCount.
        /// </summary>
        private List<dfControl> GridsControls;
        /// <summary>
        /// Index into GridsControls of the visible panel; it equals PagesCount while the overflow
        /// page is shown.
        /// </summary>
        private int currentPage = 0;
        /// <summary>
        /// Item currently held. RefreshGrids leaves its cells free, so it can be dropped back over
        /// its own former area.
        /// </summary>
        private Item currentDraggingItem = null;
        /// <summary>
        /// Cell size in whole pixels (integer division truncates). It is passed to every widget's
        /// Init and multiplies cell coordinates into pixel positions.
        /// </summary>
        private uint baseWidth = 0;
        private uint baseHeight = 0;
        /// <summary>
        /// Raised by every successful placement, equip or salvage; SaveItemsPosition sends
        /// positions only when it is set, and InitWithHeroInitValues resets it.
        /// </summary>
        private bool inventoryChanged = false;
        private string loadedSkinArmor = string.Empty;
        private string loadedSkinWeapon = string.Empty;
        private bool _itemEquipmentBlocked;
        /// <summary>
        /// True from SalvageItem until OnSalvageItemRecieve clears the pending widget, whether the
        /// reply succeeds or fails.
        /// </summary>
        public bool IsCurrentlySalvaging {
            get {
                return _currentlySalvagedItem != null;
            }
        }
        // Представляет собой множество страниц с флагами занятости ячейки
        List<List<List<Boolean>>> gridList;
        // Инвентарь на странице оружейника
        Inventory inventory;
        // Активный герой на странице оружейника
        Hero hero;
        // Список всех предметов инвентаря или героя со странице оружейника
        List<InventoryDragableItem> dragableItems;
        // Родитель для всех перетаскиваемых предметов, позволяет их перетаскивать между страницами
        InventoryCommonDrag dragParentControl;

        public int CurrentPage { get { return currentPage; } }
 
        public Hero CurrentHero { get { return hero; } }
        public bool InventoryChanged { get { return inventoryChanged; } set { inventoryChanged = value; } }

        public bool IsDraggingItem {
            get { return currentDraggingItem != null; }
        }

        public bool IsNotDraggingItem {
            get { return currentDraggingItem == null; }
        }
        /// <summary>
        /// Returns the page panels, not the occupancy flags in gridList.
        /// </summary>
        public List<dfControl> GridList {
            get { return GridsControls; }
        }
        // Помечает, был ли отправлен запрос о получении инвентаря. Запрос был отправлен, но не был обработан
        bool isInventoryInited = false;
        /// <summary>
        /// Runs before any Start, so other components can reach the menu through instance during
        /// their own Start.
        /// </summary>
        void Awake() {
            instance = this;
        }

        /// <summary>
        /// The cell size is computed once, so Grids must already have its final size here. The
        /// static event subscription made below is removed in OnDestroy.
        /// </summary>
        void Start() {
            baseWidth = (uint)(Grids.Size.x / InventorySlotsHorizontal);
            baseHeight = (uint)(Grids.Size.y / InventorySlotsVertical);
            dragableItems = new List<InventoryDragableItem>();

            // This shared parent is handed to every widget's Init so items can be dragged across
            // page panels.
            dragParentControl = FindObjectOfType<InventoryCommonDrag>();

            GridsControls = new List<dfControl>();
            Inventory.OnUserItemsRecieve += OnItemsRefresh;

            // The empty-slot highlight is only useful when cells are chosen with a pad, so it
            // starts hidden for other input types.
            if (InputManager.InputType != InputType.Pad) {
                InventoryEmptySlotHighlight.Hide();
            } else {
                InventoryEmptySlotHighlight.Show();
            }
        }
        /// <summary>
        /// Получение базового перетаскиваемого контрола по номеру страницы.<br/>
        /// Если контрола нет на странице - возвращается null<br/> 
        /// если есть - возвращается первый попавшийся контрол<br/>
        /// второй - если нет ни одного перетаскиваемого контрола. 
        /// </summary>
        /// <returns>Первый попавшийся перетаскиваемый контрол</returns>
        public InventoryDragableItem GetFirstInventoryDragableItemFromPage(int pageNr) {
            // Any index inside gridList is accepted, including the overflow page at index
            // PagesCount; anything else gives null.
            if (pageNr < 0 || pageNr > gridList.Count - 1) {
                return null;
            }
            InventoryDragableItem dragItem = null;
            // Ищем все контролы на странице и ищем первый среди них
            for (int i = 0; i < gridList[pageNr].Count; i++) {
                for (int j = 0; j < gridList[pageNr][i].Count; j++) {
                    if (gridList[pageNr][i][j] == true) {
                        // The grid is indexed [row][column], so the position passed is (column j,
                        // row i).
                        dragItem = GetDragalbeItemByPosition(pageNr, new Vector2(j, i));
                        if (dragItem != null) {
                            return dragItem;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Получение всех таскаемых предметов из инвентаря с заданной страницы
        /// </summary>
        List<InventoryDragableItem> GetInventoryDragableItemsFromPage(int pageNr) {
            // An out-of-range page yields an empty list rather than null, so callers can iterate
            // without a check.
            List<InventoryDragableItem> items = new List<InventoryDragableItem>();
            if (pageNr < 0 || pageNr > gridList.Count - 1) {
                return items;
            }
            // The filter uses each item's PageNo, not gridList, and leaves out equipped widgets.
            return dragableItems.Where(dragableItem => dragableItem.Item.PageNo == pageNr && !dragableItem.IsEquipped).ToList();
        }
        /// <summary>
        /// Ищет перетаскиваемый предмет на заданной странице по позиции.<br/>
        /// ВАЖНО!!! метод для того чтобы зайти в любой предмет, даже если он не в левом верхнем углу предмета.
        /// </summary>
        /// <returns>dragableItem</returns>
        public InventoryDragableItem GetDragalbeItemByPosition(int pageNr, Vector2 pos) {
            // The first widget whose footprint covers pos is returned, so any cell of a multi-cell
            // item finds it. For a 2x2 item at (3,1), the position (4,2) matches.
            List<InventoryDragableItem> items = GetInventoryDragableItemsFromPage(pageNr);
            foreach (InventoryDragableItem dragableItem in items) {
                if (dragableItem != null && dragableItem.IsItemOnPosition(pos) && !dragableItem.IsEquipped) {
                    return dragableItem;
                }
            }
            return null;
        } 
        /// <summary>
        /// Ищем первый попавшийся пердмет справа от стартовой позиции на указанной странице инвентаря
        /// </summary>
        /// <returns>Позиция первого попавшегося перетаскиваемого предмета</returns>
        public Vector2 FirstRightItem(int pageNr, Vector2 startPos) {
            // The result is a cell, not a widget, and (-1,-1) means nothing was found or the page
            // is out of range.
            if (pageNr < 0 || pageNr > gridList.Count - 1) {
                return new Vector2(-1, -1);
            }
            // Each row is scanned from column startPos.x to the right edge, and the starting
            // column is reused on every lower row. From (5,2) the scan covers columns 5 to 7 of
            // rows 2 to 6.
            for (int y = (int)startPos.y; y < gridList[pageNr].Count; y++) {
                for (int x = (int)startPos.x; x < gridList[pageNr][y].Count; x++) {
                    if (gridList[pageNr][y][x] == true) {
                        return new Vector2(x, y);
                    }
                }
            }
            return new Vector2(-1, -1);
        }
        /// <summary>
        /// Ищем первый попавшийся пердмет снизу от стартовой позиции на указанной странице инвентаря
        /// </summary>
        public InventoryDragableItem FirstBottomItem(int pageNr, Vector2 startPos, Vector2 itemSize) {
            // An invalid page or a start outside the page gives a size of (-1,-1) and the method
            // returns null.
            Vector2 pageSize = CheckPositionOnPage(pageNr, startPos);
            if (pageSize.x <= -1 || pageSize.y <= -1) {
                return null;
            }
            InventoryDragableItem dragItem = null;
            // First pass: the scan stays inside the band of columns under the item, from
            // startPos.x for itemSize.x columns, clipped at the page edge, going down from the
            // start row. From start (2,3) with size (2,1), it checks columns 2 and 3 of rows 3 to
            // 6.
            for (int y = (int)startPos.y; y < pageSize.y; y++) {
                for (int x = (int)startPos.x; x < startPos.x + itemSize.x && x < pageSize.x; x++) {
                    if (gridList[pageNr][y][x] == true) {
                        dragItem = GetDragalbeItemByPosition(pageNr, new Vector2(x, y));
                        if (dragItem != null) {
                            return dragItem;
                        }
                    }
                }
            }
            // Second pass, used only if the band held no widget: whole rows from the start row
            // downward, so an item lower down in any column is found.
            for (int y = (int)startPos.y; y < pageSize.y; y++) {
                for (int x = 0; x < pageSize.x; x++) {
                    if (gridList[pageNr][y][x] == true) {
                        dragItem = GetDragalbeItemByPosition(pageNr, new Vector2(x, y));
                        if (dragItem != null) {
                            return dragItem;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Ищем первый попавшийся пердмет слева от стартовой позиции на указанной странице инвентаря
        /// </summary>
        public Vector2 FirstLefItem(int pageNr, Vector2 startPos, Vector2 size) {
            Vector2 pageSize = CheckPositionOnPage(pageNr, startPos);
            if (pageSize.x <= -1 || pageSize.y <= -1) {
                return new Vector2(-1, -1);
            }
            for (int y = Mathf.Max((int)startPos.y - (int)size.y, 0); y >= (int)startPos.y; y--) {
                for (int x = (int)startPos.x; x >= 0; x--) {
                    if (gridList[pageNr][y][x] == true) {
                        return new Vector2(x, y);
                    }
                }
            }

            // Each row is walked from the start column leftwards, and rows go upward from the
            // start row, so the first hit is the nearest occupied cell to the left on the same
            // row, then on the rows above. The start cell itself is included.
            for (int y = (int)startPos.y; y >= 0; y--) {
                for (int x = (int)startPos.x; x >= 0; x--) {
                    if (gridList[pageNr][y][x] == true) {
                        return new Vector2(x, y);
                    }
                }
            }
            return new Vector2(-1, -1);
        }
        /// <summary>
        /// Ищем первый попавшийся пердмет сверху от стартовой позиции на указанной странице инвентаря
        /// </summary>
        public Vector2 FirstTopItem(int pageNr, Vector2 startPos, Vector2 size) {
            // Returns (-1,-1) when the page or start position is invalid or no occupied cell is
            // found.
            Vector2 pageSize = CheckPositionOnPage(pageNr, startPos);
            if (pageSize.x <= -1 || pageSize.y <= -1) {
                return new Vector2(-1, -1);
            }
            // First pass: rows go upward from the start row, and on each row only the columns
            // under the item are checked, from its right edge (clipped to the page) back to
            // startPos.x. Start (2,4) with size (3,1) checks columns 4, 3 and 2 on rows 4 to 0.
            for (int y = (int)startPos.y; y >= 0; y--) {
                for (int x = Mathf.Min((int)startPos.x + (int)size.x - 1, (int)pageSize.x - 1); x >= (int)startPos.x; x--) {
                    if (gridList[pageNr][y][x] == true) {
                        return new Vector2(x, y);
                    }
                }
            }
            // Second pass: the same rows, but every column from the start leftwards, so an item
            // above and to the left is found when the band was empty.
            for (int y = (int)startPos.y; y >= 0; y--) {
                for (int x = (int)startPos.x; x >= 0; x--) {
                    if (gridList[pageNr][y][x] == true) {
                        return new Vector2(x, y);
                    }
                }
            }
            return new Vector2(-1, -1);
        }
        /// <summary>
        /// Debug dump of page 0 only, one line of 0/1 flags per row; gridList must already be
        /// built.
        /// </summary>
        public void PrintGrid() {
            string res = string.Empty;
            Debug.Log("Size for grid: " + gridList[0].Count + " : " + gridList[0][0].Count);
            for (int y = 0; y < gridList[0].Count; y++) {
                for (int x = 0; x < gridList[0][y].Count; x++) {
                    if (gridList[0][y][x]) {
                        res += "1";
                    } else {
                        res += "0";
                    }
                }
                res += "\n";
            }
            Debug.Log(res);

        }
        // Проверя корректность стартовой позиции и выдает размер страницы, на которой лежит предмет
        // если  -1 , -1 значит позиция некорректна
        Vector2 CheckPositionOnPage(int pageNr, Vector2 startPos) {
            // Returns (width, height) of the page in cells, or (-1,-1) for a bad page, an empty
            // page or a start outside the page.
            if (pageNr < 0 || pageNr > gridList.Count - 1) {
                return new Vector2(-1, -1);
            }
            int pageSizeY = gridList[pageNr].Count;
            if (pageSizeY < 1) {
                return new Vector2(-1, -1);
            }
            // The width is read from the last row; OnItemsRefresh builds every row with the same
            // number of cells.
            int pageSizeX = gridList[pageNr][pageSizeY - 1].Count;
            if (startPos.y > pageSizeY - 1 || startPos.x > pageSizeX - 1 || startPos.x < 0 || startPos.y < 0) {
                return new Vector2(-1, -1);
            }
            return new Vector2(pageSizeX, pageSizeY);
        }
        // По идее данный метод использоваться не будет
        void OnUserProfileRecieve(UserProfile userProfile) {
            // Only delegates to InitInventory.
            InitInventory();
        }
        // Метод для инициализации рибера и параметров.
        public void InitInventory() {
            // The inventory reference is taken from the profile once. If the profile's inventory
            // is still null, the flag stays false so a later call retries.
            if (!isInventoryInited) {
                inventory = ServiceManager.OutGameUserProfile.Inventory;
                if (inventory != null) {
                    // The flag is set before OnItemsRefresh runs because OnItemsRefresh calls
                    // InitInventory itself; setting it first makes that inner call return at once.
                    isInventoryInited = true;
                    OnItemsRefresh(inventory.Items, inventory.OverflowItems);
                }
            }
        }
        // Метод для того, чтобы выбросить тултипик при уничтожении его родителя
        public void OnDestroy() {
            // The tooltip is destroyed with the menu, and the static event handler is removed so
            // the event no longer refers to this destroyed object.
            Destroy(InventoryItemTooltip.gameObject);
            if (Inventory.OnUserItemsRecieve != null) {
                Inventory.OnUserItemsRecieve -= OnItemsRefresh;
            }
            instance = null;
        }
        /// <summary>
        /// Переопределение Show метода для того чтобы и убригода показать при открытии меню оружейника
        /// </summary>
        public override void Show() {
            // Shows the hero view and the shared drag parent before the page itself.
            HeroViewPanel.Show();
            dragParentControl.Control.Show();
            CanDrag = true;
            // Resets to the first page before the rebuild, so later page switches start from a
            // panel that exists in the new GridsControls.
            currentPage = 0;
            // Rebuilds from profile data on every opening.
            ForceRefreshInventory(); // первый раз инвентарь генерируется в моменте получения данных инвентаря
                                     // но такое может получиться что при загрузке оружейника данных нет и нет их генерации
                                     // поэтому поверяем наличие данных при каждом открытии меню и заново генерим инвентарь.
            base.Show();
        }
        /// <summary>
        /// Принудительная перегенерация инвентаря 
        /// </summary>
        public void ForceRefreshInventory() {
            // Nothing happens without a profile; otherwise the profile inventory's current Items
            // and OverflowItems are passed in as if just received.
            if (ServiceManager.OutGameUserProfile != null) {
                OnItemsRefresh(ServiceManager.OutGameUserProfile.Inventory.Items, ServiceManager.OutGameUserProfile.Inventory.OverflowItems);
            }
        }
        /// <summary>
        /// Показать перегруженную странь
        /// </summary>
        public void DisplayOverflowPage() {
            // The overflow page index equals PagesCount because its panel is appended after the
            // real pages; SetVisiblePage rejects only indexes above PagesCount.
            SetVisiblePage(ServiceManager.OutGameUserProfile.Inventory.PagesCount);
        }
        /// <summary>
        /// Метод вызывается когда приходят данные с сервера о предметах инвентаря данного героя.
        /// </summary>
        /// <param name="items">Список эквипированных предметов.</param>
        /// <param name="overflowItems">Список предметов которые не поместились в выбранные ячейки (например из-за того, что другая страницы была заполнена в момент когда обэтом был получен ответ с сервера).</param>
        public void OnItemsRefresh(List<Item> items, List<Item> overflowItems) {
           
            // Makes sure inventory is set. On the very first call InitInventory may run a full
            // nested OnItemsRefresh with the profile's lists before this call rebuilds again with
            // the lists it was given.
            InitInventory();
            // The new lists are stored and the pages regenerated from items before inventory.Pages
            // is read by the placement loops below.
            inventory.OverflowItems = overflowItems;
            inventory.Items = items;
            inventory.GeneratePages(items);
            // When the UI objects are not ready, for example before Start has created
            // GridsControls, the inventory data is still updated but no UI is built.
            if (GridsControls == null || RibbonsContainer == null || Grids == null) {
                return;
            }
            // Old page panels, ribbons and their child widgets are removed before new ones are
            // created.
            GridsControls.Clear();
            RibbonsContainer.Clear();
            Grids.Clear();
            if (inventory == null) {
                inventory = ServiceManager.OutGameUserProfile.Inventory;
            }
            // The grids are rebuilt with PagesCount + 1 pages, the extra last one being the
            // overflow page, all cells false. With 2 pages there are three 7x8 grids.
            gridList = new List<List<List<bool>>>();
            // генерируем список страниц
            // Строим страницы
            for (int k = 0; k < inventory.PagesCount + 1; k++) {
                gridList.Add(new List<List<bool>>());
                for (int i = 0; i < InventorySlotsVertical; i++) {
                    gridList[k].Add(new List<bool>());
                    for (int j = 0; j < InventorySlotsHorizontal; j++) {
                        gridList[k][i].Add(false);
                    }
                }
            }
            // Создем все страници, и ленточки которые их представляют
            for (int k = 0; k < inventory.PagesCount; k++) {
                dfPanel newGridsControl = Grids.AddControl<dfPanel>();
                GridsControls.Add(newGridsControl);
                newGridsControl.IsInteractive = false;
                newGridsControl.IsVisible = false;
                newGridsControl.RelativePosition = Vector2.zero;
                newGridsControl.Size = Grids.Size;
                newGridsControl.gameObject.name = "Grid" + (k + 1);

                dfCheckbox newRibbon = RibbonsContainer.AddPrefab(InventoryRibbonPrefab) as dfCheckbox;
                // Only the first page's ribbon starts checked, matching the first panel being the
                // visible one.
                newRibbon.IsChecked = k == 0;
                newRibbon.GroupContainer = RibbonsContainer;
                // лейбл с номером страницы
                dfLabel ribbonlabel = newRibbon.GetComponentInChildren<dfLabel>();
                ribbonlabel.Text = (k + 1).ToString();
                newRibbon.Click += OnInventoryPageRibbonClick;
            }
            // Отображаем первую вкладку инвентаря
            if (GridsControls.Count > 0) {
                // Only the first page starts visible; every other panel was created hidden.
                GridsControls[0].IsVisible = true;
            }
            // Создаем общий грид для перегруженной страницы
            dfPanel gridsControl = Grids.AddControl<dfPanel>();
            GridsControls.Add(gridsControl);
            gridsControl.IsInteractive = false;
            gridsControl.IsVisible = false;
            gridsControl.RelativePosition = Vector2.zero;
            gridsControl.Size = Grids.Size;
            gridsControl.gameObject.name = "Overflow grid";
            // Рисуем предметы на страницах с учетом уже отрисованных (Главная проблема при клиентской и сервреной логике расхождениях
            List<Item> overflowed = new List<Item>();
            for (int k = 0; k < inventory.PagesCount; k++) {
                List<Item> items0 = inventory.Pages[k].Items;
                foreach (Item item in items0) {
                    if (item == null) {
                        Debug.LogWarning("Null Item in inventory");
                        continue;
                    }
                    // Items without a type get no widget and mark no cells.
                    if (item.ItemType == EquipmentItemType.None) {
                        Debug.LogWarning("Item of type None in inventory");
                        // Пропускаем предметы без типа
                        continue;
                    }
                    // Cleared by the footprint check below when any covered cell is already taken.
                    bool free = true;
                    // The match is by Id, so only the item being salvaged is left off the pages
                    // while the salvage request is pending.
                    if (_currentlySalvagedItem != null && _currentlySalvagedItem.Item.Id == item.Id) {
                        // Пропускаем предметы которые салваются
                        continue;
                    }
                    // Проверяем клетки занятые этим предметом на то свободны ли они
                    for (int i = 0; i < item.SizeX; i++) {
                        for (int j = 0; j < item.SizeY; j++) {
                            if (gridList[item.PageNo][item.PosY + j][item.PosX + i]) {
                                free = false;
                                break;
                            }
                        }
                    }
                    // The cells are claimed before the widget is created, so later items in the
                    // same pass see them as taken.
                    if (free) {
                        for (int i = 0; i < item.SizeX; i++) {
                            for (int j = 0; j < item.SizeY; j++) {
                                gridList[item.PageNo][item.PosY + j][item.PosX + i] = true;
                            }
                        }

                        // The widget goes on panel k and receives the cell size and a null slot,
                        // meaning it lives in the inventory rather than in an equipment slot.
                        dfControl newItemControl = GridsControls[k].AddPrefab(InventoryItemPrefab);
                        InventoryDragableItem dragablecomponent = newItemControl.GetComponent<InventoryDragableItem>();
                        dragablecomponent.Init(item, baseWidth, baseHeight, this, null, dragParentControl);
                        dragableItems.Add(dragablecomponent);
                    } else {
                        overflowed.Add(item);
                    }
                }
            }
            // Пробуем вписать предметы, которые были перегружены с прошлой страницы или вызвали энтропию
            foreach (Item item in overflowed) {
                Debug.LogWarning("Item " + item.ItemName + " is stacking");
                int newposx, newposy;
                int sizeX = item.SizeX;
                int sizeY = item.SizeY;
                for (int k = 0; k < inventory.PagesCount; k++) {
                    // The upper bounds stop the footprint from running past the page edge. For
                    // width 3 the last starting column is 8 - 3 = 5.
                    for (int i = 0; i < InventorySlotsHorizontal - sizeX + 1; i++) {
                        for (int j = 0; j < InventorySlotsVertical - sizeY + 1; j++) {
                            newposx = i;
                            newposy = j;
                            for (int ix = 0; ix < sizeX; ix++) {
                                for (int jx = 0; jx < sizeY; jx++) {
                                    if (gridList[k][j + jx][i + ix]) {
                                        newposx = -1;
                                        newposy = -1;
                                        // Pushing ix to its limit and breaking ends both footprint
                                        // loops once one taken cell is found.
                                        ix = sizeX; // жестко выходим из цикла
                                        break;
                                    }
                                }
                            }
                            if (newposx >= 0 && newposy >= 0) {
                                // The item's stored page and position are rewritten to the new
                                // spot, so a later position save would send it.
                                item.Position = new Vector2(newposx, newposy);
                                item.PageNo = k;
                                item.PosX = newposx;
                                item.PosY = newposy;
                                for (int ix = 0; ix < item.SizeX; ix++) {
                                    for (int jx = 0; jx < item.SizeY; jx++) {
                                        gridList[item.PageNo][item.PosY + jx][item.PosX + ix] = true;
                                    }
                                }
                                dfControl newItemControl = GridsControls[k].AddPrefab(InventoryItemPrefab);
                                InventoryDragableItem dragablecomponent = newItemControl.GetComponent<InventoryDragableItem>();
                                dragablecomponent.Init(item, baseWidth, baseHeight, this, null, dragParentControl);
                                dragableItems.Add(dragablecomponent);
                                // Выходим из циклов
                                k = inventory.PagesCount;
                                i = (int)InventorySlotsHorizontal;
                                j = (int)InventorySlotsVertical;
                            }

                        }
                    }
                }
            }
            // Overflow items from the server go onto the overflow page at index PagesCount, and
            // the ribbon stays visible while there are any.
            if (overflowItems.Count > 0) {
                OverflowRibbon.Show();
                foreach (Item item in overflowItems) {
                    InstantiateItemOnThePage(ServiceManager.OutGameUserProfile.Inventory.PagesCount, item);
                }
            } else {
                OverflowRibbon.Hide();
            }
        }
        /// <summary>
        /// Обаботчик для того, чтобы выбрать страницу инвентаря<br/>
        /// по клику на ленточку, которая отвещает за нее.
        /// </summary>
        /// <param name="control">Контрол в контейнере</param>
        /// <param name="mouseEvent">Свойства клика</param>
        void OnInventoryPageRibbonClick(dfControl control, dfMouseEventArgs mouseEvent) {
            // The ribbon label is 1-based, so a label of "3" shows page index 2.
            int pnum = int.Parse(control.GetComponentInChildren<dfLabel>().Text);
            SetVisiblePage(pnum - 1);
        }
        /// <summary>
        /// Выбираем страницу по ленточке для отрисовки<br/>
        /// указывем page = 1 если хотим указать первую страницу
        /// </summary>
        public void SetRibbon(int page) {
            // Takes a 1-based page number; SetRibbon(1) shows page index 0.
            SetVisiblePage(page - 1);
        }
        /// <summary>
        /// Указание текущего перетаскиваемого предмета и перерисовка сетки в зависимости от того перетаскиваем мы предмет или нет.
        /// </summary>
        public void SetCurrentItem(Item item) {
            // Passing null releases the held item. The grids are recomputed at once, so a held
            // item's cells read as free while it is carried.
            CanDrag = item == null;
            currentDraggingItem = item;
            RefreshGrids();
            
        }
        /// <summary>
        /// Метод для того чтобы определить стоит ли вешать перетаскиваемый предмет в слот или нет
        /// </summary>
        /// <param name="Control">Контрол предмета</param>
        /// <param name="item">Предмет</param>
        /// <param name="isEquipped">Текущее положения предмета (одет или нет)</param>
        /// <param name="slotToPlace">В какой слот нужно поставить</param>
        /// <param name="positionToPlace">Позиция предмета (относительно его виджета)</param>
        /// <param name="pageToPlace">На какую страницу поставить</param>
        public bool CanPlaceItem(dfControl Control, Item item, Vector2 size, bool isEquipped, out EquipmentSlot slotToPlace, out Vector3 positionToPlace, out int pageToPlace, bool force = false, bool autoIntersects = false, Vector3 forcedPosition = default(Vector3)) {
            // The out values get defaults before any check. The placement branches are then tried
            // in a fixed order, and the first one that succeeds decides the result.
            slotToPlace = null;
            pageToPlace = 0;
            positionToPlace = Vector3.zero;
            // Nothing can be placed without a hero or while the profile inventory reports
            // equipment as blocked.
            if (CurrentHero == null || ServiceManager.OutGameUserProfile.Inventory.IsEquipmentBlocked) {
                return false;
            }
            // Only items not already equipped can go into a slot. Either slot branch equips the
            // item, flags the inventory as changed and tells CharacterMenu which type was placed.
            if (!isEquipped && CanPlaceItemInDefaultSlot(Control, item, size, isEquipped, out slotToPlace, out positionToPlace, out pageToPlace, force)) {
                if (slotToPlace.ItemType == EquipmentItemType.Armor || slotToPlace.ItemType == EquipmentItemType.Weapon) {
                    // The skin is reloaded only for armor and weapon slots. The dropped item's
                    // skin is used for its own type, and the last loaded skin is kept for the
                    // other type, so equipping a weapon leaves the armor look alone.
                    SetupSkin(item.ItemType == EquipmentItemType.Armor ? item.SkinName : CharacterMenu.LastLoadedSkinArmor, item.ItemType == EquipmentItemType.Weapon ? item.SkinName : CharacterMenu.LastLoadedSkinWeapon);
                }
                CurrentHero.AddEquipmentItem(item);
                inventoryChanged = true;
                CharacterMenu.PlaceItem(item.ItemType);
                return true;
            } else if (!isEquipped && CanPlaceItemToTheSlot(Control, item, size, isEquipped, out slotToPlace, out positionToPlace, out pageToPlace)) {
                if (slotToPlace.ItemType == EquipmentItemType.Armor || slotToPlace.ItemType == EquipmentItemType.Weapon) {
                    SetupSkin(item.ItemType == EquipmentItemType.Armor ? item.SkinName : CharacterMenu.LastLoadedSkinArmor, item.ItemType == EquipmentItemType.Weapon ? item.SkinName : CharacterMenu.LastLoadedSkinWeapon);
                }
                CurrentHero.AddEquipmentItem(item);
                inventoryChanged = true;
                CharacterMenu.PlaceItem(item.ItemType);
                return true;
            } else if (CanPlaceItemInTheInventory(Control, item, size, isEquipped, out slotToPlace, out positionToPlace, out pageToPlace, autoIntersects, forcedPosition)) {
                PutItemIntoInventory(isEquipped, item);
                return true;
            } else if (CanPlaceItemThroughRibbon(Control, item, size, isEquipped, out slotToPlace, out positionToPlace, out pageToPlace)) {
                if (isEquipped) {
                    // An empty skin name is sent for the type being removed and the last loaded
                    // skin for the other type, so only the removed part changes.
                    SetupSkin((item.ItemType == (EquipmentItemType.Armor) ? string.Empty : CharacterMenu.LastLoadedSkinArmor), (item.ItemType == EquipmentItemType.Weapon ? string.Empty : CharacterMenu.LastLoadedSkinWeapon));
                    CurrentHero.RemoveEquipmentItem(item, true);
                }
                inventoryChanged = true;
                HideOverflowPage();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Убравишая предмет и поместившая его во внутренний иневентарь<br/>
        /// обновялет сетку предметов так чтобы оставлить место под предмет<br/>
        /// Оставляет данный предмет на месте
        /// Если он был одет, то снимает его с героя
        /// </summary>
        public void PutItemIntoInventory(bool isEquipped, Item item) {
            // An equipped item is first taken off the hero, with its part of the skin cleared as
            // in CanPlaceItem.
            if (isEquipped) {
                SetupSkin((item.ItemType == (EquipmentItemType.Armor) ? string.Empty : CharacterMenu.LastLoadedSkinArmor), (item.ItemType == EquipmentItemType.Weapon ? string.Empty : CharacterMenu.LastLoadedSkinWeapon));
                CurrentHero.RemoveEquipmentItem(item, true);
            }
            inventoryChanged = true;
            // The overflow page is closed if it has become empty before the grids are recomputed
            // from the inventory pages.
            HideOverflowPage();
            RefreshGrids();
        }

        private void OnBindItemRecieve(object obj) {
            if (obj != null) {
                // The payload is cast to string, so a non-null payload must be a string.
                Debug.Log("Bind item: " + (string)obj);
            }
        }

        private void OnUnbindItemRecieve(object obj) {
            if (obj != null) {
                Debug.Log("Unbinded item: " + (string)obj);
            }
        }
        /// <summary>
        /// Надеть новый скин для героя
        /// </summary>
        /// <param name="itemSkinName">Имя скина брони</param>
        /// <param name="weaponName">Имя скина оружия</param>
        public void SetupSkin(string itemSkinName, string weaponName) {
            // Needs CurrentHero to be set, since the download uses that hero's init data together
            // with both skin names.
            CharacterMenu.DownloadSkin(CurrentHero.HeroInitDataValues, itemSkinName, weaponName);
        }
        /// <summary>
        /// Проверяет на возможность поставить предмет в специализированный слот
        /// </summary>
        /// <param name="Control">Контрол пердмета</param>
        /// <param name="item">Предмет</param>
        /// <param name="isEquipped">Одет ли предмет</param>
        /// <param name="slotToPlace">Слот в который ставим</param>
        /// <param name="positionToPlace">Относительная позиция предмета</param>
        /// <param name="pageToPlace">Страница на которую помещаем</param>
        /// <param name="force">Принудительное помещения (без проверки на установку его в не соотвествующий по  hero, instanceId, prof, позиции слот</param>
        public bool CanPlaceItemInDefaultSlot(dfControl Control, Item item, Vector2 size, bool isEquipped,  out EquipmentSlot slotToPlace, out Vector3 positionToPlace, out int pageToPlace, bool force = false) {
            slotToPlace = null;
            pageToPlace = 0;
            positionToPlace = Vector3.zero;
            // A hero-bound item (non-empty HeroDefId) must belong to this hero, and every item
            // must pass IsItemCompatibleWithHero. An item with an empty HeroDefId is judged only
            // by compatibility.
            if (CurrentHero == null || (!String.IsNullOrEmpty(item.HeroDefId) && item.HeroDefId != CurrentHero.HeroDefId || !IsItemCompatibleWithHero(CurrentHero, item))) {
                return false;
            }
            // Expects Slots to hold a slot of the item's type, since currentSlot is used unchecked
            // below.
            EquipmentSlot currentSlot = Slots.FirstOrDefault(s => s.ItemType == item.ItemType);
            // The drop counts when the widget overlaps the default slot area, or always when force
            // is set.
            if (Control.GetScreenRect().Intersects(defaultSlot.GetScreenRect()) || force) {
                if (currentSlot.IsEquipped) {
                    // An item from the overflow page may not replace an equipped item.
                    if (item.IsInOverflow && currentSlot.IsEquipped) {
                        return false;
                    }
                    // Swap: the widget already equipped with this type is moved into the inventory
                    // at the incoming item's cell. Pixel position is cell times cell size, so PosX
                    // 3 with baseWidth 50 gives x = 150.
                    InventoryDragableItem equippedItem = dragableItems.FirstOrDefault(i => i.IsEquipped && i.itemType == item.ItemType);
                    if (equippedItem != null) {
                        equippedItem.SetPosition(Slots.FirstOrDefault(s => s.ItemType == EquipmentItemType.None), new Vector3(item.PosX * (int)baseWidth, item.PosY * (int)baseHeight, 0), item.PageNo);
                    } else {
                        // A slot marked equipped with no matching widget refuses the drop.
                        return false;
                    }
                }
                slotToPlace = currentSlot;
                
                return true;
            } 
            return false;
        }
        /// <summary>
        /// Проверяет на возможность поставить предмет в специализированный слот
        /// </summary>
        /// <param name="Control">Контрол пердмета</param>
        /// <param name="item">Предмет</param>
        /// <param name="isEquipped">Одет ли предмет</param>
        /// <param name="slotToPlace">Слот в который ставим</param>
        /// <param name="positionToPlace">Относительная позиция предмета</param>
        /// <param name="pageToPlace">Страница на которую помещаем</param>
        public bool CanPlaceItemToTheSlot(dfControl Control, Item item, Vector2 size, bool isEquipped, out EquipmentSlot slotToPlace, out Vector3 positionToPlace, out int pageToPlace) {
            slotToPlace = null;
            pageToPlace = 0;
            positionToPlace = Vector3.zero;
            if (CurrentHero == null || (!String.IsNullOrEmpty(item.HeroDefId) && item.HeroDefId != CurrentHero.HeroDefId || !IsItemCompatibleWithHero(CurrentHero, item))) {
                return false;
            }

            // Candidate slots are matched by comparing the slot type's name with the item's Type
            // string, not the ItemType enum used elsewhere.
            List<EquipmentSlot> slotsProperForItemType = Slots.FindAll(s => s.ItemType.ToString() == item.Type);
            for (int i = 0; i < slotsProperForItemType.Count; i++) {
                EquipmentSlot slotToProcess = slotsProperForItemType[i];
                // Each candidate slot is tested against the widget's screen rectangle, and the
                // first one it overlaps is chosen.
                if (Control.GetScreenRect().Intersects(slotToProcess.Slot.GetScreenRect())) {
                    // An overflow item over an occupied slot moves on to the next candidate
                    // instead of failing at once.
                    if (item.IsInOverflow && slotToProcess.IsEquipped) {
                        continue;
                    }
                    if (slotToProcess.IsEquipped) {
                        // The equipped widget of the same type is moved into the inventory at the
                        // incoming item's cell, as in CanPlaceItemInDefaultSlot.
                        InventoryDragableItem equippedItem = dragableItems.FirstOrDefault(itt => itt.IsEquipped && itt.itemType == item.ItemType);
                        if (equippedItem != null) {
                            equippedItem.SetPosition(Slots.FirstOrDefault(s => s.ItemType == EquipmentItemType.None), new Vector3(item.PosX * (int)baseWidth, item.PosY * (int)baseHeight, 0), item.PageNo);

                        } else {
                            return false;
                        }
                    }
                    slotToPlace = slotToProcess;
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Метод для отрисовки предметов в инвентаре с учетом того порядка в котором они будут выводиться на страницу
        /// </summary>
        /// <param name="pageToPlace">Страница, на которую нужно вывести предмет</param>
        /// <param name="item">Предмет</param>
        /// <returns>Стоит ли выести предмет на эту страницу false = предмет превышает страницу</returns>
        public bool InstantiateItemOnThePage(int pageToPlace, Item item) {
            // Returns false only when a new item finds no free rectangle on the page; an item with
            // a stored position is always placed.
            Vector2 size = item.Size;
            int sizeX = (int)size.x;
            int sizeY = (int)size.y;
            // Если у предмета нулевые положения, то он не переносился из другого котнейнера и это первичный вывод на страницу
            if (item.PosX == 0 && item.PosY == 0) {

                // The search goes by columns, then rows inside each column, and stops at the last
                // start where the footprint still fits.
                for (int posX = 0; posX < InventorySlotsHorizontal - sizeX + 1; posX++) {
                    for (int posY = 0; posY < InventorySlotsVertical - sizeY + 1; posY++) {
                        int newposx = posX;
                        int newposy = posY;
                        for (int ix = 0; ix < sizeX; ix++) {
                            for (int jx = 0; jx < sizeY; jx++) {
                                if (gridList[pageToPlace][posY + jx][posX + ix]) {
                                    newposx = -1;
                                    newposy = -1;
                                    // Pushing ix to its limit and breaking ends both footprint
                                    // loops as soon as one taken cell is seen.
                                    ix = sizeX; // жестко выходим из цикла
                                    break;
                                }
                            }
                        }
                        if (newposx >= 0 && newposy >= 0) {
                            // The item's page and position are rewritten to the found spot before
                            // its widget is created.
                            item.PageNo = pageToPlace;
                            item.PosX = newposx;
                            item.PosY = newposy;
                            dfControl newItemControl = GridsControls[pageToPlace].AddPrefab(InventoryItemPrefab);
                            InventoryDragableItem dragablecomponent = newItemControl.GetComponent<InventoryDragableItem>();
                            dragablecomponent.Init(item, baseWidth, baseHeight, this, null, dragParentControl);
                            dragableItems.Add(dragablecomponent);
                            for (int ix = 0; ix < item.SizeX; ix++) {
                                for (int jx = 0; jx < item.SizeY; jx++) {
                                    gridList[pageToPlace][item.PosY + jx][item.PosX + ix] = true;
                                }
                            }
                            return true;

                        }
                    }
                }
            } else {
                // Если предмет переносился из какого-то контейнера, то выводим его на соответсвующую страницу
                item.PageNo = pageToPlace;
                // The stored position is trusted without a fit check, and its cells are marked
                // taken even if another item already holds them.
                dfControl newItemControl = GridsControls[pageToPlace].AddPrefab(InventoryItemPrefab);
                InventoryDragableItem dragablecomponent = newItemControl.GetComponent<InventoryDragableItem>();
                dragablecomponent.Init(item, baseWidth, baseHeight, this, null, dragParentControl);
                dragableItems.Add(dragablecomponent);
                for (int ix = 0; ix < item.SizeX; ix++) {
                    for (int jx = 0; jx < item.SizeY; jx++) {
                        gridList[pageToPlace][item.PosY + jx][item.PosX + ix] = true;
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Устанавливаем видимой определенную страницу
        /// </summary>
        /// <param name="pageToDisplay">номер страницы, которую нужно отрисоватьы</param>
        public void SetVisiblePage(int pageToDisplay) {
            // Only indexes above PagesCount are rejected; PagesCount itself is the overflow page
            // and is allowed. Negative indexes are not checked here.
            if (pageToDisplay > inventory.PagesCount && pageToDisplay >= inventory.PagesCount) {
                if (pageToDisplay == 0)
                    Debug.LogError("Unable to show page 0");
                return;
            }
            // Ribbons exist only for real pages, so the checkbox updates are skipped when either
            // page is the overflow page.
            if (currentPage < inventory.PagesCount) {
                (RibbonsContainer.Controls[currentPage] as dfCheckbox).IsChecked = false;
            }
            if (pageToDisplay < inventory.PagesCount) {
                (RibbonsContainer.Controls[pageToDisplay] as dfCheckbox).IsChecked = true;
            }

            // The old panel is hidden before the new one is shown, and currentPage is updated so
            // the next switch hides the right panel.
            GridsControls[currentPage].IsVisible = false;
            GridsControls[pageToDisplay].IsVisible = true;
            currentPage = pageToDisplay;
            GridsControls[currentPage].PerformLayout();
            GridsControls[pageToDisplay].PerformLayout();



        }
        /// <summary>
        /// Обновляем сетку предметов Инвентаря
        /// </summary>
        public void RefreshGrids() {
            // Отчищаем сетку предметов
            for (int k = 0; k < inventory.PagesCount + 1; k++) {
                // Every grid, including the overflow grid, is cleared first. gridList must have
                // been built for the current PagesCount.
                for (int i = 0; i < InventorySlotsVertical; i++) {
                    for (int j = 0; j < InventorySlotsHorizontal; j++) {
                        gridList[k][i][j] = false;
                    }
                }
            }
            // Without page data the grids are left all empty.
            if (inventory == null || inventory.Pages == null || inventory.Pages.Count == 0) {
                return;
            }
            // Real-page cells are marked from each item's Position vector and from the page list
            // index k, not from PosX/PosY or PageNo.
            for (int k = 0; k < inventory.Pages.Count; k++) {
                List<Item> items = inventory.Pages[k].Items;
                for (int l = 0; l < items.Count; l++) {
                    Item item = items[l];
                    if (item.ItemType == EquipmentItemType.None) { // Если перетаскиваем (или перетащили) другое снаряжение на страницу.
                        continue;
                    }
                    // Reference comparison with the held item, so its cells stay free while it is
                    // being dragged.
                    if (item == currentDraggingItem) { // Это можно понять так что предмет перетаскивается и ставит грид так, чтобы оставить место для этого предмета. Или то что это тот предмет который уже перетаскивается
                        continue;
                    }
                    //  в зависимости от того, какой размер у предмета заполняем сетку
                    for (int size_y = 0; size_y < item.Size.y; size_y++) {
                        for (int size_x = 0; size_x < item.Size.x; size_x++) {
                            gridList[k][(int)(item.Position.y) + size_y][(int)(item.Position.x) + size_x] = true;
                        }
                    }
                    
                }
            }
            // Overflow items mark their cells on the last grid, at index PagesCount.
            for (int i = 0; i < inventory.OverflowItems.Count; i++) {
                Item item = inventory.OverflowItems[i];
                if (item.ItemType == EquipmentItemType.None) { // Если перетаскиваем (или перетащили) другое снаряжение на страницу.
                    continue;
                }
                if (item == currentDraggingItem) { // Это можно понять так что предмет перетаскивается и ставит грид так, чтобы оставить место для этого предмета. Или то что это тот предмет который уже перетаскивается
                    continue;
                }
                //  в зависимости от того, какой размер у предмета заполняем сетку
                for (int size_y = 0; size_y < item.Size.y; size_y++) {
                    for (int size_x = 0; size_x < item.Size.x; size_x++) {
                        gridList[inventory.PagesCount][(int)(item.Position.y) + size_y][(int)(item.Position.x) + size_x] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Restores each slot's mark and removes the equipped widgets. The list of widgets is then
        /// emptied and the hero event handlers added by InitWithHeroInitValues are removed.
        /// </summary>
        public override void Clear() {
            base.Clear();
            for (int i = 0; i < Slots.Count; i++) {
                if (Slots[i].Mark != null) {
                    Slots[i].Mark.Show();
                }
            }
            for (int i = 0; i < dragableItems.Count; i++) {
                if (dragableItems[i].IsEquipped) {
                    dragableItems[i].Remove();
                }
            }
            dragableItems.Clear();
            hero.OnEquipemntItemAddRecieve -= OnBindDone;
            hero.OnEquipmentItemRemoveRecieve -= OnUnBindDone;
        }
        /// <summary>
        /// Runs when the hero reports an item added: the overflow page may now be empty, and
        /// occupancy must be recomputed.
        /// </summary>
        void OnBindDone(Item obj) {
            HideOverflowPage();
            RefreshGrids();
        }
       
        void OnUnBindDone(Item obj) {
            // Runs when the hero reports an item removed; only occupancy is recomputed.
            RefreshGrids();
        }
        /// <summary>
        /// Перебинтовываем вещи с учетом оружейика и выводим страницу оружейника
        /// </summary>
        public override void InitWithHeroInitValues(Hero hero) {
            // The inventory is prepared before the base initialisation and before the equipped
            // widgets are built.
            InitInventory();
            base.InitWithHeroInitValues(hero);
            if (hero != null) {
                // Subscribes to the hero passed in; Clear removes these handlers from the stored
                // hero.
                hero.OnEquipemntItemAddRecieve += OnBindDone;
                hero.OnEquipmentItemRemoveRecieve += OnUnBindDone;
            }
            // A freshly opened hero starts with no unsaved moves.
            inventoryChanged = false;

            if (inventory == null) {
                inventory = ServiceManager.OutGameUserProfile.Inventory;

            }
            // With a null hero the method returns before the field is assigned, so the previously
            // stored hero stays current.
            if (hero == null) {
                return;
            }
            this.hero = hero;
            foreach (var equippedItem in hero.EquippedItems) {
                // Each equipped item gets a widget in the parent of its slot, with the slot passed
                // to Init, and the slot's mark is hidden. Items whose type has no slot get no
                // widget.
                EquipmentSlot slot = Slots.FirstOrDefault(slot1 => slot1.ItemType == equippedItem.ItemType);
                if (slot != null) {

                    dfControl newEquippedItem = slot.Slot.Parent.AddPrefab(InventoryItemPrefab);
                    InventoryDragableItem draggableComponent = newEquippedItem.GetComponent<InventoryDragableItem>();
                    draggableComponent.Init(equippedItem, baseWidth, baseHeight, this, slot, dragParentControl);
                    dragableItems.Add(draggableComponent);
                    if (slot.Mark != null) {
                        slot.Mark.Hide();
                    }
                }
            }

            // Recomputes occupancy once all equipped widgets exist.
            RefreshGrids();
        }
        /// <summary>
        /// Сохраняем все перемещения предметов в слоту инвентарю на странице оружейника
        /// </summary>
        public void SaveItemsPosition() {
            // Positions are sent only when something changed and a profile inventory exists; the
            // changed flag is not reset here.
            if (this.InventoryChanged && ServiceManager.OutGameUserProfile != null && ServiceManager.OutGameUserProfile.Inventory != null) {
                ServiceManager.OutGameUserProfile.Inventory.SaveItemsPosition();
            }
        }
        /// <summary>
        /// Переопределяем метод Hide чтобы скрыть:<br/>
        ///  - убрать тултипики,<br/> 
        ///  - создания оружия,<br/>
        ///  - скрыть подсветку для контроля предметов
        /// </summary>
        public override void Hide() {
            base.Hide();
            // Closes the tooltip and the crafting menu, then lets every widget react to the menu
            // closing.
            InventoryItemTooltip.Hide();
            CraftingMenu.Hide();
            for (int i = 0; i < dragableItems.Count; i++) {
                dragableItems[i].EquipmentMenuHide();
            }
        }
        /// <summary>
        /// Показ меню создания оружия по  событию клика на ленточку для перехода в это окно
        /// </summary>
        public void OnCraftRibbonClick(dfControl control, dfMouseEventArgs mouseEvent) {
            // Switches from this page to the crafting menu and toggles the hero model through the
            // UICharacterMenu found on the parent control.
            HeroViewPanel.Hide();
            Control.Hide();
            CraftingMenu.Show();
            Control.Parent.GetComponent<UICharacterMenu>().ToggleHeroModel();
        }
        /// <summary>
        /// Проверяет на возможность дезассемблирования предмета<br/>
        /// в случае если ок делаем запрос с рибера на дезассемблирования предмета
        /// </summary>
        /// <param name="Control">Контрол предмета</param>
        /// <param name="item">Предмет</param>
        /// <returns>Находится ли сейчас дезассемблируемый предмет в корзине</returns>
        public bool TrySalvageItem(dfControl Control, Item item, bool force = false) {
            // Only one salvage can be pending; a second attempt shows a popup and is refused.
            if (_currentlySalvagedItem != null) {
                UITutorialPopup.instance.ShowPopupProportional(LanguageManager.GetLocalizedString(LocalizationKey.LAST_SALVAGE_NOT_RECIEVED), DialogSize.Medium, null, DialogType.OneOkButton);
                return false;
            }
            // Salvage is considered when the widget overlaps the salvage ribbon, or always when
            // force is set.
            if (Control.GetScreenRect().Intersects(SalvageRibbon.GetScreenRect()) || force) {
                // Until the player has confirmed the popup with its "don't show again" option,
                // which stores this prefs key, every salvage attempt shows the popup and returns
                // false.
                if (!GalmetecPrefs.HasKey(PrefsKeys.ArmorSalvagePopup, false)) {
                    UITutorialPopup.instance.ShowPopupProportional(LanguageManager.GetLocalizedString(LocalizationKey.POPUP_CANT_SALVAGE), DialogSize.Medium, OnCloseSalvagePopup, DialogType.NormalButtons);
                    return false;
                }
                Singleton<AudioManager>.instance.PlayGUI(GUIAudioEventCode.SALVAGE_ITEM);
                // The held item is released and the effect played. The server request itself is
                // sent by SalvageItem, not here.
                currentDraggingItem = null;
                SalvageEffect.Play();
                return true;
            }

            return false;
        }

        private void OnCloseSalvagePopup(bool dontshowagain) {
            // The preference is written only when the player ticked the option; otherwise the
            // popup keeps appearing.
            if (dontshowagain) {
                GalmetecPrefs.SetInt(PrefsKeys.ArmorSalvagePopup, 1);
                GalmetecPrefs.Save();
            }
        }
        /// <summary>
        /// События получения дезассемблированного предмета
        /// </summary>
        /// <param name="obj">Объект полученных рейджентов</param>
        /// <param name="task">Задача с рибера</param>
        public void OnSalvageItemRecieve(System.Object obj, AsyncTask task) {
            // A null result means the salvage failed: a popup is shown and the pending widget is
            // shown again at its start position, so it can be salvaged later.
            if (obj == null) {
                Debug.LogError("Couldn't salvage item");
                UITutorialPopup.instance.ShowPopupProportional(LanguageManager.GetLocalizedString(LocalizationKey.RECIEVED_BACK_LAST_ITEM), DialogSize.Medium, null, DialogType.OneOkButton);
                // Если пришло сообщение что происходит ошибка в дессеммблировании предмета, то нужно вернуть предмет к изначальному своему положению
                if (_currentlySalvagedItem != null) {
                    _currentlySalvagedItem.Show();
                    _currentlySalvagedItem.SetToStartPosition();
                    _currentlySalvagedItem = null;
                }
                return;
            }
            // Checks the hero recorded when the request was sent. If that hero still has the item
            // and its widget is equipped, it is unequipped locally and the slot sprites and skin
            // are reset. A hero item that sat in overflow is removed from the overflow list by Id.
            if (_currentlySalvagedItemFromHero.HasItem(_currentlySalvagedItem.Item)) {
                if (_currentlySalvagedItem.isEquipped) { // Если предмет был одет, то часть про переинициализацию из-за того, что и так предмет будет переинициализован с сервера
                    _currentlySalvagedItem.equippedSlot.Mark.Show();

                    _currentlySalvagedItem.isEquipped = false;
                    _currentlySalvagedItem.equippedSlot = null;
                    CurrentHero.RemoveEquipmentItem(_currentlySalvagedItem.Item);
                    if (_currentlySalvagedItem.itemType == EquipmentItemType.Armor) {
                        SetupSkin(string.Empty, CharacterMenu.LastLoadedSkinWeapon);
                        CharacterMenu.ArmorSlot.SpriteName = CharacterMenu.ArmorSlotNameSteel;
                    } else if (_currentlySalvagedItem.itemType == EquipmentItemType.Weapon) {
                        SetupSkin(CharacterMenu.LastLoadedSkinArmor, string.Empty);
                        CharacterMenu.WeaponSlot.SpriteName = CharacterMenu.WeaponSlotNameSteel;
                        CharacterMenu.CharacterNameSlot.SpriteName = CharacterMenu.WeaponSlotNameSteel;
                    }
                }
                if (_currentlySalvagedItem.Item.IsInOverflow) {
                    ServiceManager.OutGameUserProfile.Inventory.OverflowItems.RemoveAll(it => it.Id == _currentlySalvagedItem.Item.Id);
                }
                InventoryChanged = true;
            } else {
                // Items that were not on the hero are removed from the profile inventory.
                ServiceManager.OutGameUserProfile.Inventory.RemoveItem(_currentlySalvagedItem.Item);
            }
            if (ServiceManager.OutGameUserProfile != null) {
                // The reply is cast to a list of reagents, which are added to the profile before
                // the header stats are recalculated.
                ServiceManager.OutGameUserProfile.SumReagents((List<Reagent>)obj);
                UIHeader.instance.CalculateExpStats();
                if (_currentlySalvagedItem != null) {
                    Destroy(_currentlySalvagedItem.gameObject);
                }
                // Both pending fields are cleared, so IsCurrentlySalvaging turns false and a new
                // salvage is allowed.
                _currentlySalvagedItem = null;
                _currentlySalvagedItemFromHero = null;
                
                HideOverflowPage();
                RefreshGrids();
                // After this menu's grids, the inventory's own RefreshGrids runs as well.
                inventory.RefreshGrids();
            }

        }
        /// <summary>
        /// Проверяем необходимо ли скрыть перегруженную страницу
        /// </summary>
        public void HideOverflowPage() {
            // Acts only when the overflow list is empty. If the overflow page is showing, it
            // switches to the first page before hiding the ribbon.
            if (inventory.IsOverflowEmpty) {
                if (currentPage == inventory.PagesCount) {
                    SetVisiblePage(0);
                }
                OverflowRibbon.Hide();
            }
        }
        /// <summary>
        /// Проверяем то, походит ли предмет для героя<br/>
        /// <i>1) Прокачано вэволюции столько, сколько нужно для его ношения<br/>
        /// 2) Если он походит для какого-то класса</i>
        /// </summary>
        /// <param name="hero">Герой которого проверяем</param>
        /// <param name="item">Предмет, который может подходить для героя</param>
        public static bool IsItemCompatibleWithHero(Hero hero, Item item) {
            // Проверяем что тир героя не ниже чем тир предмета
            if (hero == null) {
                // No hero means no item fits.
                return false;
            }
            // The tier check applies only to items that are neither armor nor weapon. A hero with
            // LockedEquipmentProficiencyTier 2 cannot wear tier-3 gloves, but tier-3 armor skips
            // this check.
            if (item.ItemType != EquipmentItemType.Armor && item.ItemType != EquipmentItemType.Weapon && hero.LockedEquipmentProficiencyTier < item.ProficiencyTier) {
                return false;
            }

            // Если героя нет (ИНВЕНТАРЬ))) пропускаем проверку на то чтобы данный герой взаимодействовал дальше с проверяемым предметом.
            if (!String.IsNullOrEmpty(item.HeroDefId)) {
                // A hero-bound item fits only its own hero, and the weight rules below are skipped
                // for it.
                if (item.HeroDefId == hero.HeroDefId) {
                    return true;
                }
                return false;
            } 
            // Allowed weights depend on the hero's style, and None weight fits every listed style.
            // A Caster accepts Light, LightNMedium and None but rejects Medium; a style not listed
            // here accepts any weight.
            switch (hero.HeroInitDataValues.style) {
                case HeroStyle.Caster:
                    if (item.ItemWeight == EquipmentItemWeight.LightNMedium || item.ItemWeight == EquipmentItemWeight.Light || item.ItemWeight == EquipmentItemWeight.None) {
                        return true;
                    }
                    return false;
                case HeroStyle.Ranger:
                    if (item.ItemWeight == EquipmentItemWeight.LightNMedium || item.ItemWeight == EquipmentItemWeight.MediumNHard || item.ItemWeight == EquipmentItemWeight.Medium || item.ItemWeight == EquipmentItemWeight.None) {
                        return true;
                    }
                    return false;
                case HeroStyle.Warrior:
                    if (item.ItemWeight == EquipmentItemWeight.MediumNHard || item.ItemWeight == EquipmentItemWeight.Hard || item.ItemWeight == EquipmentItemWeight.None) {
                        return true;
                    }
                    return false;
                case HeroStyle.RangerNCaster:
                    if (item.ItemWeight == EquipmentItemWeight.LightNMedium || item.ItemWeight == EquipmentItemWeight.Light || item.ItemWeight == EquipmentItemWeight.Medium || item.ItemWeight == EquipmentItemWeight.None) {
                        return true;
                    }
                    return false;
                case HeroStyle.WarriorNRanger:
                    if (item.ItemWeight == EquipmentItemWeight.MediumNHard || item.ItemWeight == EquipmentItemWeight.Medium || item.ItemWeight == EquipmentItemWeight.Hard || item.ItemWeight == EquipmentItemWeight.None) {
                        return true;
                    }
                    return false;
                case HeroStyle.WarriorNCaster:
                    // This style accepts Light, LightNMedium, Hard and MediumNHard, but not plain
                    // Medium.
                    if (item.ItemWeight == EquipmentItemWeight.Light || item.ItemWeight == EquipmentItemWeight.LightNMedium || item.ItemWeight == EquipmentItemWeight.Hard || item.ItemWeight == EquipmentItemWeight.MediumNHard || item.ItemWeight == EquipmentItemWeight.None) {
                        return true;
                    }
                    return false;
            }
            // Если герой не принадлежит ни одному стилю это тоже подходящий герой
            return true;
        }
        
        /// <summary>
        /// Re-lays out both large slot controls and every widget, equipped or not.
        /// </summary>
        public void PerformLayoutOnControls() {
            ArmorSlotControl.PerformLayout();
            WeaponSlotControl.PerformLayout();
            foreach (InventoryDragableItem draggable in dragableItems) {
                draggable.Control.PerformLayout();
            }
        }

        /// <summary>
        /// Set by SalvageItem and cleared when the reply is handled. While it is set,
        /// OnItemsRefresh skips the item with the same Id and TrySalvageItem refuses new salvages.
        /// </summary>
        private InventoryDragableItem _currentlySalvagedItem;
        /// <summary>
        /// The hero at request time, so the reply is checked against the hero that held the item
        /// even if another hero is shown by then.
        /// </summary>
        private Hero _currentlySalvagedItemFromHero;

        public void SalvageItem(InventoryDragableItem inventoryDragableItem) {
            _currentlySalvagedItem = inventoryDragableItem;
            _currentlySalvagedItemFromHero = CurrentHero;
            // The request carries only the item's Id; the reply arrives in OnSalvageItemRecieve.
            PersistentSingleton<ServiceManager>.instance.SalvageItem(OnSalvageItemRecieve, inventoryDragableItem.Item.Id);
        }

        public List<InventoryDragableItem> InventoryDragableItems {
            get { return dragableItems; }
        }

        public InventoryDragableItem GetEquippedDragableItem(EquipmentItemType type) {
            // Before Start has created the list this returns null; otherwise it returns the first
            // equipped widget of the type.
            if (dragableItems != null) {
                return dragableItems.FirstOrDefault(equipItem => equipItem.IsEquipped && equipItem.itemType == type);
            }
            return null;
        }
        /// <summary>
        /// Only real pages are searched, since Count - 1 leaves out the overflow grid. The search
        /// goes row by row, and the first free cell where the whole item fits is returned as
        /// (column, row, page), or (-1,-1,-1) when none fits.
        /// </summary>
        public Vector3 GetPositionInInventoryForItem(Item item) {
            Vector3 res = new Vector3(-1, -1, -1);
            for (int i = 0; i < gridList.Count - 1; i++) {
                for (int j = 0; j < gridList[i].Count; j++) {
                    for (int k = 0; k < gridList[i][j].Count; k++) {
                        // Checking the cell flag first skips CanFitItem on taken cells.
                        if (gridList[i][j][k] == false && CanFitItem(i, item.Size, new Vector2(k, j))) {
                            return new Vector3(k, j, i);
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// False for a bad page, a negative start, or a footprint past the page edge; otherwise
        /// true only when every covered cell is free.
        /// </summary>
        private bool CanFitItem(int page, Vector2 size, Vector2 start) {
            if (page < 0 || page > gridList.Count - 1) {
                return false;
            }

            // Size (2,3) at start (6,4) passes, since 6 + 2 = 8 and 4 + 3 = 7, and then cells in
            // columns 6 to 7 and rows 4 to 6 are checked.
            if (size.x + start.x > gridList[page][0].Count || size.y + start.y > gridList[page].Count || start.x < 0 || start.y < 0) {
                return false;
            } 
            for (int y = (int)start.y; y <= size.y - 1 + start.y; y++) {
                for (int x = (int)start.x; x <= size.x - 1 + start.x; x++) {
                    if (gridList[page][y][x]) {
                        return false;
                    }
                }
            }
            return true;
        }

        public InventoryDragableItem GetItemOnPosition(int pageNr, Vector2 position) {
            for (int i = 0; i < InventoryDragableItems.Count; i++) {
                // Same role as GetDragalbeItemByPosition, but it reads each item's PosX/PosY and
                // size directly and does not check the page index against gridList.
                if (InventoryDragableItems[i] != null && InventoryDragableItems[i].Item.PageNo == pageNr && !InventoryDragableItems[i].IsEquipped && IsItemOnPosition(position, InventoryDragableItems[i].Item)) {
                    return InventoryDragableItems[i];
                }
            }
            return null;
        }
        bool IsItemOnPosition(Vector2 position, Item item) {
            // Inclusive at the item's top-left cell and exclusive at PosX + SizeX and PosY +
            // SizeY; a 2x1 item at (3,0) covers (3,0) and (4,0).
            return position.x >= item.PosX && position.x < item.PosX + item.SizeX && position.y >= item.PosY && position.y < item.PosY + item.SizeY;
        }

        #region Tutorial methods
        public void DisplayEmptyInventorySlotHighlight(Vector2 slotPosition) {
            InventoryEmptySlotHighlight.Show();
            try {
                // The cell step is the highlight size plus 2 across and minus 2 down, and rows are
                // negated so higher row numbers sit lower. With a 50x50 highlight and Grids at
                // (10,-20), slot (2,1) lands at (114,-68).
                InventoryEmptySlotHighlight.Position = new Vector2(slotPosition.x * (InventoryEmptySlotHighlight.Size.x + 2) + Grids.Position.x, slotPosition.y * -1 * (InventoryEmptySlotHighlight.Size.y - 2) + Grids.Position.y);
            } catch (Exception ex) {
                // A failure to position is only logged, and the highlight stays shown.
                Debug.LogWarning(ex.ToString());
            }

        }
        public void HideInventorySlotHighlight() {
            InventoryEmptySlotHighlight.Hide();
        }


        InventoryDragableItem _pickedUpDraggableItem;
        public void PickUpItem(InventoryDragableItem item) {
            // The widget is brought to the top of its siblings, then taken out of its page panel
            // and attached to that panel's parent, so it no longer belongs to any page.
            item.Control.zindex = item.Control.Parent.Controls.Count - 1;
            _pickedUpDraggableItem = item;
            InventoryItemTooltip.Hide();
            dfControl oldItemControl = item.Control.Parent;
            dfControl parentControl = oldItemControl.Parent;
            oldItemControl.RemoveControl(item.Control, false);
            parentControl.AddControl(item.Control);
            // Marking it as held frees its cells in the grids for the following drop.
            SetCurrentItem(item.Item);
        }
        public void MoveItem(InventoryDragableItem item, Vector3 position) {
            // Only the picked-up widget is moved; the item argument is not read.
            if (_pickedUpDraggableItem == null) {
                return;
            }
            // Uses the same cell step as the highlight, but without the Grids offset, because the
            // widget's position is relative to its new parent.
            _pickedUpDraggableItem.Control.Position = new Vector2(position.x * (InventoryEmptySlotHighlight.Size.x + 2), position.y * -1 * (InventoryEmptySlotHighlight.Size.y - 2));
        }

        public bool PutOffItem(InventoryDragableItem draggableItem, Vector3 newPosition, int newPage) {
            EquipmentSlot slotToPlace;
            Vector3 positionToPlace;

            // Placement is forced at newPosition with autoIntersects set, and the page chosen by
            // CanPlaceItemInTheInventory replaces the newPage argument.
            if (CanPlaceItemInTheInventory(draggableItem.Control, draggableItem.Item, draggableItem.Item.Size, draggableItem.IsEquipped, out slotToPlace, out positionToPlace, out newPage, true, newPosition)) {

                dfControl oldParent = draggableItem.Control.Parent;
                oldParent.RemoveControl(draggableItem.Control, false);
                // On success the widget is moved into the target page's panel and raised to the
                // top there.
                GridsControls[newPage].AddControl(draggableItem.Control);
                draggableItem.Control.zindex = draggableItem.Control.Parent.Controls.Count - 1;
                // Passed as not equipped, so the hero's equipment is not changed on this path.
                PutItemIntoInventory(false, draggableItem.Item);
                currentDraggingItem = null;
                RefreshGrids();
                return true;
            }
            return false;
        }

        public void PutDraggableItemOnPage(InventoryDragableItem holdItem, int Page, Vector2 position) {
            // No fit check is made here; the widget is moved and attached to the page panel
            // wherever it is asked to go.
            MoveItem(holdItem, position);
            holdItem.Control.Parent.RemoveControl(holdItem.Control, false);
            GridsControls[Page].AddControl(holdItem.Control);
            // Releasing the held item before RefreshGrids makes its new cells count as taken.
            currentDraggingItem = null;
            RefreshGrids();


        }

        public dfControl GetPageControl(int pageNo) {
            // Returns null for any index outside GridsControls; the overflow panel is reachable at
            // index PagesCount.
            if (pageNo < 0 || pageNo > GridsControls.Count -1 ) {
                return null;
            }
            return GridsControls[pageNo];
        }
        #endregion
    }
}
