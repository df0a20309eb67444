using System;
using System.Collections;
using _GUI._Daikon.Layout;
using UnityEngine;

/// <summary>
/// Creates the GUI layouts from their prefabs and tells when each is ready. The common layout
/// stays for the whole run; the menu and the game layouts replace each other. A layout created
/// while another menu or game layout is current waits as the next one, and becomes current when
/// DestroyCurrentLayout removes the old one.
/// </summary>
public class LayoutManager : PersistentSingleton<LayoutManager>
{
    public enum LayoutType
    {
        Default
    }

    public const string CommonLayoutPrefab = "CommonLayout";
    public const string MenuLayoutPrefab = "MenuLayout";
    public const string GameLayoutPrefab = "GameLayout";

    public event Action onCommonLayoutCreatedEvent;
    public event Action onMenuLayoutCreatedEvent;
    public event Action onGameLayoutCreatedEvent;

    public LayoutType CurrentLayoutType = LayoutType.Default;

    private UILayout currentLayout;
    private UILayout nextLayout;

    ///-------------------------------------------------------------------------
    public void CreateCommonLayout(LayoutType layoutType)
    {
        StartCoroutine(CreateLayout<UILayout>(CommonLayoutPrefab, layoutType, layout =>
        {
            PersistentSingleton<GUIManager>.instance.CommonLayout = layout;

            if (onCommonLayoutCreatedEvent != null)
                onCommonLayoutCreatedEvent();
        }));
    }

    public void CreateMenuLayout(LayoutType layoutType)
    {
        StartCoroutine(CreateLayout<UIMenuLayout>(MenuLayoutPrefab, layoutType, layout =>
        {
            SetLayout(layout);
            PersistentSingleton<GUIManager>.instance.MenuLayout = layout;

            if (onMenuLayoutCreatedEvent != null)
                onMenuLayoutCreatedEvent();
        }));
    }

    public void CreateGameLayout(LayoutType layoutType)
    {
        StartCoroutine(CreateLayout<UIGameLayout>(GameLayoutPrefab, layoutType, layout =>
        {
            SetLayout(layout);
            PersistentSingleton<GUIManager>.instance.GameLayout = layout;

            if (onGameLayoutCreatedEvent != null)
                onGameLayoutCreatedEvent();
        }));
    }

    ///-------------------------------------------------------------------------
    /// <summary>
    /// Destroys the current menu or game layout; the layout created meanwhile takes its place.
    /// </summary>
    public void DestroyCurrentLayout()
    {
        if (currentLayout != null)
            Destroy(currentLayout.gameObject);

        currentLayout = nextLayout;
        nextLayout = null;
    }

    /// <summary>
    /// Destroys the updater scene's GUI, kept until the menus are loaded.
    /// </summary>
    public static void DestroyUpdaterLayout()
    {
        if (PersistentSingleton<DontDestroyUpdaterGUI>.instance != null)
            Destroy(PersistentSingleton<DontDestroyUpdaterGUI>.instance.gameObject);
    }

    ///-------------------------------------------------------------------------
    private void SetLayout(UILayout layout)
    {
        if (currentLayout == null)
        {
            currentLayout = layout;
        }
        else
        {
            if (nextLayout != null)
                Destroy(nextLayout.gameObject);
            nextLayout = layout;
        }
    }

    /// <summary>
    /// The layout is announced a frame after it is made, once its parts have run Start (some set
    /// their instance there).
    /// </summary>
    private IEnumerator CreateLayout<T>(string prefabName, LayoutType layoutType, Action<T> onCreated) where T : UILayout
    {
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("No layout prefab " + prefabName + " for " + layoutType);
            yield break;
        }

        GameObject go = (GameObject)Instantiate(prefab);
        go.name = prefabName;
        DontDestroyOnLoad(go);

        T layout = go.GetComponent<T>();
        if (layout == null)
        {
            Debug.LogError("Layout prefab " + prefabName + " has no " + typeof(T).Name);
            yield break;
        }

        yield return null;
        onCreated(layout);
    }
}
