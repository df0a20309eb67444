/*
 * Drives the skill bar of the selected hero. It maps the skillItems slots to the hero's skills,
 * and each frame pushes level, cooldown fraction, energy shortfall, queued and targeted state into
 * them. It also does the same for the teleport and ping buttons. Button presses go through
 * OnSkillButtonStateChanged and OnSkillButtonClick. A press held for buttonHoldTime opens
 * HUDSkillTooltip and clears buttonPressed, so releasing it does not cast. Controller events
 * received between OnEnable and OnDisable trigger feedback: deny sounds, quick messages and hiding
 * the plus buttons. SelectEntity must be called for Update to do anything, because it sets
 * selectedHero and, through Refresh, isInited.
 */
using System;
using UnityEngine;
using Assets._Manager;
using _GUI._Daikon.HUD.Item;
using Assets._Inventory.New;
using System.Collections;
using Assets._Controllable.BasicEntity;
using Assets.game;

namespace _GUI._Daikon.HUD
{
public class HUDSkills : HUDElement
{
	public static HUDSkills instance;
	/// <summary>
	/// Raised after the upgrade request, with the clicked control and its slot item.
	/// </summary>
	public event Action<dfControl, SkillHUDItem> onPlusButtonClick;
	public Shader shaderGrayscale;
	public SkillHUDItem teleportButton;
	public SkillHUDItem pingButton;
	public SkillHUDItem[] skillItems;
	/// <summary>
	/// The number of seconds a skill button must be held before its tooltip opens.
	/// </summary>
	private float buttonHoldTime = 0.25f;
	private bool isInited = false;
	/// <summary>
	/// Set on press and cleared by a click, by the tooltip opening, or by a plus-button click. A
	/// click only casts while it is still set.
	/// </summary>
	private bool buttonPressed = false;
	private float buttonHoldStartTime;
	private dfButton currentPressedButton;
	private _GUI._Daikon.Item.HUDPlayerEquipmentItem currentTargetItem;
	/// <summary>
	/// The last stance seen. When the hero's stance differs, Update rebuilds the slots.
	/// </summary>
	private int currentStance = 0;
	private IHeroControllable selectedHero;
	/// <summary>
	/// True while the select-target prompt of unlimited duration is showing. Update hides the
	/// prompt once no skill is awaiting a target.
	/// </summary>
	private bool shownSelectTarget;

	public bool Inited { get { return isInited; } }

	protected override void Awake()
	{
		base.Awake();
		instance = this;

		DebugConsole.RegisterCommand ("nextlvl", NextLevel);
	}

	void OnDestroy ()
	{
		instance = null;
	}

	/// <summary>
	/// If the controller does not exist yet when this runs, no handlers are attached until the
	/// component is enabled again. OnDisable mirrors this check.
	/// </summary>
	public void OnEnable()
	{
        if (InputManager.Controller == null)
        {
            return;
        }

		InputManager.Controller.onSkillActivate += OnSkillActivate;
		InputManager.Controller.onSkillActivateFailed += OnSkillActivateFailed;
		InputManager.Controller.onSkillUpgrade += OnSkillUpgrade;
		InputManager.Controller.onTeleportCast += OnTeleportCast;
	}

	public void OnDisable()
	{
        if (InputManager.Controller == null)
        {
            return;
        }

		InputManager.Controller.onSkillActivate -= OnSkillActivate;
		InputManager.Controller.onSkillActivateFailed -= OnSkillActivateFailed;
		InputManager.Controller.onSkillUpgrade -= OnSkillUpgrade;
		InputManager.Controller.onTeleportCast -= OnTeleportCast;
	}

	/// <summary>
	/// Each item's Slot is set to its array index. This index is used by GetSkillForHero,
	/// ActivateSkill, UpgradeSkill and the tooltip.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		for (int i = 0; i < skillItems.Length; i++)
		{
			skillItems[i].Slot = i;
			skillItems[i].Shader = shaderGrayscale;
		}
		teleportButton.Cooldown = 0f;
		pingButton.Cooldown = 0f;
		HidePlusSkillButtons();
	}

