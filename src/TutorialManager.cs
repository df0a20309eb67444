/*
 * Singleton that decides which tutorials are live. Start loads a semicolon-separated list of
 * finished tutorial type names from PlayerPrefs and registers two fixed lists of tutorial types.
 * One list is created on each game-start event; the other is created after each level load, once
 * the profile menu exists or 15 seconds pass. A type is skipped if its name is in the done list or
 * its Init returns false. Live tutorials report back through onTutorialFinish, which removes them
 * and, when the player chose so, appends and saves their name.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using _GUI._Daikon.Menu.Profile;
using Assets._Controller;
using Assets._Manager;
using Assets._Texture;
using Assets._Tutorial;
using Assets.game;
using Assets.spell;
using Assets.team;

using UnityEngine;

public class TutorialManager : Singleton<TutorialManager>
{
    #region Consts

    /// <summary>
    /// Must be "TutorialDoneList"
    /// </summary>
    public const string playerPrefName = "TutorialDoneList";

    #endregion

    #region Properties

    /// <summary>
    /// Read by Tutorial to slow time around popups, and by the bot difficulty setter.
    /// </summary>
    public bool isTutorialModeOn = false;

    public Transform tutorialGroundCircle;
    public Transform tutorialCpSelect;

    /// <summary>
    /// Type names separated by ';'. Starting from the default ';', saving a type whose name is A
    /// gives ';A;'.
    /// </summary>
    public string tutorialDoneList = ";";

    private List<Type> tutorialOnGameStartClasses;

    private List<Type> tutorialOnLevelLoadClasses;
    
    // Tutorials on current screen
    private List<Tutorial> currentLevelLoadTutorials;
    /// <summary>
    /// Both lists stay null until their first reinit; a level load while out of game creates both.
    /// </summary>
    private List<Tutorial> currentGameStartTutorials;

    private TutorialBotsDifficultySetter tutorialBotsDifficultySetter;

    public List<Tutorial> CurrentLevelLoadTutorials
    {
        get
        {
            return currentLevelLoadTutorials;
        }
    }

    public List<Tutorial> CurrentGameStartTutorials
    {
        get
        {
            return currentGameStartTutorials;
        }
    }

    #endregion

    #region MonoBehaviour functions

    private void Start()
    {
        // Loaded in Start, so an earlier ClearAndEnableTutorialMode call is overwritten here.
        tutorialDoneList = PlayerPrefs.GetString(playerPrefName, ";");

        // Tutorials on game start
        tutorialOnGameStartClasses = new List<Type>();
        tutorialOnGameStartClasses.Add(typeof(TutorialOnGameStart));
        tutorialOnGameStartClasses.Add(typeof(TutorialOnGameUnlock));
        tutorialOnGameStartClasses.Add(typeof(TutorialOnSkillUpgrade));
        tutorialOnGameStartClasses.Add(typeof(TutorialOnTooltipSkillHide));
        tutorialOnGameStartClasses.Add(typeof(TutorialOnNearConquest));
        tutorialOnGameStartClasses.Add(typeof(TutorialOnAfterConquesting));
        tutorialOnGameStartClasses.Add(typeof(TutorialOnTooltipPointsHide));
        tutorialOnGameStartClasses.Add(typeof(TutorialOnTooltipMapHide));
        tutorialOnGameStartClasses.Add(typeof(TutorialOnNearEnemy));
        tutorialOnGameStartClasses.Add(typeof(TutorialOnBattleEnd));
        tutorialOnGameStartClasses.Add(typeof(TutorialOnDeath));
        tutorialOnGameStartClasses.Add(typeof(TutorialInGameShopBuy));
        tutorialOnGameStartClasses.Add(typeof(TutorialOnGameEnd));

        GameManager.instance.onGameStartEvent += OnGameStart;

        // Tutorials on level load
        tutorialOnLevelLoadClasses = new List<Type>();
        tutorialOnLevelLoadClasses.Add(typeof(TutorialCharacterSkills));
        tutorialOnLevelLoadClasses.Add(typeof(TutorialCharacterProfile));
        tutorialOnLevelLoadClasses.Add(typeof(TutorialCharacterInventory));
        tutorialOnLevelLoadClasses.Add(typeof(TutorialCharacterProfileSelection));
        tutorialOnLevelLoadClasses.Add(typeof(TutorialRoomLobby));
        tutorialOnLevelLoadClasses.Add(typeof(TutorialBombNPotion));

        AddTutorialBotsDifficultySetter();
    }

    private void AddTutorialBotsDifficultySetter()
    {
        // Initialize returns the component itself, so adding, subscribing and storing fit in one
        // statement.
        this.tutorialBotsDifficultySetter = gameObject.AddComponent<TutorialBotsDifficultySetter>().Initialize();
    }

    private void ReinitOnLevelLoad()
    {
        // A level load before Start has filled the types does nothing.
        if (tutorialOnLevelLoadClasses == null)
            return;

        // Out of game, any earlier game-start tutorials are dropped by giving that list a new,
        // empty instance.
        if (GameStateManager.Current.IsOutGame)
            currentGameStartTutorials = new List<Tutorial>();

        currentLevelLoadTutorials = new List<Tutorial>();

        foreach (var tut in tutorialOnLevelLoadClasses)
        {
            InitTut(tut, false);
        }
    }

    private void ReinitOnGameStart()
    {
        // Replaces the list rather than adding to it.
        currentGameStartTutorials = new List<Tutorial>();

        foreach (var tut in tutorialOnGameStartClasses)
        {
            InitTut(tut, true);
        }
    }

    /// <summary>
    /// Init tutorial and deny why not
    /// </summary>
    /// <param name="tutType">Type of tutotial</param>
    /// <param name="onGameStart">
    ///   Init on game start or in designated scene?
    /// </param>
    private void InitTut(Type tutType, bool onGameStart)
    {
        string tutTypeName = tutType.ToString();
        // Whole names are matched: splitting ';A;B;' gives "", "A", "B" and "", so a name that
        // only contains A does not count as done.
        if (Array.IndexOf(tutorialDoneList.Split(';'), tutTypeName) >= 0)
            return;

        // Uses the type's public parameterless constructor.
        Tutorial tut = (Tutorial)Activator.CreateInstance(tutType);
        if (tut.Init() == false)
            return;

        tut.onTutorialFinish += OnTutorialFinish;

        if (onGameStart)
            currentGameStartTutorials.Add(tut);
        else
            currentLevelLoadTutorials.Add(tut);
    }

    private void OnTutorialFinish(Tutorial tut, bool dontShowAgain)
    {
        if (dontShowAgain)
        {
            // Only a don't-show-again choice is saved; any other finish just removes the tutorial,
            // and it can be created again at the next reinit.
            tutorialDoneList += tut.GetType().ToString() + ";";
            PlayerPrefs.SetString(playerPrefName, tutorialDoneList);
        }

        // Removes from both lists because the caller does not say which one holds the tutorial.
        // Both lists must already exist.
        currentLevelLoadTutorials.Remove(tut);
        currentGameStartTutorials.Remove(tut);
    }

    private void OnLevelWasLoaded(int level)
    {
        StartCoroutine(ReinitOnLoadCoroutine());
    }

    private IEnumerator ReinitOnLoadCoroutine()
    {
        // Waits one second, then checks at each end of frame for the profile menu, for up to 15
        // seconds. Reinit runs whether or not the menu appears.
        yield return new WaitForSeconds(1);

        var startTime = Time.time;

        // Example: with startTime 3, the wait ends by Time.time 18 at the latest.
        while (UIProfileMenu.instance == null && startTime + 15 > Time.time)
        {
            yield return new WaitForEndOfFrame();
        }

        ReinitOnLevelLoad();
    }

    private void OnGameStart()
    {
        ReinitOnGameStart();
    }

    #endregion

    protected override void OnDestroy()
    {
        // The bot difficulty setter removes its own subscription in its OnDestroy.
        if (GameManager.instance != null)
            GameManager.instance.onGameStartEvent -= OnGameStart;

        base.OnDestroy();
    }

    /// <summary>
    /// Find active tutorial for type
    /// </summary>
    /// <param name="tutorialType">Type of tutorial to find</param>
    /// <returns>Null if fail. Find tut if success</returns>
    public Tutorial GetTutorial(Type tutorialType)
    {
        // Needs both lists to exist. Matching is by exact type, and game-start tutorials are
        // searched first.
        foreach (var tut in currentGameStartTutorials)
        {
            if (tut.GetType() == tutorialType)
                return tut;
        }

        foreach (var tut in currentLevelLoadTutorials)
        {
            if (tut.GetType() == tutorialType)
                return tut;
        }

        return null;
    }

    /// <summary>
    /// Clears the list only in memory; PlayerPrefs keeps the old string until the next saved
    /// finish. That save then writes 'A;', which still splits to a matching A.
    /// </summary>
    public void ClearAndEnableTutorialMode()
    {
        isTutorialModeOn = true;
        tutorialDoneList = String.Empty;
    }
}
