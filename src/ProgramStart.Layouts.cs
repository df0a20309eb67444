/*
 * Builds the three GUI layout prefabs in code instead of loading authored ones: the common layout,
 * the menu layout and the game layout. Each builder follows the same order: it makes a root from
 * the layout's prefab name, adds the layout component and an AudioEvents child, creates the named
 * child views and controls, and links their fields. It then calls FillControls with SharedViews,
 * and only after that hides panels and binds control events to handler names. Steps after
 * FillControls read fields that these methods never set, so moving them above that call would
 * leave them reading unfilled references.
 */
using System.Linq;
using _GUI._Daikon.Core;
using _GUI._Daikon.HUD;
using _GUI._Daikon.Layout;
using _GUI._Daikon.Menu;
using _GUI._Daikon.Menu.Champion;
using _GUI._Daikon.Menu.Play;
using _GUI._Daikon.Menu.Profile;
using _GUI._Daikon.Menu.RoomLobby;
using _GUI._Daikon.Popup;
using _GUI._Daikon.Screen;
using Assets._GUI._Daikon.Menu.Shop;
using Assets._GUI._Daikon.Menu.Shop.Page;
using Assets._GUI._Daikon.Menu.Shop.Panel;
using Assets._GUI._Daikon.Menu.Summary;
using Assets._GUI._Daikon.Popup;
using Assets._OutGame;
using UnityEngine;

/// <summary>
/// The GUI layouts that LayoutManager creates from their prefabs: the common layout (loading
/// screen, dialogs), the menu layout (a menu for each UIMenuType and the menus inside them) and
/// the game layout (the HUD).
/// </summary>
public static partial class ProgramStart
{
    /// <summary>
    /// The same three view types go as the second argument to every layout's FillControls call.
    /// </summary>
    static readonly System.Type[] SharedViews = { typeof(UIHeader), typeof(UIMenuNavigation), typeof(UIGameLoadingScreen) };

    // ---- CommonLayout ----

    static GameObject CommonLayoutPrefab()
    {
        // The root's name comes from LayoutManager.CommonLayoutPrefab, the name under which the
        // layout is looked up.
        GameObject root = GuiRoot(LayoutManager.CommonLayoutPrefab);
        root.AddComponent<UILayout>();
        Child(root, "AudioEvents").AddComponent<AudioEvents>();

        var loading = View<UILoadingScreen>(root, "LoadingScreen");
        loading.gameLoadingScreen43 = View<UIGameLoadingScreen>(loading.gameObject, "GameLoadingScreen43");
        loading.gameLoadingScreen169 = View<UIGameLoadingScreen>(loading.gameObject, "GameLoadingScreen169");
        // Both loading screen variants get the same slots, so whichever variant the loading screen
        // shows is complete.
        LoadingScreenSlots(loading.gameLoadingScreen43);
        LoadingScreenSlots(loading.gameLoadingScreen169);

        Dialog(root);
        // The popup shows its message in the tutorial dialog.
        View<UITutorialPopup>(root, "TutorialPopup").Dialog = View<UITutorialDialog>(root, "TutorialDialog");
        // FriendsConnectingDialogView fills the dialog's panels before FillControls runs, so the
        // fields it sets are already there.
        var friendsConnecting = View<UIFriendsConnectingDialog>(root, "FriendsConnectingDialog");
        FriendsConnectingDialogView(friendsConnecting);
        FillControls(root, SharedViews);
        // The dialog is hidden only after FillControls, once the whole tree under root exists.
        StartHidden(friendsConnecting);

        // Each Bind<T> pairs a control name under root with a handler name on T; the handlers are
        // named as strings, so renaming a handler breaks the binding without a compile error.
        Bind<UITutorialDialog>(root, "CloseButton", "OnCloseClick");
        Bind<UITutorialDialog>(root, "CloseDontShowButton", "OnCloseDontShow");
        // The pad parts are added last, after every control and binding of the layout exists.
        CommonPadParts(root);
        return root;
    }

