/*
 * Abstract base component that turns player input into hero actions: activating and upgrading
 * skills, using consumables, teleporting, pinging and cycling attack targets. Each action goes to
 * the input dispatcher, and subscribers are told through events. The hero and dispatcher are
 * fetched lazily from PlayerManager. A targeted skill or item is not fired at once; it is held in
 * CurrentTargetSkill (and SlotWithSkillItem for items), and the dispatch for a held item happens
 * in UseItemOnDraw when a draw gesture ends. Input stays locked from Awake until GameManager
 * raises its players-unlocked event, which reaches this class only after RegisterEvents has
 * subscribed to it.
 */
using System;
using UnityEngine;
using Assets._Common;
using Assets._Controllable;
using Assets._Controller;
using Assets._Controller.Dispatcher;
using Assets._Effect.Level;
using Assets._Effect.LevelImpl;
using Assets._Manager;
using Assets._Inventory.New;
using Assets._Stats;
using Assets.game;
using Assets._Controllable.BasicEntity;
using _GUI._Daikon.HUD;

public abstract class InputController : MonoBehaviour, IInputController
{
    /// <summary>
    /// Static, so all instances share it. Once an Escape press has closed or opened a UI element,
    /// it blocks further Escape handling until Update sees the key released.
    /// </summary>
    public static bool ControlFocusUsed;
    protected IHeroControllable hero;
    protected IHeroInputDispatcher inputDispatcher;
    
    // current skill waiting caught
    protected Skill currentTargetSkill;

    // last used item's skill
    protected ItemSlot slotWithSkillItem;
    
    /// <summary>
    /// Cleared only by OnPlayersUnlockedEvent. While it is true, ActivateSkill reports failure and
    /// CastSkill, CastTeleport and ActivatePing do nothing. UseConsumable and UpgradeSkill do not
    /// check it.
    /// </summary>
    protected bool isLocked = true;

    public event Action<int> onSkillActivate;

    public event Action<int> onSkillActivateFailed;

    public event Action<int> onSkillUpgrade;

    public event Action<int> onConsumableUse;

    public event Action<int> onConsumableUseFailed;

    public event Action onSkillCast;

    public event Action onTeleportCast;

    public event Action onPingActivate;

    public event Action<Skill> onCurrentTargetSkillSet;

    /// <summary>
    /// Resolves the local hero on first access and caches it. A null result is not cached, so the
    /// lookup repeats until a hero exists.
    /// </summary>
    protected IHeroControllable Hero
    {
        get
        {
            if (hero == null) hero = PlayerManager.instance.LocalHero;

            return hero;
        }
    }

    /// <summary>
    /// Resolved and cached the same way as Hero.
    /// </summary>
    protected IHeroInputDispatcher InputDispatcher
    {
        get
        {
            if (inputDispatcher == null) inputDispatcher = PlayerManager.InputDispatcher;
            
            return inputDispatcher;
        }
    }

    public bool IsLocked
    {
        get { return isLocked; }
    }

    public Skill CurrentTargetSkill
    {
        get
        {
            return currentTargetSkill;
        }

        // Hides the range circle of the previous skill and shows the new one before storing it.
        // Assigning null hides the circle and still raises onCurrentTargetSkillSet with null.
        set
        {
            if (currentTargetSkill != null)
                currentTargetSkill.SetCircleRangeVisibility(false);

            if (value != null)
                value.SetCircleRangeVisibility(true);

            currentTargetSkill = value;

            // A TargetSupport or TargetAny skill restores the hero's clickable object to unit
            // scale. Any other value, including null, shrinks it to 0.0001 unless the client is a
            // spectator.
            if (Hero != null && currentTargetSkill != null && (currentTargetSkill.Type == SkillType.TargetSupport || currentTargetSkill.Type == SkillType.TargetAny))
                Hero.LocalEntity.clickableObject.transform.localScale = Vector3.one;
            else if (!NetworkManager.instance.Spectator && Hero != null)
                Hero.LocalEntity.clickableObject.transform.localScale = new Vector3(0.0001f, 0.0001f, 0.0001f);

            if (onCurrentTargetSkillSet != null)
                onCurrentTargetSkillSet(value);
        }
    }

    public ItemSlot SlotWithSkillItem
    {
        get
        {
            return slotWithSkillItem;
        }

        set
        {
            slotWithSkillItem = value;
        }
    }

    public abstract IJoystick Joystick { get; }

    /// <summary>
    /// Deactivates the GameObject, so Update does not run until Enable is called.
    /// </summary>
    protected virtual void Awake()
    {
        Disable();

        isLocked = true;
    }