	/// <summary>
	/// The debug console command adds exactly one level's worth of experience to the local hero. It
	/// ignores its arguments and returns an empty string as its output.
	/// </summary>
	private static object NextLevel(string[] args)
	{
		PlayerManager.instance.LocalHero.Exp += PlayerManager.instance.LocalHero.NextLevelExp;

		return String.Empty;
	}

	/// <summary>
	/// Without a selected hero, the bar stays hidden.
	/// </summary>
	public override void Show ()
	{
		if(selectedHero == null)
			return;

		base.Show ();
	}

	public void ResetCooldown()
	{
		for (int i = 0; i < skillItems.Length; i++)
		{
			var skill = Skill.GetSkillForHero(i, selectedHero);
			skill.ResetCooldown();
		}
	}

	/// <summary>
	/// With no hero, isInited is cleared, which turns Update into a no-op. Otherwise every slot
	/// gets its skill and icon, and its cooldown overlay is reset to 0.
	/// </summary>
	public void Refresh()
	{
		if(selectedHero == null)
		{
			isInited = false;
			return;
		}

		isInited = true;

		//get number of skills from hero
		for (int i = 0; i < skillItems.Length; i++)
		{
			var skill = Skill.GetSkillForHero(i, selectedHero);
			skillItems[i].Skill = skill;
			skillItems[i].Icon = skill.Icon;
			skillItems[i].Cooldown = 0f;
			skillItems[i].SetLevel(skill.Level, false);
		}
	}