    // ---- MenuLayout ----

    static GameObject MenuLayoutPrefab()
    {
        GameObject root = GuiRoot(LayoutManager.MenuLayoutPrefab);
        var layout = root.AddComponent<UIMenuLayout>();
        Child(root, "AudioEvents").AddComponent<AudioEvents>();

        // The container is the layout's MenuContainer and also the parent of every top menu, which
        // the hiding step near the end relies on.
        var container = View<UIMenu>(root, "MenuContainer");
        layout.MenuContainer = container;
        GameObject menus = container.gameObject;

        var login = View<UILogin>(menus, "Login");
        login.StateType = GameStateType.Login;

        var mainMenu = View<UIMainMenu>(menus, "MainMenu");
        GameObject main = mainMenu.gameObject;
        mainMenu.Header = View<UIHeader>(main, "Header");
        mainMenu.Navigation = View<UIMenuNavigation>(main, "Navigation");
        mainMenu.Navigation.Menu = mainMenu;
        var news = View<UINewsMenu>(main, "NewsMenu");
        // The news menu is the main menu's initial child, so it is the page first shown inside it.
        mainMenu.InitialChild = news;
        news.LeaderboardsButton = Control<dfButton>(news.gameObject, "LeaderboardsButton");
        // The two news beside the menu: its two NewsItem fields are made by FillControls.
        View<NewsOverlay>(main, "NewsOverlay");

        var playMenu = View<UIPlayMenu>(main, "PlayMenu");
        var pvp = View<UIPVPMenu>(playMenu.gameObject, "PVPMenu");
        var coop = View<UICOOPMenu>(playMenu.gameObject, "COOPMenu");
        var practice = View<UIOfflinePlay>(playMenu.gameObject, "OfflinePlay");
        playMenu.menuOffline = practice;
        // One map list (a singleton) serves the three menus that pick a map.
        UIMapManager maps = MapsContainer(playMenu.gameObject);
        // The same UIMapManager instance goes to PVP, COOP and practice, so a change to the list
        // shows in all three.
        pvp.MapsContainer = maps;
        coop.MapsContainer = maps;
        practice.MapsContainer = maps;
        // PlayMenuModes receives the three menus only after each has its MapsContainer set.
        PlayMenuModes(playMenu, pvp, coop, practice);
        var createGame = View<UICreateGame>(playMenu.gameObject, "CreateGame");
        createGame.mapListItemPrefab = Prefab<dfButton>("MapListItem", typeof(UIMapScrollListItem));
        var joinGame = View<UIJoinGame>(playMenu.gameObject, "JoinGame");
        joinGame.gameListItemPrefab = Prefab<dfButton>("GameListItem", typeof(UIGameScrollListItem));
        CustomRoomButtons(playMenu, createGame, joinGame);
        View<UITutorials>(playMenu.gameObject, "Tutorials");

        var shop = ShopMenu(main);
        var profile = ProfileMenu(main);
        var settings = View<UISettingsMenu>(main, "SettingsMenu");
        settings.FlagItemPrefab = Prefab<dfButton>("FlagItem", typeof(SettingsFlagItem));
        settings.screenSlider = Control<dfSlider>(settings.gameObject, "screenSlider");
        settings.soundsSlider = Control<dfSlider>(settings.gameObject, "soundsSlider");
        settings.musicSlider = Control<dfSlider>(settings.gameObject, "musicSlider");
        // Only the sounds and music sliders get a maximum of 1; the screen slider keeps its own
        // range.
        settings.soundsSlider.MaxValue = settings.musicSlider.MaxValue = 1f;
        settings.screenSlider.gameObject.AddComponent<ControlNavigation>();
        settings.soundsSlider.gameObject.AddComponent<ControlNavigation>();
        var friends = View<UIFriendsMenu>(main, "FriendsMenu");
        // FriendsMenus searches under main for PVPButton and COOPButton, so it runs after the play
        // menu is built under main.
        FriendsMenus(main, friends);
        // The credits, brought in by their button in the settings menu.
        MenuButton<UIMenuButton>(settings.gameObject, "CreditsButton", View<UICredits>(main, "Credits"));
        TutorialsMenu(playMenu, View<UITutorial>(menus, "Tutorial"));
        View<_GUI._Daikon.Menu.BattleTV.UITutorialMenu>(main, "TutorialMenu");

        // Each news button is tied to the menu it opens; the shop button is bound separately to
        // OnShopClick instead.
        news.PlayButton = MenuButton<UIPlayMenuButton>(news.gameObject, "PlayButton", playMenu);
        news.ProfileButton = MenuButton<UIMenuButton>(news.gameObject, "ProfileButton", profile);
        news.ShopButton = Control<dfButton>(news.gameObject, "ShopButton");
        news.ShopButton.gameObject.AddComponent<ControlNavigation>();
        news.SettingsButton = MenuButton<UIMenuButton>(news.gameObject, "SettingsButton", settings);

        var roomLobby = View<UIRoomLobby>(menus, "RoomLobby");
        RoomLobbyView(roomLobby);
        var summary = View<UISummary>(menus, "Summary");
        summary.RewardDialog = View<UIRewardDialog>(summary.gameObject, "RewardDialog");
        summary.RewardDialog.Summary = summary;

        // The nine entries map each UIMenuType to its menu; the profile and settings menus have no
        // entry here and are reached through the news buttons.
        layout.menuItems = new[]
        {
            new UIMenuItem { Type = UIMenuType.Login, Menu = login },
            new UIMenuItem { Type = UIMenuType.MainMenu, Menu = mainMenu },
            new UIMenuItem { Type = UIMenuType.PlayMenu, Menu = playMenu },
            new UIMenuItem { Type = UIMenuType.PracticeMenu, Menu = practice },
            new UIMenuItem { Type = UIMenuType.COOPMenu, Menu = coop },
            new UIMenuItem { Type = UIMenuType.ShopMenu, Menu = shop },
            new UIMenuItem { Type = UIMenuType.Friends, Menu = friends },
            new UIMenuItem { Type = UIMenuType.RoomLobby, Menu = roomLobby },
            new UIMenuItem { Type = UIMenuType.MatchSummary, Menu = summary },
        };
        layout.MenuFonts = new System.Collections.Generic.List<dfFont>();
        // Runs once every view exists; the calls below read fields such as summary.westTeamPanel
        // and the reward dialog's item textures, which this method never sets.
        FillControls(root, SharedViews);
        PracticeOptions(practice);
        SummaryRows(summary.westTeamPanel, summary.eastTeamPanel, summary.westTeam, summary.eastTeam);
        summary.RewardDialog.PlunderItemTexture.Material = TintMaterial();
        summary.RewardDialog.MysteriousChestItemTexture.Material = TintMaterial();
        // GetComponentsInChildren also returns the container's own UIMenu, so the Where keeps it
        // out; hiding it would hide every menu, the login included.
        StartHidden(container.GetComponentsInChildren<UIMenu>(true).Where(menu => menu != container).ToArray());

        // EULAButton is bound twice below, once for UILogin and once for UISettingsMenu, each time
        // pairing the name with that view's handler.
        Bind<UILogin>(root, "buttonOK", "OnOK");
        Bind<UILogin>(root, "EULAButton", "OnEULAClick");
        Bind<UINewsMenu>(root, "TutorialButton", "OnTutorialClick");
        Bind<UINewsMenu>(root, "FirstNewsButton", "OnFirstNewsClick");
        Bind<UINewsMenu>(root, "SecondNewsButton", "OnSecondNewsClick");
        Bind<UINewsMenu>(root, "ShopButton", "OnShopClick");
        BindShop(shop);
        Bind<UITutorial>(root, "beginnerButton", "OnTutorialClick");
        Bind<UITutorial>(root, "veteranButton", "OnPlayClick");
        Bind<UIJoinGame>(root, "joinButton", "OnJoinClick");
        // A fourth argument names the control event to listen to; the calls without it use Bind's
        // default event.
        Bind<UIOfflinePlay>(root, "EasyBotsCheckbox", "OnEasyBotsCheckChanged", "CheckChanged");
        Bind<UIOfflinePlay>(root, "MediumBotsCheckbox", "OnMediumBotsCheckChanged", "CheckChanged");
        Bind<UIOfflinePlay>(root, "HardBotsCheckbox", "OnHardBotsCheckChanged", "CheckChanged");
        FinishProfile(root);
        Bind<UISettingsMenu>(root, "ApplyButton", "OnApply");
        Bind<UISettingsMenu>(root, "EULAButton", "OnEULAClick");
        Bind<UISettingsMenu>(root, "PrivacyPolicyButton", "OnPrivacyPolicyClick");
        Bind<UISettingsMenu>(root, "GameCenterButton", "OnGameCenterClick");
        Bind<UISettingsMenu>(root, "GameServicesButton", "OnGameServicesClick");
        Bind<UISettingsMenu>(root, "qualitySlider", "OnQualityValueChanged", "ValueChanged");
        Bind<UISettingsMenu>(root, "screenSlider", "OnScreenValueChanged", "ValueChanged");
        Bind<UISettingsMenu>(root, "musicSlider", "OnMusicValueChanged", "ValueChanged");
        Bind<UISettingsMenu>(root, "soundsSlider", "OnSoundValueChanged", "ValueChanged");
        Bind<UISummary>(root, "exitButton", "OnExitButton");
        Bind<UIRewardDialog>(root, "claimButton", "Close");
        RoomLobbyBindings(root);
        MenuPadParts(root);
        return root;
    }

