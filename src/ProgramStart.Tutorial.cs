using _GUI._Daikon.Core;
using _GUI._Daikon.HUD;
using _GUI._Daikon.Menu;
using _GUI._Daikon.Menu.Play;
using UnityEngine;

/// <summary>
/// The tutorial's parts: its manager with the ground marks its steps show, the pointer particles
/// its steps move onto the GUI (off until a step shows one) and the HUD's camera lock toggle that
/// its steps switch off.
/// </summary>
public static partial class ProgramStart
{
    static void TutorialParts()
    {
        var manager = new GameObject("TutorialManager").AddComponent<TutorialManager>();
        manager.tutorialGroundCircle = MinimapMark("TutorialGroundCircle");
        manager.tutorialCpSelect = MinimapMark("TutorialCpSelect");

        var particles = new GameObject("TutorialParticlesContainer").AddComponent<TutorialParticlesContainer>();
        FillControls(particles.gameObject);
        foreach (Transform indicator in particles.transform)
            indicator.gameObject.SetActive(false);
    }

    /// <summary>
    /// The camera lock toggle beside the minimap, which the tutorial's steps look up.
    /// </summary>
    static void CameraToggle(GameObject root)
    {
        var minimap = root.GetComponentsInChildren<HUDMiniMap>(true)[0];
        var toggle = Control<dfCheckbox>(minimap.gameObject, "ToggleCamera");
        toggle.gameObject.AddComponent<HUDToggleCamera>().checkbox = toggle;
    }

    /// <summary>
    /// The play menu's tutorials: its button brings them in, and theirs starts the tutorial match
    /// as the first run's choice does.
    /// </summary>
    static void TutorialsMenu(UIPlayMenu playMenu, UITutorial tutorial)
    {
        var tutorials = playMenu.GetComponentInChildren<UITutorials>();
        MenuButton<UIMenuButton>(playMenu.gameObject, "TutorialsButton", tutorials);
        Bind(Control<dfButton>(tutorials.gameObject, "PlayTutorialButton"), tutorial, "OnTutorialClick");
    }
}