	private void Update()
	{
		//update skill queue
		//update gui buttons
		if(!isInited)
			return;

		if(GameStateManager.Current.Type != GameStateType.PlayingGame)
			return;

		// Once the controller is no longer waiting for a skill target, the remembered equipment
		// item target is cleared as well.
		if(InputManager.Controller.CurrentTargetSkill == null && CurrentTargetItem != null)
			CurrentTargetItem = null;
			
		pingButton.isTarget = Singleton<PingTargetManager>.instance.IsCatchingTarget;

		//refresh hud on changing stance
		if (selectedHero.Stance != currentStance)
		{
			//refresh hud_skills
			Refresh();
			currentStance = selectedHero.Stance;
		}

		//show select target message on no selected skill
		if(InputManager.Controller.CurrentTargetSkill == null && GUIManager.instance.GameLayout != null && shownSelectTarget)
		{
			GUIManager.instance.GameLayout.HUDQuickMessage.Hide();
			shownSelectTarget = false;
		}

		// The loop is bounded by both the hero's skill count and the slot count. Slots beyond the
		// hero's skill count are not refreshed here.
		for (int i = 0; i < selectedHero.GetSkillCount() && i < skillItems.Length; i++)
		{
			Skill skill = Skill.GetSkillForHero(i, selectedHero);
			// A slot is active only when its skill has been learned, the hero is alive and the
			// match is not over.
			skillItems[i].IsActive = skill.Level > 0 && selectedHero.State != EntityState.Dead && !(GameStateManager.Current.Type == GameStateType.AfterGame);
			skillItems[i].SetLevel(skill.Level, true);

			if(InputManager.Controller.CurrentTargetSkill == skill)
				skillItems[i].isTarget = true;
			else
				skillItems[i].isTarget = false;

			//set activable state
			skillItems[i].Activable = skill.IsActivable || skill.Level == 0;

            // check if skill is on coldime
			float globalCooldownTimestamp = skill.ActivationTime + skill.CoolDown;
			// CooldownLeft runs from 1 down to 0. For example, with ActivationTime 10, CoolDown 8
			// and Time.time 12, it is 1 - 2/8 = 0.75, and the counter shows ceil(18 - 12) = 6.
			// Values of 0.95 or more are skipped, so the overlay appears only after the first 5%
			// of the cooldown (0.4 s here).
			if(Time.time < globalCooldownTimestamp && skill.Level > 0)
			{
				float CooldownLeft = 1f - (Time.time - skill.ActivationTime) / skill.CoolDown;
				if (skillItems[i].Cooldown != CooldownLeft && CooldownLeft < 0.95f)
				{
					skillItems[i].Cooldown = CooldownLeft;
					skillItems[i].CooldownCount = Mathf.CeilToInt(globalCooldownTimestamp - Time.time);
				}
			} else // if skill is not on cooldone
			{
				if (skillItems[i].Cooldown != 0f)
					skillItems[i].Cooldown = 0f;
			}

			if(skillItems[i].IsActive)
			{
				// The out-of-energy state is set only for these five energy types and only while
				// the slot is active. For example, a cost of 50 with 30 energy shows a shortfall
				// of 20.
				if((selectedHero.SkillEnergyType == EnergyType.Leadership || selectedHero.SkillEnergyType == EnergyType.Mana
				    || selectedHero.SkillEnergyType == EnergyType.Rage || selectedHero.SkillEnergyType == EnergyType.Focus
				    || selectedHero.SkillEnergyType == EnergyType.Stamina) && skill.ManaCost > selectedHero.Mana) 
				{
					skillItems[i].Mana = (int)(skill.ManaCost - selectedHero.Mana);
					skillItems[i].IsOOM = true;
				} 
				else
				{
					skillItems[i].IsOOM = false;
				}
			}
			// A slot is marked queued when the hero's queued skill has the same id as this slot's
			// skill.
			skillItems[i].isQueued = selectedHero.SkillInQueue != null && selectedHero.SkillInQueue.MyId == skill.MyId;
		}

		// The teleport overlay shows the remaining share of the cast time. For example, 1.5 s left
		// of a 3 s cast gives 0.5 with a counter of 2.
		if (selectedHero.TeleportTimeLeft < selectedHero.TeleportCastTime)
		{
			float val = selectedHero.TeleportTimeLeft / selectedHero.TeleportCastTime;
			if (teleportButton.Cooldown != val)
			{
				teleportButton.Cooldown = val;
				teleportButton.CooldownCount = Mathf.CeilToInt(selectedHero.TeleportTimeLeft);
			}
		}
		else
		{
			if (teleportButton.Cooldown != 0f)
				teleportButton.Cooldown = 0f;
		}

        // hide ping when unit is dead or game is over
		pingButton.IsActive = selectedHero.State != EntityState.Dead && !(GameStateManager.Current.Type == GameStateType.AfterGame);

		// check if ping is on cooldowm
		float pingGlobalCooldownTimestamp = PingTargetManager.instance.ActivationTime + 6f;
		// Ping uses a fixed 6-second cooldown. If ping was activated at 100 and Time.time is 103,
		// the fraction is 0.5 and the counter shows 3.
		if(Time.time < pingGlobalCooldownTimestamp)
		{
			float pingCooldownLeft = 1f - (Time.time - PingTargetManager.instance.ActivationTime) / 6f;
			if (pingButton.Cooldown != pingCooldownLeft)
			{
				pingButton.Cooldown = pingCooldownLeft;
				pingButton.CooldownCount = Mathf.CeilToInt(pingGlobalCooldownTimestamp - Time.time);
			}
		} else
		{
			if (pingButton.Cooldown != 0f)
				pingButton.Cooldown = 0f;
		}
	}

