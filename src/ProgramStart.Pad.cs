using System.Collections.Generic;
using System.Linq;
using _GUI._Daikon.Menu;
using _GUI._Daikon.Menu.Play;
using _GUI._Daikon.Menu.RoomLobby;
using _GUI._Daikon.Popup;
using Assets._Game.FreeFlyCamera;
using Assets._OutGame;
using UnityEngine;

/// <summary>
/// The gamepad's parts of the views: the menus' pad navigation (a UISectionNavigation kind on the
/// menu it steers, its sections on the controls it moves between), the controls shown for one input
/// type only (UIPadDependant, switched by the layout when the input type changes), the social
/// buttons of the settings kept to their platform, and the free-fly camera of the test arena.
/// </summary>
public static partial class ProgramStart
{
    // ---- MenuLayout ----

    static void MenuPadParts(GameObject root)
    {
        PlayMenuNavigation(root.GetComponentsInChildren<UIPlayMenu>(true).First());
        RoomLobbyNavigation(root.GetComponentsInChildren<UIRoomLobby>(true).First());
        Navigation<UISkillsMenuSectionNavigation>(root.GetComponentsInChildren<SkillsMenu>(true).First().gameObject);
        var proficiencies = root.GetComponentsInChildren<ProficienciesMenu>(true).First();
        Navigation<UIProficienciesMenuSectionNavigation>(proficiencies.gameObject);

        var settings = root.GetComponentsInChildren<UISettingsMenu>(true).First();
        Navigation<UISettingsMenuSectionNavigation>(settings.gameObject);
        // The sliders the pad steps through, in order, each with the highlight lit while selected.
        settings.settingSliders.AddRange(new[] { settings.qualitySlider, settings.screenSlider, settings.musicSlider, settings.soundsSlider });
        foreach (dfSlider slider in settings.settingSliders)
            settings.settingHighlights.Add(Control<dfPanel>(slider.gameObject, "Highlight"));
        StartHidden(settings.settingHighlights.ToArray());
        // With a pad, Y calibrates the GUI's scale (UISettingsMenuSectionNavigation): its hint.
        PadDependant<UIPadDependant>(settings.gameObject, "CalibrationPadHint", true);
        SocialDependant(settings.gameObject, "GameCenterButton", SocialPlatform.GameCenter);
        SocialDependant(settings.gameObject, "GameServicesButton", SocialPlatform.GooglePlayGameServices);
    }

    /// <summary>
    /// The play menu's sections: the mode buttons (the practice button first when offline), the
    /// map list, then the chosen mode's options and play button (swapped by the navigation).
    /// </summary>
    static void PlayMenuNavigation(UIPlayMenu playMenu)
    {
        var navigation = Navigation<UIPlayMenuSectionNavigation>(playMenu.gameObject);
        var pvp = playMenu.GetComponentsInChildren<UIPVPMenu>(true).First();
        var coop = playMenu.GetComponentsInChildren<UICOOPMenu>(true).First();
        var practice = playMenu.GetComponentsInChildren<UIOfflinePlay>(true).First();
        navigation.practiceButton = SectionControl(FindDeep(playMenu.transform, "PracticeButton"));
        var modes = Section(Child(playMenu.gameObject, "ModesSection"), SectionControl(FindDeep(playMenu.transform, "PVPButton")));
        var mapManager = playMenu.GetComponentsInChildren<UIMapManager>(true).First();
        mapManager.MapButtonPrefab.AddComponent<UISectionControl>();
        var maps = Section(mapManager.gameObject, null);

        navigation.pvpRankedSection = Section(pvp.optionsContainer.gameObject, null);
        navigation.pvpPlayButtonSection = Section(pvp.playGameButton.gameObject, SectionControl(pvp.playGameButton.transform));
        navigation.coopDifficultySection = Section(coop.optionsContainer.gameObject, SectionControl(coop.playGameButton.transform));
        navigation.coopPlayButtonSection = Section(coop.playGameButton.gameObject, SectionControl(coop.playGameButton.transform));
        navigation.offlineDifficultySection = Section(practice.optionsContainer.gameObject, SectionControl(FindDeep(practice.transform, "EasyBotsCheckbox")));
        navigation.offlinePlayButtonSection = Section(practice.playGameButton.gameObject, SectionControl(practice.playGameButton.transform));
        navigation.sections = new[] { modes, maps, navigation.pvpPlayButtonSection, null };
    }