    protected virtual void Start()
    {
    }

    /// <summary>
    /// Escape closes the topmost game element during play and the topmost menu element otherwise.
    /// The key-up check runs after the key-down check, so the flag is cleared only once the key is
    /// released.
    /// </summary>
    protected virtual void Update()
    {
        if ((ReferenceEquals(PersistentSingleton<GameStateManager>.instance, null)))
            return;

        if (!ControlFocusUsed)
        {
            if (GameStateManager.Current.Type == GameStateType.PlayingGame)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                    ToggleCurrentGameElement();
            }
            else
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                    ToggleCurrentMenuElement();
            }
        }

        if (Input.GetKeyUp(KeyCode.Escape))
            ControlFocusUsed = false;
    }

    /// <summary>
    /// Checks elements in a fixed priority order. A visible dialog that is not disposable stops the
    /// chain without setting the flag. When nothing is open, the final branch toggles the options
    /// panel, so Escape opens it.
    /// </summary>
    protected void ToggleCurrentGameElement()
    {
        if (_GUI._Daikon.Popup.UIDialog.instance.IsVisible)
        {
            if (_GUI._Daikon.Popup.UIDialog.instance.IsDisposable())
            {
                _GUI._Daikon.Popup.UIDialog.instance.Hide();
                ControlFocusUsed = true;
            }
        }
        else if (PersistentSingleton<GUIManager>.instance.GameLayout.HUDOptions.IsVisible)
        {
            PersistentSingleton<GUIManager>.instance.GameLayout.HUDOptions.Toggle();
            ControlFocusUsed = true;
        }
        else if (_GUI._Daikon.Popup.UITutorialDialog.instance.IsVisible)
        {
            _GUI._Daikon.Popup.UITutorialDialog.instance.CloseByKey();
            ControlFocusUsed = true;
        }
        else if (PersistentSingleton<GUIManager>.instance.GameLayout.HUDShop.IsVisible)
        {
            PersistentSingleton<GUIManager>.instance.GameLayout.HUDShop.Hide();
            ControlFocusUsed = true;
        }
        else
        {
            PersistentSingleton<GUIManager>.instance.GameLayout.HUDOptions.Toggle();
            ControlFocusUsed = true;
        }
    }

    /// <summary>
    /// Same priority chain as ToggleCurrentGameElement but without the final fallback, so it only
    /// closes elements and never opens options.
    /// </summary>
    protected void HideCurrentGameElement()
    {
        if (_GUI._Daikon.Popup.UIDialog.instance.IsVisible)
        {
            if (_GUI._Daikon.Popup.UIDialog.instance.IsDisposable())
            {
                _GUI._Daikon.Popup.UIDialog.instance.Hide();
                ControlFocusUsed = true;
            }
        }
        else if (PersistentSingleton<GUIManager>.instance.GameLayout.HUDOptions.IsVisible)
        {
            PersistentSingleton<GUIManager>.instance.GameLayout.HUDOptions.Toggle();
            ControlFocusUsed = true;
        }
        else if (_GUI._Daikon.Popup.UITutorialDialog.instance.IsVisible)
        {
            _GUI._Daikon.Popup.UITutorialDialog.instance.CloseByKey();
            ControlFocusUsed = true;
        }
        else if (PersistentSingleton<GUIManager>.instance.GameLayout.HUDShop.IsVisible)
        {
            PersistentSingleton<GUIManager>.instance.GameLayout.HUDShop.Hide();
            ControlFocusUsed = true;
        }
    }

    /// <summary>
    /// Menu-side priority chain. The news menu is null-checked before its visibility is read. If no
    /// branch matches, the flag stays false.
    /// </summary>
    protected void ToggleCurrentMenuElement()
    {
        if (_GUI._Daikon.Popup.UIDialog.instance.IsVisible)
        {
            if (_GUI._Daikon.Popup.UIDialog.instance.IsDisposable())
            {
                _GUI._Daikon.Popup.UIDialog.instance.Hide();
                ControlFocusUsed = true;
            }
        }
        else if (_GUI._Daikon.Popup.UITutorialDialog.instance.IsVisible)
        {
            _GUI._Daikon.Popup.UITutorialDialog.instance.CloseByKey();
            ControlFocusUsed = true;
        }
        else if (_GUI._Daikon.Menu.UINewsMenu.instance != null && _GUI._Daikon.Menu.UINewsMenu.instance.IsVisible)
        {
            _GUI._Daikon.Menu.UINewsMenu.instance.ToggleQuitGame();
            ControlFocusUsed = true;
        }
        else if (_GUI._Daikon.Menu.UILogin.instance.IsVisible)
        {
            _GUI._Daikon.Menu.UILogin.instance.ToggleQuitGame();
            ControlFocusUsed = true;
        }
        else if (_GUI._Daikon.Menu.UITutorial.instance.IsVisible)
        {
            _GUI._Daikon.Menu.UITutorial.instance.ToggleQuitGame();
            ControlFocusUsed = true;
        }
        else if(Assets._GUI._Daikon.Popup.UIRewardDialog.instance.IsVisible)
        {
            Assets._GUI._Daikon.Popup.UIRewardDialog.instance.Close();
            ControlFocusUsed = true;
        }
        else if (Assets._GUI._Daikon.Menu.Summary.UISummary.instance.IsVisible)
        {
            Assets._GUI._Daikon.Menu.Summary.UISummary.instance.Close();
            ControlFocusUsed = true;
        }
    }

    /// <summary>
    /// Subscribed in RegisterEvents. This is the only place in this class that unlocks input.
    /// </summary>
    void OnPlayersUnlockedEvent()
    {
        isLocked = false;
    }

    public void Enable()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
    }

    public void Disable()
    {
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Maps a skill index to a UI slot. Indices 0 to 2 map to themselves, and higher ones use
    /// (index - 1) % 3. For example, 3 maps to 2, 4 to 0, 5 to 1 and 6 to 2.
    /// </summary>
    public bool IsSkillOnSlot(int index, int slot)
    {
        if (index < 3) return slot == index;
        return slot == (index - 1) % 3;
    }

    public bool IsSkillAvailable(int i)
    {
        return IsSkillAvailable(i, Hero);
    }

    /// <summary>
    /// Reports whether skill i can be upgraded. It requires unspent skill points and a game state
    /// other than AfterGame. Slots 0 and 1, and any slot when NotUsingUltimateSkill is true, can
    /// rise until level 4. Otherwise slot 2 goes from level 0 at hero level 4 and from level 1 at
    /// hero level 8, and never beyond that. For example, a level 6 hero with slot 2 at level 1 gets
    /// false. Indices above 2 get false unless NotUsingUltimateSkill is true.
    /// </summary>
    public static bool IsSkillAvailable(int i, IHeroControllable hero)
    {
        if(hero == null)
        {
            Debug.LogError("[InputController] Null selectedHero");
            return false;
        }

        if (hero.AviableSkillPoints > 0 && GameStateManager.Current.Type != GameStateType.AfterGame)
        {
            if (i == 0 || i == 1 || hero.NotUsingUltimateSkill)
            {
                return Skill.GetSkillForHero(i, hero).Level < 4;
            }
            else if (i == 2)
            {
                switch (Skill.GetSkillForHero(i, hero).Level)
                {
                    case 0: return hero.Lvl >= 4;
                    case 1: return hero.Lvl >= 8;
                    default: return false;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Each early guard raises onSkillActivateFailed: missing or dead hero, locked input, a locally
    /// locked skill, the same skill already queued, or a skill that cannot be activated.
    /// </summary>
    public void ActivateSkill(int index)
    {
        if (Hero == null || !Hero.IsAlive || isLocked)
        {
            if (onSkillActivateFailed != null)
                onSkillActivateFailed(index);

            return;
        }

        // Returns silently, with no event, while a draw gesture is being held.
        if (DrawSkillCatcher.instance.IsPointerHeld)
            return;

        Skill skill = Skill.GetSkillForHero(index, Hero);

        if (skill.LocallyLocked)
        {
            if (onSkillActivateFailed != null) onSkillActivateFailed(index);
            return;
        }

        if (Hero.SkillInQueue != null && Hero.SkillInQueue.MyId == skill.MyId)
        {
            if (onSkillActivateFailed != null) onSkillActivateFailed(index);
            return;
        }

        // deactivate skill
        if (CurrentTargetSkill == skill)
        {
            CurrentTargetSkill = null;
            return;
        }

        if (skill != null && !skill.IsActivable)
        {
            if (onSkillActivateFailed != null) onSkillActivateFailed(index);
            return;
        }

        // Clears any pending target skill, item slot and draw state before the new skill is
        // processed. This also hides the previous range circle.
        CurrentTargetSkill = null;
        SlotWithSkillItem = null;
        DrawSkillCatcher.instance.Reset();

        // For each listed energy type, a cost above Hero.Mana stops the cast. In that case the
        // success event onSkillActivate is raised, not the failure event.
        if (Hero.SkillEnergyType == EnergyType.Mana || Hero.SkillEnergyType == EnergyType.Focus || Hero.SkillEnergyType == EnergyType.Stamina)
        {
            if (skill.ManaCost > Hero.Mana)
            {
                if (onSkillActivate != null) onSkillActivate(index);
                return;
            }
        }
        if (Hero.SkillEnergyType == EnergyType.Leadership)
        {
            if (skill.ManaCost > Hero.Mana)
            {
                if (onSkillActivate != null) onSkillActivate(index);
                return;
            }
        }
        if (Hero.SkillEnergyType == EnergyType.Rage)
        {
            if (skill.ManaCost > Hero.Mana)
            {
                if (onSkillActivate != null) onSkillActivate(index);
                return;
            }
        }

        // activate skill
        if (skill.TargetingType == Skill.TargetType.None)
        {
            //is this a skill, which uses item
            if (SlotWithSkillItem != null && SlotWithSkillItem.Item != null)
            {
                InputDispatcher.UseItem(SlotWithSkillItem.ItemId, SlotWithSkillItem.Id, null);
                SlotWithSkillItem = null;
                CurrentTargetSkill = null;
            }
            else if (skill.Type != SkillType.Aura || skill.WorkTime > 0)
            {
                // An aura whose WorkTime is not positive dispatches nothing, yet onSkillActivate
                // is still raised at the end.
                InputDispatcher.UseSkill(skill, (SkillParams)null);
                CurrentTargetSkill = null;
            }

        }
        else
        {
            // An entity-targeted skill fires immediately only if a selected entity exists and
            // IsSelectedEntityEnemy is true. It must also either be TargetAny, or have "same team
            // as hero" equal to "skill is TargetSupport".
            if (skill.TargetingType == Skill.TargetType.Entity
                && (SelectionManager.instance.SelectedEntity != null) && SelectionManager.instance.IsSelectedEntityEnemy
                && ((SelectionManager.instance.SelectedEntity.EntityTeam == Hero.EntityTeam) == (skill.Type == SkillType.TargetSupport)
                    ||
                    (skill.Type == SkillType.TargetAny)))
            {
                if (SlotWithSkillItem != null && SlotWithSkillItem.Item != null)
                {
                    SkillParams skillParams = InputDispatcher.EmptySkillParams;

                    skillParams.targetEntity = SelectionManager.instance.SelectedEntity;

                    InputDispatcher.UseItem(SlotWithSkillItem.ItemId, SlotWithSkillItem.Id, skillParams);
                    SlotWithSkillItem = null;
                    CurrentTargetSkill = null;
                }
                else
                {
                    InputDispatcher.UseSkill(skill, SelectionManager.instance.SelectedEntity);
                    CurrentTargetSkill = null;
                }
            }
            else
            {
                // Holds the skill as pending, which shows its range circle, until a target is
                // supplied later.
                CurrentTargetSkill = skill;
            }
        }

        if (onSkillActivate != null)
            onSkillActivate(index);
    }
    
    /// <summary>
    /// The slot and the HUD button share the same index. An inactive button, an empty slot or
    /// locked items return without any event. A dead hero or an already activated button raises
    /// onConsumableUseFailed. Every path past the early returns ends by raising onConsumableUse,
    /// failures included.
    /// </summary>
    public void UseConsumable(int index)
    {
        if (Hero == null) return;
        
        ConsumableInventory cInv = (ConsumableInventory)Hero.ConsumableInventory;
        ItemSlot slot = cInv.GetSlot(index);
        _GUI._Daikon.Item.HUDPlayerEquipmentItem button = HUDConsumables.instance.consumablesList[index];

        if (!button.IsActive)
            return;

        if (slot == null || slot.Item == null || cInv.ItemsLocked)
            return;

        Item item = slot.Item;

        if (slot != null && Hero.State != EntityState.Dead && button.IsActive)
        {
            if (!(HUDConsumables.instance.consumablesList[index].ButtonActivated))
            {

                // Items whose active skill needs a target toggle targeting instead of firing.
                // Pressing again while that skill is pending cancels it. Otherwise the skill and
                // slot are stored for UseItemOnDraw.
                if (slot != null && slot.Item != null && item != null && item.ActiveSkill != null && item.ActiveSkill.TargetingType != Skill.TargetType.None)
                {
                    if (!item.ActiveSkill.LocallyLocked)
                    {
                        if (Hero.ItemInQueue == null || (Hero.ItemInQueue != null && Hero.ItemInQueue.Id != item.Id))
                        {
                            if (CurrentTargetSkill == item.ActiveSkill)
                            {
                                CurrentTargetSkill = null;
                                SlotWithSkillItem = null;
                            }
                            else
                            {
                                CurrentTargetSkill = item.ActiveSkill;
                                SlotWithSkillItem = slot;
                            }
                        }
                        else
                        {
                            if (onConsumableUseFailed != null)
                                onConsumableUseFailed(index);
                        }
                    }
                    else
                    {
                        if (onConsumableUseFailed != null)
                            onConsumableUseFailed(index);
                    }
                }
                else
                {
                    // An untargeted item is marked active on the HUD and dispatched at once.
                    if (InputDispatcher != null)
                    {
                        HUDConsumables.instance.ActivateButtonsWithItem(slot, slot.ItemId);
                        InputDispatcher.UseItem(slot.ItemId, slot.Id, null);
                    }
                }
            }
            else
            {
                if (onConsumableUseFailed != null)
                    onConsumableUseFailed(index);
            }
        }
        else
        {
            if (onConsumableUseFailed != null)
                onConsumableUseFailed(index);
        }

        if (onConsumableUse != null)
            onConsumableUse(index);
    }
    
    /// <summary>
    /// Handler for the end of a draw gesture, and it acts only when an item slot is pending. Pos
    /// targeting sends only the end point as targetPosition, and other types send both start and
    /// end. Clearing the pending slot and skill afterwards hides the range circle and stops a
    /// repeat dispatch.
    /// </summary>
    void UseItemOnDraw(Skill skill, Vector3 beg, Vector3 end)
    {
        if (skill == null || SlotWithSkillItem == null || SlotWithSkillItem.ItemId == null)
            return;

        SkillParams skillParams = InputDispatcher.EmptySkillParams;

        if (skill.TargetingType == Skill.TargetType.Pos)
        {
            skillParams.targetPosition = end;
        }
        else
        {
            skillParams.startPosition = beg;
            skillParams.endPosition = end;
        }

        InputDispatcher.UseItem(SlotWithSkillItem.ItemId, SlotWithSkillItem.Id, skillParams);
        SlotWithSkillItem = null;
        CurrentTargetSkill = null;
    }

    /// <summary>
    /// The index is a UI slot, and availability is checked with that slot number. The loop looks
    /// for the first hero skill index whose slot matches, raises onSkillUpgrade and then requests
    /// the level increase for that skill index. For example, slot 2 matches skill index 2 before 3.
    /// </summary>
    public void UpgradeSkill(int index)
    {
        if (IsSkillAvailable(index))
        {
            for (int i = 0; i < Hero.GetSkillCount(); i++)
            {
                if (IsSkillOnSlot(i, index))
                {
                    if (onSkillUpgrade != null) onSkillUpgrade(index);
                    PlayerManager.InputDispatcher.IncreaseSkillLvl(i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Only raises onSkillCast; the cast itself is left to subscribers.
    /// </summary>
    public void CastSkill()
    {
        if (isLocked) return;

        if (onSkillCast != null)
            onSkillCast();
    }

    public void CastTeleport()
    {
        if (Hero == null || !Hero.IsAlive || isLocked) return;
        // Silence or stun also blocks teleporting, and no event is raised then.
        if (Hero.IsSilenced || Hero.IsStunned) return;

        InputDispatcher.Teleport();

        if (onTeleportCast != null) onTeleportCast();
    }

    public void ActivatePing()
    {
        if (!PingTargetManager.instance.IsActivable || isLocked || Hero == null || !Hero.IsAlive) return;

        // Each call flips ping target catching on or off.
        PingTargetManager.instance.IsCatchingTarget = !PingTargetManager.instance.IsCatchingTarget;

        if (onPingActivate != null)
            onPingActivate();
    }

    public void ToggleTarget(EType type)
    {
        if (InputDispatcher == null)
            return;

        InputDispatcher.AttackNextTarget(type);
    }

    /// <summary>
    /// The (bool) casts test that the Unity singletons exist. Each call adds one more handler, so
    /// pair it with UnregisterEvents. Input stays locked if this is never called while GameManager
    /// exists.
    /// </summary>
    public virtual void RegisterEvents()
    {
        if ((bool)GameManager.instance)
        {
            GameManager.instance.onPlayersUnlockedEvent += OnPlayersUnlockedEvent;
        }

        if ((bool)DrawSkillCatcher.instance)
        {
            DrawSkillCatcher.instance.onDrawEnd += UseItemOnDraw;
        }
    }

    public virtual void UnregisterEvents()
    {
        if ((bool)GameManager.instance)
        {
            GameManager.instance.onPlayersUnlockedEvent -= OnPlayersUnlockedEvent;
        }

        if ((bool)DrawSkillCatcher.instance)
        {
            DrawSkillCatcher.instance.onDrawEnd -= UseItemOnDraw;
        }
    }
}