	/// <summary>
	/// The timer is started by name so that it can be stopped by name on release. Releasing a
	/// different control than the one pressed does not stop it, but any release hides a visible
	/// tooltip.
	/// </summary>
	public void OnSkillButtonStateChanged(dfControl control, dfButton.ButtonState value)
	{
		if(value == dfButton.ButtonState.Pressed)
		{
			buttonPressed = true;
			currentPressedButton = (dfButton)control;

			StartCoroutine("TimerShowTooltip");
		} else
		{
			if(control == currentPressedButton)
				StopCoroutine("TimerShowTooltip");

			if(HUDSkillTooltip.instance != null && HUDSkillTooltip.instance.IsVisible)
				HUDSkillTooltip.instance.Hide();
		}
	}

	/// <summary>
	/// The action runs only if buttonPressed survived until the click. Otherwise, for example after
	/// the hold timer opened the tooltip or while the controller is locked, a deny sound plays. The
	/// slot item is read from the clicked control's parent.
	/// </summary>
	public void OnSkillButtonClick(dfControl control, dfMouseEventArgs mouseEvent)
	{
		if(buttonPressed && !InputManager.Controller.IsLocked)
		{
			buttonPressed = false;

			//if control is skill
			SkillHUDItem skillHUDItem = control.transform.parent.GetComponent<SkillHUDItem>();
			switch(skillHUDItem.type)
			{
				case SkillHUDItemType.Teleport:
					InputManager.Controller.CastTeleport();
					break;
				case SkillHUDItemType.Ping:
					InputManager.Controller.ActivatePing();
					break;
				case SkillHUDItemType.Skill:
				 	InputManager.Controller.ActivateSkill(skillHUDItem.Slot);
					if(DrawSkillCatcher.instance != null)
						DrawSkillCatcher.instance.UpdateMethod();
					break;
			}
		} else
		{
			AudioManager.instance.PlayGUI(GUIAudioEventCode.BUTTON_DENY);
		}

		// Marks the mouse event as used so other handlers do not also process this click.
		mouseEvent.Use();
	}

	private void OnSkillActivateFailed(int index)
	{
		AudioManager.instance.PlayGUI(GUIAudioEventCode.BUTTON_DENY);
	}

	/// <summary>
	/// Runs once after the hold delay. The tooltip opens only if the same button is still pressed
	/// and under the mouse.
	/// </summary>
	private IEnumerator TimerShowTooltip()
	{
		yield return new WaitForSeconds (buttonHoldTime);
		
		if(buttonPressed && currentPressedButton == dfInputManager.ControlUnderMouse && currentPressedButton.State == dfButton.ButtonState.Pressed)
		{
			if(!buttonPressed)
			{
				buttonPressed = true;
				buttonHoldStartTime = Time.time;
			}

			if (Time.time > buttonHoldStartTime + buttonHoldTime && !HUDSkillTooltip.instance.IsVisible)
			{
				//show tooltip
				int nr = currentPressedButton.transform.parent.gameObject.GetComponent<SkillHUDItem>().Slot;
				Debug.Log("Pressed slot: " + nr);
				
				// Out-of-range slot numbers are ignored. Clearing buttonPressed after opening the
				// tooltip keeps the later click from casting the skill.
				if(nr >= 0 && nr < skillItems.Length)
				{
					Debug.Log("Setup tooltip");

					HUDSkillTooltip.instance.Setup(Skill.GetSkillForHero(nr, selectedHero),
					                               currentPressedButton.transform.position, true);
					buttonPressed = false;
				}
			}
		}
	}

	protected void HideSkillTooltip()
	{
		buttonPressed = false;
		HUDSkillTooltip.instance.Hide();
	}

