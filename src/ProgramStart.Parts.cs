using _GUI._Daikon.Menu.Play;
using UnityEngine;

/// <summary>
/// Parts of the scenes and layouts that only their callers name: the registry of the data
/// bundles the network reaches by instance, and the practice menu's option buttons.
/// </summary>
public static partial class ProgramStart
{
    static readonly string[] BotsDifficulties = { "Easy", "Medium", "Hard" };

    /// <summary>
    /// The main scene's manager of the data bundles, which NetworkManager hands the bundles' changes
    /// and a reconnected player's full sync.
    /// </summary>
    static void NetworkParts()
    {
        new GameObject("BundleManager").AddComponent<BundleManager>();
    }

    /// <summary>
    /// The practice menu's options (UIOfflinePlay.optionsContainer): a button for each bots'
    /// difficulty, holding its checkbox and the circle shown while it is pointed at or chosen. The
    /// checkboxes are one group, Easy checked, as the bots start.
    /// </summary>
    static void PracticeOptions(UIOfflinePlay practice)
    {
        foreach (string difficulty in BotsDifficulties)
        {
            var option = View<UIPlayMenuOptionButton>(practice.optionsContainer.gameObject, difficulty + "Bots");
            option.checkbox = Control<dfCheckbox>(option.gameObject, difficulty + "BotsCheckbox");
            option.checkbox.GroupContainer = practice.optionsContainer;
            option.checkbox.IsChecked = difficulty == BotsDifficulties[0];
            option.circleSprite = Control<dfSprite>(option.gameObject, "circleSprite");
        }
    }
}
