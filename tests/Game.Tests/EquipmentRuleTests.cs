/*
 * Each test starts from a freshly reset engine, a model container of hero styles and item weights,
 * and a user profile holding the warrior's data and the sword. The scene is built from df panels
 * that Part places at fixed pixel rectangles, and the menu is then set up for the warrior. Tests
 * steer placement by moving the small hand panel over a rectangle and passing it to the menu's
 * CanPlace and TrySalvage methods. The out values of those methods give the slot, position and
 * page chosen. The constructor sets static state such as InitDataManager.ModelsContainer and
 * ServiceManager.OutGameUserProfile, so the Engine collection keeps these tests from running
 * alongside the others.
 */
using System.Collections.Generic;
using _GUI._Daikon.Popup;
using Assets._GalmetecServerEngine;
using Assets._Others.Tools;
using Assets._OutGame;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The rules of the equipment menu: where an item may lie on the inventory pages, which slot
    /// takes it, which hero may wear it, and when it may be salvaged. A warrior's equipment page
    /// holds one page of 8 x 7 cells of 50 pixels at (600, 100), a sword on the last column, the
    /// hero's drop area, a gloves and a belt slot, and the salvage ribbon.
    /// </summary>
    [Collection("Engine")]
    public class EquipmentRuleTests
    {
        readonly EquipmentMenu menu;
        /// <summary>
        /// The hero has one Item proficiency track with tier markers at 3, 6 and 9 points. The
        /// points themselves come from warriorData in the profile.
        /// </summary>
        readonly Hero warrior = new Hero { HeroDefId = "Warrior", Proficiencies = new List<HeroProficiency> { Track(ProficiencyType.Item) } };
        readonly HeroUserData warriorData = new HeroUserData { DefId = "Warrior", IsUnlocked = true, Level = 5 };
        /// <summary>
        /// A 1 x 2 weapon. Placed at (7, 5) it fills column 7, rows 5 and 6, the bottom of the last
        /// column.
        /// </summary>
        readonly Item sword = Kind("Sword", EquipmentItemType.Weapon, 1, 2);
        /// <summary>
        /// hand is a 10 x 10 panel moved by HandOver. The menu calls receive it as the control
        /// being dropped, so its position picks the target.
        /// </summary>
        dfPanel hand;

        public EquipmentRuleTests()
        {
            Engine.Reset();
            // The container maps hero ids to styles and item ids to weights, and
            // IsItemCompatibleWithHero reads them by DefId: Plate is hard, Robe is light.
            InitDataManager.ModelsContainer = new ModelsContainer
            {
                HeroesInitValues = new List<HeroInitValues> { new HeroInitValues { entityName = "Warrior", style = HeroStyle.Warrior }, new HeroInitValues { entityName = "Caster", style = HeroStyle.Caster } },
                OutGameItems = new List<EquipmentItem> { new EquipmentItem { DefId = "Plate", ItemWeight = EquipmentItemWeight.Hard }, new EquipmentItem { DefId = "Robe", ItemWeight = EquipmentItemWeight.Light } },
            };
            // The points start at 0. The tier test later changes them on this same object, and the
            // compatibility check sees the change through the profile's character.
            warriorData.Proficiencies.Add(new Proficiency { Type = "Item", Points = 0 });
            ServiceManager.OutGameUserProfile = new UserProfile();
            ServiceManager.OutGameUserProfile.Characters.Add(warriorData);
            // The sword's cell is set before the scene is built, so it is already in place when
            // the menu reads the inventory.
            sword.Position = new Vector2(7, 5);
            ServiceManager.OutGameUserProfile.Inventory.Items.Add(sword);

            EquipmentMenu built = null;
            Engine.BuildScene(() =>
            {
                new GameObject("UIColors").AddComponent<UIColors>();
                new GameObject("InitDataManager").AddComponent<InitDataManager>();
                new GameObject("AudioManager").AddComponent<AudioManager>();
                GameObject gui = new GameObject("Gui");
                gui.AddComponent<dfGUIManager>();
                // A full-screen drag panel and the tutorial popup sit under the same GUI manager
                // as the menu. The tutorial dialog is where the salvage warning appears.
                Panel(gui, "Drag", 0, 0, 1280, 720).gameObject.AddComponent<InventoryCommonDrag>();
                TutorialPopup(gui);
                hand = Panel(gui, "Hand", 0, 650, 10, 10);

                built = Panel(gui, "Equipment", 0, 0, 100, 25).gameObject.AddComponent<EquipmentMenu>();
                GameObject go = built.gameObject;
                // Grids, 400 x 350 at (600, 100), is the 8 x 7 page of 50-pixel cells. Positions
                // are relative to the Equipment panel, which lies at (0, 0).
                built.Grids = Panel(go, "Grids", 600, 100, 400, 350);
                built.RibbonsContainer = Panel(go, "Ribbons", 600, 520, 400, 40);
                built.OverflowRibbon = Panel(go, "Overflow", 1010, 520, 120, 40);
                // The salvage ribbon spans x 1100 to 1220 and y 100 to 450. The hero drop area
                // below spans x 40 to 340 and y 100 to 550.
                built.SalvageRibbon = Panel(go, "Salvage", 1100, 100, 120, 350);
                built.InventoryEmptySlotHighlight = Panel(go, "Highlight", 0, 0, 50, 50);
                built.defaultSlot = Panel(go, "Hero", 40, 100, 300, 450);
                built.SalvageEffect = new GameObject("SalvageEffect").AddComponent<ParticleSystem>();
                built.InventoryItemTooltip = Panel(go, "Tooltip", 0, 0, 100, 100).gameObject.AddComponent<InventoryItemTooltip>();
                // The first slot is the inventory grid itself, with the item type left at its
                // default. The gloves and belt slots are 60 x 60 frames at (490, 100) and (490,
                // 190).
                built.Slots = new List<EquipmentSlot> { new EquipmentSlot { Slot = built.Grids }, Slot(go, EquipmentItemType.Gloves, 490, 100), Slot(go, EquipmentItemType.Belt, 490, 190) };

                // These are the prefabs the menu copies for its ribbons and items: a checkbox with
                // a label, and a dragable textured sprite with a tint material and a highlight.
                var ribbon = new GameObject("Ribbon").AddComponent<dfCheckbox>();
                Part<dfLabel>(ribbon.gameObject, "Label", 0, 0, 10, 10);
                built.InventoryRibbonPrefab = ribbon.gameObject;
                var item = new GameObject("Item").AddComponent<dfTextureSprite>();
                item.gameObject.AddComponent<dfPropertyBinding>();
                var dragable = item.gameObject.AddComponent<InventoryDragableItem>();
                dragable.TintMaterial = new Material(Shader.Find("Diffuse"));
                dragable.Highlight = Panel(item.gameObject, "Highlight", 0, 0, 10, 10);
                built.InventoryItemPrefab = item.gameObject;
            });
            menu = built;
            // One frame runs before InitWithHeroInitValues, so the components built above have
            // been through a frame when the menu is set up for the warrior.
            Engine.Step();
            menu.InitWithHeroInitValues(warrior);
        }

        [Fact]
        public void AnItemLiesWithinItsPageOnCellsNoOtherItemHolds()
        {
            // A 1 x 1 ring fits at (6, 6) but not at (7, 6), a cell the sword holds. A 2 x 2 plate
            // at (7, 0) would reach column 8, and at (0, 6) row 7, both past the 8 x 7 page.
            Assert.True(PlaceAt(Kind("Ring", EquipmentItemType.Gloves, 1, 1), 6, 6, 0));
            Assert.False(PlaceAt(Kind("Ring", EquipmentItemType.Gloves, 1, 1), 7, 6, 0));
            Assert.False(PlaceAt(Kind("Plate", EquipmentItemType.Armor, 2, 2), 7, 0, 0));
            Assert.False(PlaceAt(Kind("Plate", EquipmentItemType.Armor, 2, 2), 0, 6, 0));
            // The page after the last is the overflow, where nothing is put by hand.
            Assert.False(PlaceAt(Kind("Ring", EquipmentItemType.Gloves, 1, 1), 0, 0, 1));

            // An item being dragged leaves its own cells free.
            menu.SetCurrentItem(sword);
            // While the sword is the current item it may overlap its own cell (7, 5). The call
            // also moves it, as the position read afterwards shows, so (7, 4) is then taken.
            Assert.True(PlaceAt(sword, 7, 4, 0));
            menu.SetCurrentItem(null);
            Assert.Equal(new Vector2(7, 4), sword.Position);
            Assert.False(PlaceAt(Kind("Ring", EquipmentItemType.Gloves, 1, 1), 7, 4, 0));
        }

        [Fact]
        public void AnItemGoesToTheSlotOfItsTypeForAHeroThatMayWearIt()
        {
            EquipmentSlot slot;
            Vector3 position;
            int page;

            // At (490, 100) the hand lies in the gloves slot, so gloves are accepted there and a
            // belt is not.
            HandOver(490, 100);
            Assert.True(menu.CanPlaceItemToTheSlot(hand, Kind("Gloves", EquipmentItemType.Gloves, 1, 1), Vector2.one, false, out slot, out position, out page));
            Assert.Equal(EquipmentItemType.Gloves, slot.ItemType);
            Assert.False(menu.CanPlaceItemToTheSlot(hand, Kind("Belt", EquipmentItemType.Belt, 1, 1), Vector2.one, false, out slot, out position, out page));

            // Dropped anywhere on the hero, an item goes to its type's slot, unless it is made for another hero.
            HandOver(100, 200);
            // At (100, 200) the hand is inside the hero area but over no slot. The default-slot
            // check picks the belt slot for a belt, while the direct slot check below finds none.
            Assert.True(menu.CanPlaceItemInDefaultSlot(hand, Kind("Belt", EquipmentItemType.Belt, 1, 1), Vector2.one, false, out slot, out position, out page));
            Assert.Equal(EquipmentItemType.Belt, slot.ItemType);
            Item casters = Kind("Belt", EquipmentItemType.Belt, 1, 1);
            // HeroDefId names the hero an item is made for, so a Caster's belt is refused on the
            // warrior.
            casters.HeroDefId = "Caster";
            Assert.False(menu.CanPlaceItemInDefaultSlot(hand, casters, Vector2.one, false, out slot, out position, out page));
            Assert.False(menu.CanPlaceItemToTheSlot(hand, Kind("Belt", EquipmentItemType.Belt, 1, 1), Vector2.one, false, out slot, out position, out page));
        }

        [Fact]
        public void AHerosStyleChoosesTheWeightsItWearsAndItsItemProficiencyTheTiers()
        {
            var caster = new Hero { HeroDefId = "Caster" };
            // The warrior's style takes Plate, the hard weight, and the caster's style takes Robe,
            // the light one; a null hero takes nothing.
            Assert.True(EquipmentMenu.IsItemCompatibleWithHero(warrior, Kind("Plate", EquipmentItemType.Armor, 2, 2)));
            Assert.False(EquipmentMenu.IsItemCompatibleWithHero(warrior, Kind("Robe", EquipmentItemType.Armor, 2, 2)));
            Assert.True(EquipmentMenu.IsItemCompatibleWithHero(caster, Kind("Robe", EquipmentItemType.Armor, 2, 2)));
            Assert.False(EquipmentMenu.IsItemCompatibleWithHero(caster, Kind("Plate", EquipmentItemType.Armor, 2, 2)));
            Assert.False(EquipmentMenu.IsItemCompatibleWithHero(null, Kind("Plate", EquipmentItemType.Armor, 2, 2)));

            // A silver pair of gloves needs the item track past its first marker (3 points); armour and weapons need none.
            Item silverGloves = Kind("Gloves", EquipmentItemType.Gloves, 1, 1);
            silverGloves.ProficiencyTier = EquipmentItemProficiencyTier.Tier1;
            Item silverPlate = Kind("Plate", EquipmentItemType.Armor, 2, 2);
            silverPlate.ProficiencyTier = EquipmentItemProficiencyTier.Tier1;
            // With tier markers at 3, 6 and 9, Tier1 gloves are refused at 3 points and accepted
            // at 4, so the points must exceed the first marker. The Tier1 plate is accepted at 3
            // because armour ignores tiers.
            warriorData.Proficiencies[0].Points = 3;
            Assert.False(EquipmentMenu.IsItemCompatibleWithHero(warrior, silverGloves));
            Assert.True(EquipmentMenu.IsItemCompatibleWithHero(warrior, silverPlate));
            warriorData.Proficiencies[0].Points = 4;
            Assert.True(EquipmentMenu.IsItemCompatibleWithHero(warrior, silverGloves));
        }

        [Fact]
        public void AnItemOnTheSalvageRibbonIsSalvagedOnceThePlayerClosedTheWarningForGood()
        {
            // (600, 100) is the grid's top-left cell, not the ribbon, so salvage fails and no
            // warning is raised.
            HandOver(600, 100);
            Assert.False(menu.TrySalvageItem(hand, sword));
            Assert.False(UITutorialDialog.instance.IsVisible);

            // Inside the ribbon, the first try only raises the warning. Closing it plainly still
            // blocks salvage. Closing it with don't-show stores the ArmorSalvagePopup preference,
            // after which salvage goes ahead.
            HandOver(1150, 200);
            Assert.False(menu.TrySalvageItem(hand, sword));
            Assert.True(UITutorialDialog.instance.IsVisible);
            UITutorialDialog.instance.OnCloseClick(null, null);
            // Sixty frames pass after each close before the next try.
            Frames(60);
            Assert.False(menu.TrySalvageItem(hand, sword));
            UITutorialDialog.instance.OnCloseDontShow(null, null);
            Frames(60);
            Assert.True(GalmetecPrefs.HasKey(PrefsKeys.ArmorSalvagePopup, false));
            Assert.True(menu.TrySalvageItem(hand, sword));
        }

        bool PlaceAt(Item item, int x, int y, int page)
        {
            EquipmentSlot slot;
            Vector3 position;
            int placedPage;
            // The target cell is given as a Vector3 of column, row and page, and the item's own
            // Size is passed as its footprint.
            return menu.CanPlaceItem(hand, item, item.Size, false, out slot, out position, out placedPage, false, true, new Vector3(x, y, page));
        }

        void HandOver(float x, float y)
        {
            // The position is relative to the Gui object, the parent of hand, which shares its
            // origin with the Equipment panel.
            hand.RelativePosition = new Vector3(x, y);
        }

        static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Engine.Step();
        }

        static Item Kind(string defId, EquipmentItemType type, int sizeX, int sizeY)
        {
            // ItemName mirrors DefId. Weight lookups go by DefId, so any Kind named Plate is a
            // hard item.
            return new Item { DefId = defId, ItemName = defId, ItemType = type, SizeX = sizeX, SizeY = sizeY };
        }

        static HeroProficiency Track(ProficiencyType type)
        {
            return new HeroProficiency { ProficiencyType = type, TierIndexes = new List<int> { 3, 6, 9 } };
        }

        static dfPanel Panel(GameObject parent, string name, float x, float y, float width, float height)
        {
            return Part<dfPanel>(parent, name, x, y, width, height);
        }

        static T Part<T>(GameObject parent, string name, float x, float y, float width, float height) where T : dfControl
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            var control = go.AddComponent<T>();
            control.RelativePosition = new Vector3(x, y);
            // Every control gets an explicit position and size, because the placement and salvage
            // checks in these tests compare these rectangles.
            control.Size = new Vector2(width, height);
            return control;
        }

        static EquipmentSlot Slot(GameObject parent, EquipmentItemType type, float x, float y)
        {
            dfPanel frame = Panel(parent, type + "Slot", x, y, 60, 60);
            // Each slot is a frame holding a Slot panel and a Mark panel, both 60 x 60 at the
            // frame's origin.
            return new EquipmentSlot { ItemType = type, Slot = Panel(frame.gameObject, "Slot", 0, 0, 60, 60), Mark = Panel(frame.gameObject, "Mark", 0, 0, 60, 60) };
        }

        /// <summary>The tutorial popup and its dialog, where the salvage warning shows.</summary>
        static void TutorialPopup(GameObject gui)
        {
            // The dialog gets full-screen background panels and three windows of different sizes,
            // and the popup is given this dialog.
            var dialog = Panel(gui, "TutorialDialog", 0, 0, 600, 300).gameObject.AddComponent<UITutorialDialog>();
            dialog.FullScreenBackgroundContainer = Panel(dialog.gameObject, "BackgroundContainer", 0, 0, 1280, 720);
            dialog.FullScreenBackground = Panel(dialog.gameObject, "Background", 0, 0, 1280, 720);
            dialog.Small = Window(dialog.gameObject, "Small");
            dialog.Medium = Window(dialog.gameObject, "Medium");
            dialog.Big = Window(dialog.gameObject, "Big");
            Panel(gui, "TutorialPopup", 0, 0, 10, 10).gameObject.AddComponent<UITutorialPopup>().Dialog = dialog;
        }

        static UITutorialWindow Window(GameObject dialog, string name)
        {
            var window = Panel(dialog, name, 0, 0, 400, 200).gameObject.AddComponent<UITutorialWindow>();
            window.textMessage = Part<dfLabel>(window.gameObject, "Text", 0, 0, 10, 10);
            window.closeBtn = Part<dfButton>(window.gameObject, "Close", 0, 0, 10, 10);
            window.dontShowBtn = Part<dfButton>(window.gameObject, "DontShow", 0, 0, 10, 10);
            window.okBtn = Part<dfButton>(window.gameObject, "Ok", 0, 0, 10, 10);
            // Control is the panel on the same object as the window.
            window.Control = window.GetComponent<dfControl>();
            return window;
        }
    }
}