	/// <summary>
	/// Each failed check shows a 2-second message and stops, in this order: silenced or stunned
	/// first, then a shortfall for each energy type. Skills without targeting end here with no
	/// prompt.
	/// </summary>
	public void OnSkillActivate(int index)
	{
		IHeroControllable hero = PlayerManager.instance.LocalHero;
		if(hero == null)
			return;

		//get the skill
		Skill skill = Skill.GetSkillForHero(index, hero);
		if(skill == null || !skill.IsActivable)
			return;

		if(hero.IsSilenced || hero.IsStunned)
		{
			GUIManager.instance.GameLayout.HUDQuickMessage.Show(2f, LanguageManager.GetLocalizedString(LocalizationKey.HUD_SILENCED));
			return;
		}

		if((hero.SkillEnergyType == EnergyType.Mana) && skill.ManaCost > hero.Mana)
		{
			GUIManager.instance.GameLayout.HUDQuickMessage.Show(2f, LanguageManager.GetLocalizedString(LocalizationKey.HUD_NOT_ENOUGH_MANA) + " " + skill.name);
			return;
		}

		if((hero.SkillEnergyType == EnergyType.Leadership) && skill.ManaCost > hero.Mana)
		{
			GUIManager.instance.GameLayout.HUDQuickMessage.Show(2f, LanguageManager.GetLocalizedString(LocalizationKey.HUD_NOT_ENOUGH_LEADERSHIP) + " " + skill.name);
			return;
		}

		if((hero.SkillEnergyType == EnergyType.Focus) && skill.ManaCost > hero.Mana)
		{
			GUIManager.instance.GameLayout.HUDQuickMessage.Show(2f, LanguageManager.GetLocalizedString(LocalizationKey.HUD_NOT_ENOUGH_FOCUS) + " " + skill.name);
			return;
		}

		if((hero.SkillEnergyType == EnergyType.Stamina) && skill.ManaCost > hero.Mana)
		{
			GUIManager.instance.GameLayout.HUDQuickMessage.Show(2f, LanguageManager.GetLocalizedString(LocalizationKey.HUD_NOT_ENOUGH_STAMINA) + " " + skill.name);
			return;
		}

		if((hero.SkillEnergyType == EnergyType.Rage) && skill.ManaCost > hero.Mana)
		{
			GUIManager.instance.GameLayout.HUDQuickMessage.Show(2f, LanguageManager.GetLocalizedString(LocalizationKey.HUD_NOT_ENOUGH_RAGE) + " " + skill.name);
			return;
		}

		if (skill.TargetingType == Skill.TargetType.None) return;

		// When the skill needs an entity and an enemy is selected, the prompt is skipped if the
		// skill is TargetAny. It is also skipped if "selection is on the hero's team" equals
		// "skill is TargetSupport". For example, a non-support skill on an enemy gives false ==
		// false, so it returns.
		if(skill.TargetingType == Skill.TargetType.Entity &&	//must be entity but wrong target
		   SelectionManager.instance.SelectedEntity != null &&
		   SelectionManager.instance.IsSelectedEntityEnemy &&
		   ((SelectionManager.instance.SelectedEntity.EntityTeam == hero.EntityTeam) == (skill.Type == SkillType.TargetSupport) || skill.Type == SkillType.TargetAny)) //selected support on enemy or enemy on support
			return;

		// The prompt has unlimited duration; Update hides it through shownSelectTarget.
		if(InputManager.InputType == InputType.Pad)
			GUIManager.instance.GameLayout.HUDQuickMessage.Show(float.PositiveInfinity, LanguageManager.GetLocalizedString(LocalizationKey.HUD_PAD_SELECT_TARGET));
		else
			GUIManager.instance.GameLayout.HUDQuickMessage.Show(float.PositiveInfinity, LanguageManager.GetLocalizedString(LocalizationKey.HUD_SELECT_TARGET));

		shownSelectTarget = true;
	}

	/// <summary>
	/// When the hero has one skill point or fewer as this event fires, all plus buttons are hidden
	/// at the end of the frame.
	/// </summary>
	public void OnSkillUpgrade(int index)
	{
		AudioManager.instance.PlayGUI(GUIAudioEventCode.SKILL_LEVELUP);
		if (selectedHero.AviableSkillPoints <= 1)
		{
			StartCoroutine(HidePluses());
		}
	}

