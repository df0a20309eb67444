using System.Collections;
using System.Collections.Generic;
using _GUI._Daikon.Layout;
using UnityEngine;

/// <summary>
/// Holds the GUI layouts in use, the player's choices made in the menus, and the heroes' lobby
/// packages (asset bundles holding each hero's icon and portrait).
/// </summary>
public class GUIManager : PersistentSingleton<GUIManager>
{
    /// <summary>
    /// Asset names of a hero's icon and portrait inside its lobby package: the package name
    /// followed by these suffixes.
    /// </summary>
    public const string IconSuffix = "Icon";
    public const string PortraitSuffix = "Portrait";

    public UILayout CommonLayout;
    public UIMenuLayout MenuLayout;
    public UIGameLayout GameLayout;

    public HeroInitValues SelectedHero;
    public string SelectedMap;
    public MapType SelectedMapType;
    public DraftType SelectedDraftType;

    public bool RoomLobbyPackagesLoaded { get; private set; }

    private bool loadingRoomLobbyPackages;

    /// <summary>
    /// The layout of the current mode: the game layout in a game, the menu layout in the menus,
    /// else the common layout.
    /// </summary>
    public UILayout mainLayout
    {
        get
        {
            if (GameLayout != null)
                return GameLayout;
            if (MenuLayout != null)
                return MenuLayout;
            return CommonLayout;
        }
    }

    ///-------------------------------------------------------------------------
    /// <summary>
    /// Loads the lobby package of every hero once; RoomLobbyPackagesLoaded turns true when every
    /// load has ended, loaded or not.
    /// </summary>
    public void StartLoadingRoomLobbyPackages()
    {
        if (RoomLobbyPackagesLoaded || loadingRoomLobbyPackages)
            return;

        loadingRoomLobbyPackages = true;
        StartCoroutine(LoadRoomLobbyPackages());
    }

    private IEnumerator LoadRoomLobbyPackages()
    {
        List<string> packages = new List<string>();
        InitDataManager initData = PersistentSingleton<InitDataManager>.instance;
        if (initData != null && initData.Heroes != null)
        {
            foreach (HeroInitValues hero in initData.Heroes)
            {
                if (!string.IsNullOrEmpty(hero.lobbyDataPackage) && !packages.Contains(hero.lobbyDataPackage))
                    packages.Add(hero.lobbyDataPackage);
            }
        }

        if (UpdateManager.instance != null)
        {
            foreach (string package in packages)
            {
                yield return UpdateManager.instance.StartCoroutine(UpdateManager.instance.LoadBundleCorutine(package, OnRoomLobbyPackageLoaded));
            }
        }

        loadingRoomLobbyPackages = false;
        RoomLobbyPackagesLoaded = true;
    }

    private void OnRoomLobbyPackageLoaded(AssetBundle bundle, string fileName)
    {
        if (bundle == null)
            Debug.LogWarning("Lobby package " + fileName + " not loaded");
    }

    ///-------------------------------------------------------------------------
    public static Texture2D GetEntityIcon(string lobbyDataPackage)
    {
        return LoadFromLobbyPackage(lobbyDataPackage, lobbyDataPackage + IconSuffix);
    }

    public static Texture2D GetEntityPortrait(string lobbyDataPackage)
    {
        return LoadFromLobbyPackage(lobbyDataPackage, lobbyDataPackage + PortraitSuffix);
    }

    private static Texture2D LoadFromLobbyPackage(string lobbyDataPackage, string assetName)
    {
        if (string.IsNullOrEmpty(lobbyDataPackage) || UpdateManager.instance == null)
            return null;

        AssetBundle bundle = UpdateManager.instance.FindBundle(lobbyDataPackage);
        if (bundle == null)
            return null;

        return bundle.Load(assetName, typeof(Texture2D)) as Texture2D;
    }
}