    /// <summary>
    /// The scrolling list of map buttons, one for each of the maps, with its roller.
    /// </summary>
    static UIMapManager MapsContainer(GameObject parent)
    {
        // The scroll panel itself carries the roller and the map manager, so the manager's list
        // and the scrolling share one object.
        GameObject go = Control<dfScrollPanel>(parent, "MapsContainer").gameObject;
        go.AddComponent<Assets.DFGUI.Scripts.Controls.Galmetec.dfMapsMenuRoller>();
        var maps = go.AddComponent<UIMapManager>();
        maps.MapButtonPrefab = Prefab<dfButton>("MapButton", typeof(UIPlayMenuMapButton));
        maps.MapDivider = Prefab<dfPanel>("MapDivider");
        maps.AvailableMaps = new System.Collections.Generic.List<MapPrefab>();
        // Each map becomes one MapPrefab holding only its name; an empty Maps gives an empty list.
        foreach (Assets.maps.Map map in Maps)
            maps.AvailableMaps.Add(new MapPrefab { MapName = map.mapName });
        return maps;
    }

    /// <summary>
    /// The shop: the hero list in a frame of its own (the code hides and shows the list's
    /// parent), the tab strip and, beside it, its pages in the same order (the code opens the
    /// heroes at tab 1 and the armors at tab 2), each page a panel holding its shop page, and the
    /// two hero ribbons the hero panel takes. The panels' skin pages are the PageBuyHero kinds
    /// (PageBuyHeroOwnership, and the PageBuyHeroItem kinds for armors and weapons); the heroes
    /// panel's PageHeroStatistics is made for its field.
    /// </summary>
    static UIShopMenu ShopMenu(GameObject parent)
    {
        var shop = View<UIShopMenu>(parent, "ShopMenu");
        GameObject go = shop.gameObject;
        ShopNavigation(go);
        shop.ChampionButtonPrefab = Prefab<dfPanel>("ChampionButton", typeof(UIShopButtonChampion));
        shop.BundleButtonPrefab = Prefab<dfPanel>("BundleButton", typeof(UIShopButtonBundle));
        // A ribbon made with a null parent serves as the prefab that the shop copies for its list
        // rows.
        shop.SkinRibbonPrefab = SkinRibbon(null, "SkinRibbon").gameObject;

        var list = Control<dfPanel>(go, "ChampionList");
        shop.ChampionScrollPanel = Control<dfScrollPanel>(list.gameObject, "ChampionScrollPanel");
        // The section sits on the scroll panel, not on the ChampionList frame, so hiding the frame
        // hides the section too.
        shop.CharacterButtonsSection = shop.ChampionScrollPanel.gameObject.AddComponent<UIShopSection>();

        shop.TabStrip = Control<dfTabstrip>(go, "TabStrip");
        // The tab order must match the page order below, index by index: 0 inventory, 1 heroes, 2
        // armors, 3 weapons, 4 restore, 5 redeem.
        foreach (string tab in new[] { "InventoryTab", "HeroesTab", "ArmorsTab", "WeaponsTab", "RestoreTab", "RedeemTab" })
            Control<dfButton>(shop.TabStrip.gameObject, tab);
        shop.TabStrip.TabPages = Control<dfTabContainer>(go, "TabPages");
        GameObject pages = shop.TabStrip.TabPages.gameObject;

        shop.PanelInventory = View<PanelInventory>(pages, "PanelInventory");
        // The inventory page is a BuyPage, so it gets both pay buttons, and its MaxLimit panel is
        // added below.
        shop.ShopPageInventoryExpander = BuyPage<PageBuyInventory>(shop.PanelInventory.gameObject, "PageBuyInventory");
        var heroes = View<PanelHeroOwnership>(pages, "PanelHeroOwnership");
        heroes.SkinPage = BuyPage<PageBuyHeroOwnership>(heroes.gameObject, "SkinPage");
        var armors = View<PanelHeroArmors>(pages, "PanelHeroArmors");
        armors.SkinPage = BuyPage<PageBuyHeroItemArmor>(armors.gameObject, "SkinPage");
        var weapons = View<PanelHeroWeapons>(pages, "PanelHeroWeapons");
        weapons.SkinPage = BuyPage<PageBuyHeroItemWeapon>(weapons.gameObject, "SkinPage");
        shop.PanelRestore = View<PanelRestore>(pages, "PanelRestore");
        View<PageBuyRestore>(shop.PanelRestore.gameObject, "PageBuyRestore");
        shop.PanelReedem = View<PanelReedem>(pages, "PanelReedem");
        View<PageReedemCode>(shop.PanelReedem.gameObject, "PageReedemCode");
        // SkinsPanels keeps the order heroes, armors, weapons, which is also their tab order.
        shop.SkinsPanels = new System.Collections.Generic.List<PanelHero> { heroes, armors, weapons };
        // The inventory panel is left visible, so it is the page shown when the shop opens.
        StartHidden(heroes, armors, weapons, shop.PanelRestore, shop.PanelReedem);
        // Shown by the code when no more pages can be bought.
        shop.ShopPageInventoryExpander.MaxLimit = Control<dfPanel>(shop.ShopPageInventoryExpander.gameObject, "MaxLimit");
        StartHidden(shop.ShopPageInventoryExpander.MaxLimit);

        // The two ribbons share one name; the list keeps them apart by index, 0 and 1.
        shop.HeroRibbons = new System.Collections.Generic.List<UIShopSkinRibbon> { SkinRibbon(go, "HeroRibbon"), SkinRibbon(go, "HeroRibbon") };
        StartHidden(shop.HeroRibbons.ToArray());
        return shop;
    }