	/// <summary>
	/// This only gives the silenced or stunned message. It does not otherwise block or perform the
	/// teleport.
	/// </summary>
	public void OnTeleportCast()
	{
		IHeroControllable hero = PlayerManager.instance.LocalHero;
		if(hero == null)
			return;

		if(hero.IsSilenced || hero.IsStunned)
		{
			GUIManager.instance.GameLayout.HUDQuickMessage.Show(2f, LanguageManager.GetLocalizedString(LocalizationKey.HUD_SILENCED));
			return;
		}
	}
	
	/// <summary>
	/// buttonPressed is cleared so that a press started on this item cannot count as a skill click.
	/// </summary>
	public void OnPlusButtonClick(dfControl control, dfMouseEventArgs mouseEvent)
	{
		buttonPressed = false;
		SkillHUDItem btn = control.transform.parent.GetComponent<SkillHUDItem>();
		
		InputManager.Controller.UpgradeSkill(btn.Slot);
		
		if(onPlusButtonClick != null)
			onPlusButtonClick(control, btn);
	}

	private IEnumerator HidePluses()
	{
		yield return new WaitForEndOfFrame();

		HidePlusSkillButtons();

		yield return 0;
	}

	public void HidePlusSkillButtons()
	{
		foreach (SkillHUDItem item in skillItems)
		{
			item.Plus.IsVisible = false;
			item.plusParticles.SetActive(false);
		}
	}

	public void UpdateSkillPlusButtons()
	{
		if(selectedHero == null) return;

		for (int i = 0; i < skillItems.Length; i++)
		{
			// Each slot's plus button follows InputController.IsSkillAvailable for that slot
			// index.
			OnSetActiveUpgrade(skillItems[i], InputController.IsSkillAvailable(i, selectedHero));
		}
	}

	/// <summary>
	/// Plus buttons are never shown on pad input. Visibility and particles are changed only when
	/// the state actually differs.
	/// </summary>
	private void OnSetActiveUpgrade(SkillHUDItem item, bool active)
	{
		if (active)
		{
			if (!item.Plus.IsVisible && InputManager.InputType != InputType.Pad)
			{
				item.Plus.IsVisible = true;
				item.plusParticles.SetActive(true);
			}
		}
		else
		{
			if (item.Plus.IsVisible)
			{
				item.Plus.IsVisible = false;
				item.plusParticles.SetActive(false);
			}
		}
	}

	public _GUI._Daikon.Item.HUDPlayerEquipmentItem CurrentTargetItem
	{
		get { return currentTargetItem; }
		set { currentTargetItem = value; }
	}

	public bool SkillPressed
	{
		get
		{
			return buttonPressed;
		}
	}

	/// <summary>
	/// The death handler is moved from the old hero to the new one. A non-hero selection hides the
	/// bar. Plus buttons are updated at the end of the frame, and only for a locally controlled
	/// hero.
	/// </summary>
	public void SelectEntity(IEntityControllable hero)
	{
		//old hero
		if(selectedHero != null)
			selectedHero.onDeath -= selectedHero_onDeath;

		selectedHero = hero as IHeroControllable;
		if(selectedHero == null)
		{
			Hide();
			return;
		}

		//show proper skills - refresh
		Refresh();
		Show();

		if (selectedHero.IsControlledByLocalInput)
		{
			StartCoroutine(UpdateSkillPlusButtonEndFrame());
		}

		selectedHero.onDeath += selectedHero_onDeath;
	}

	/// <summary>
	/// On death, any pending skill targeting and ping target catching are cancelled.
	/// </summary>
	private static void selectedHero_onDeath(IEntityControllable obj)
	{
		InputManager.Controller.CurrentTargetSkill = null;
		Singleton<PingTargetManager>.instance.IsCatchingTarget = false;
	}

	private IEnumerator UpdateSkillPlusButtonEndFrame()
	{
		yield return new WaitForEndOfFrame();

		UpdateSkillPlusButtons();
	}
}
}
