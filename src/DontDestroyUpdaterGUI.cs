/// <summary>
/// The updater scene's GUI, kept across scene loads until LayoutManager.DestroyUpdaterLayout.
/// </summary>
public class DontDestroyUpdaterGUI : PersistentSingleton<DontDestroyUpdaterGUI>
{
}