    /// <summary>
    /// A shop page with its two pay buttons, each showing its price in a label.
    /// </summary>
    static T BuyPage<T>(GameObject parent, string name) where T : PageBuy
    {
        // BindShop later binds PayCash to FirstButton_Click and PayGame to SecondButton_Click, so
        // both buttons must be set here.
        var page = View<T>(parent, name);
        page.PayCash = Control<dfButton>(page.gameObject, "PayCash");
        Control<dfLabel>(page.PayCash.gameObject, "Label");
        page.PayGame = Control<dfButton>(page.gameObject, "PayGame");
        Control<dfLabel>(page.PayGame.gameObject, "Label");
        return page;
    }

    /// <summary>
    /// A ribbon of a shop panel's list: a click on it picks its item.
    /// </summary>
    static UIShopSkinRibbon SkinRibbon(GameObject parent, string name)
    {
        var ribbon = View<UIShopSkinRibbon>(parent, name);
        FillControls(ribbon.gameObject);
        Bind(ribbon.GetComponent<dfControl>(), ribbon, "Click");
        return ribbon;
    }

    static void BindShop(UIShopMenu shop)
    {
        // The champion and bundle bindings go onto the prefabs' own components, and their buttons
        // are read from fields this method does not set, so BindShop runs after FillControls.
        var champion = shop.ChampionButtonPrefab.GetComponent<UIShopButtonChampion>();
        Bind(champion.AvatarButon, champion, "Select");
        var bundle = shop.BundleButtonPrefab.GetComponent<UIShopButtonBundle>();
        Bind(bundle.Buton, bundle, "Select");
        // The true argument includes the hidden panels, so the skin pages hidden earlier are bound
        // as well.
        foreach (PageBuy page in shop.GetComponentsInChildren<PageBuy>(true))
        {
            Bind(page.PayCash, page, "FirstButton_Click");
            Bind(page.PayGame, page, "SecondButton_Click");
        }
        GameObject root = shop.gameObject;
        // The restore and redeem pages are bound by control name, because their buttons are not
        // PayCash or PayGame.
        Bind<PageBuyRestore>(root, "RestoreButton", "FirstButton_Click");
        Bind<PageReedemCode>(root, "Reedem", "FirstButton_Click");
        // The redeem textbox gets two bindings on different events: one for text changes and one
        // for gaining focus.
        Bind<PageReedemCode>(root, "Textbox", "OnTextChanged", "TextChanged");
        Bind<PageReedemCode>(root, "Textbox", "OnEnterFocusTextbox", "GotFocus");
    }