    /// <summary>The room lobby's sections: the ring of champion cards, then the ready and start buttons.</summary>
    static void RoomLobbyNavigation(UIRoomLobby roomLobby)
    {
        var navigation = Navigation<UIRoomLobbySectionNavigation>(roomLobby.gameObject);
        roomLobby.ChampionCardPrefab.gameObject.AddComponent<UISectionControl>();
        SectionControl(roomLobby.startButton.transform);
        var cards = Section(roomLobby.ChampionCardsScrollList.gameObject, null);
        navigation.sections = new[] { cards, Section(Child(roomLobby.gameObject, "ButtonsSection"), SectionControl(roomLobby.readyButton.transform)) };
    }

    /// <summary>A menu's pad navigation, with no buttons besides its default ones and no sections yet.</summary>
    static T Navigation<T>(GameObject menu) where T : UISectionNavigation
    {
        var navigation = menu.AddComponent<T>();
        navigation.PreviousSectionButtonTypes = new List<PadController.ControllerButtons>();
        navigation.NextSectionButtonTypes = new List<PadController.ControllerButtons>();
        navigation.sections = new UISection[0];
        return navigation;
    }

    static UISection Section(GameObject go, UISectionControl selected)
    {
        var section = go.AddComponent<UISection>();
        section.selectedChild = selected;
        return section;
    }

    static UISectionControl SectionControl(Transform control)
    {
        var sectionControl = control.GetComponent<UISectionControl>();
        return sectionControl != null ? sectionControl : control.gameObject.AddComponent<UISectionControl>();
    }

    static T PadDependant<T>(GameObject parent, string name, bool forPad) where T : UIPadDependant
    {
        var part = Child(parent, name);
        part.AddComponent<dfSprite>();
        var dependant = part.AddComponent<T>();
        dependant.forPad = forPad;
        return dependant;
    }

    static void SocialDependant(GameObject settings, string button, SocialPlatform platform)
    {
        FindDeep(settings.transform, button).gameObject.AddComponent<UISocialDependant>().platform = platform;
    }

    // ---- CommonLayout ----

    /// <summary>
    /// The tutorial dialog's pad hints, one for each dialog type that takes a button (A for its
    /// OK, A and B for close and don't show again), and the popups' text, larger on a phone.
    /// </summary>
    static void CommonPadParts(GameObject root)
    {
        var dialog = root.GetComponentsInChildren<UITutorialDialog>(true).First();
        var okHint = PadDependant<UITutorialPadDependant>(dialog.gameObject, "OkPadHint", true);
        okHint.tutorialDialog = dialog;
        okHint.dialogType = DialogType.OneOkButton;
        var closeHint = PadDependant<UITutorialPadDependant>(dialog.gameObject, "ClosePadHint", true);
        closeHint.tutorialDialog = dialog;
        closeHint.dialogType = DialogType.NormalButtons;

        var text = root.GetComponentsInChildren<UIDialog>(true).First().textMessage.gameObject.AddComponent<UIScreenDependant>();
        text.Inches = 5f;
        text.FontMultiplier = 1.25f;
    }

    // ---- the maps ----

    /// <summary>
    /// The free-fly camera: a rig that takes the map's camera (CameraController's) as its child and
    /// moves it by the pad's axes. Its Awake adds its input chain: the left stick (InputAnalogLeft,
    /// an InputAnalog reading PadController's axes) through InputXYDeadZone, InputXYScale and
    /// InputXYSmoothy to the RawPanner (a Panner); the right stick (InputAnalogRight) through the
    /// same three (each an InputXY) to the RawRotator (a Rotator); the triggers (InputAxis) through
    /// InputFloatScale and InputFloatSmoothy (each an InputFloat) to the RawElevator (an Elevator).
    /// Nothing in the game turns it on: it lies in the test arena inactive, as a developer's tool
    /// the editor switches on.
    /// </summary>
    static void FreeFlyCamera(string sceneName)
    {
        if (sceneName != "3x3_arena_test")
            return;
        var rig = new GameObject("FreeFlyCamera");
        rig.transform.position = new Vector3(0f, 10f, 0f);
        rig.SetActive(false);
        rig.AddComponent<CameraFreeFlyController>();
    }
}