    // ---- GameLayout ----

    static GameObject GameLayoutPrefab()
    {
        GameObject root = GuiRoot(LayoutManager.GameLayoutPrefab);
        root.AddComponent<UIGameLayout>();
        Child(root, "AudioEvents").AddComponent<AudioEvents>();

        // The HUD parts the layout's fields name are made by FillControls; these are the others.
        View<HUDMiniMap>(root, "HUDMiniMap");
        HUDLogsView(root);
        View<HUDPings>(root, "HUDPings");
        View<HUDUnits>(root, "HUDUnits");
        View<HUDResults>(root, "HUDResults");
        View<HUDSkillTooltip>(root, "HUDSkillTooltip");
        CameraToggle(root);
        // FillControls must come before PlayerHudViews, which indexes [0] into components such as
        // HUDShop and HUDSkills; if one is missing, that index throws.
        FillControls(root, SharedViews);
        // The rows are laid out after FillControls, once the views they fill exist.
        GameLayoutRows(root);

        Bind<HUDMiniMap>(root, "SettingsButton", "OnSettingsClick");
        PlayerHudViews(root);
        Bind<HUDOptions>(root, "ReturnButton", "OnReturnClick");
        Bind<HUDOptions>(root, "ToggleMusicButton", "OnToggleMusicClick");
        Bind<HUDOptions>(root, "ToggleSoundButton", "OnToggleSoundClick");
        Bind<HUDOptions>(root, "QuitButton", "OnQuitClick");
        Bind<HUDPlayer>(root, "ShowStatsButton", "OnShowStatsClick");
        Bind<HUDPlayer>(root, "avatar", "OnHeroAvatar");
        Bind<HUDPlayer>(root, "StatsButton", "OnHeroStats");
        // A click on the score board shows or hides the match summary.
        Bind(root.GetComponentInChildren<HUDResults>().GetComponent<dfControl>(), root.GetComponentsInChildren<HUDSummary>(true).First(), "Toggle");
        return root;
    }
}
