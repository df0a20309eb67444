/*
 * Shows the selected hero's stats and equipped item icons in a HUD panel, and can preview how a
 * shop item would change those stats. SetSelectedHero picks the hero and SetShopStats picks the
 * shop slot to preview. Refresh runs when the panel turns visible and then at most every half
 * second while it stays visible. It takes the preview path while a shop item is selected and not
 * yet bought, and the plain path otherwise. Both paths share cached last-shown values, so a label
 * is rewritten only when its stat changes. A debug console command also dumps a hero's stats as
 * text.
 */
using Assets._Common;
using Assets._GUI.HUD.Shop;
using Assets._Inventory.New;
using Assets._Manager;
using Assets._Shop;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace _GUI._Daikon.HUD
{
  public class HUDStats : HUDElement
  {
    public dfLabel PlayerNameLabel;
    public dfLabel CharacterNameLabel;
    public dfLabel HealthPointsLabel;
    public dfLabel ManaPointsLabel;
    public dfLabel HealthRegenLabel;
    public dfLabel ManaRegenLabel;
    /// <summary>
    /// ManaLabel, ManaRegenSecLabel and the two sprites below are retitled by SetEnergyTypeLabels
    /// to match the hero's energy type.
    /// </summary>
    public dfLabel ManaLabel;
    public dfLabel ManaRegenSecLabel;
    public dfSprite ManaSprite;
    public dfSprite ManaRegenSprite;
    public dfLabel AttackDamageLabel;
    public dfLabel AttackRangeLabel;
    public dfLabel AttackSpeedLabel;
    public dfLabel VampirismLabel;
    public dfLabel ArmorLabel;
    public dfLabel SpellPowerLabel;
    public dfLabel ResistanceLabel;
    public dfLabel MovementSpeedLabel;
    public dfLabel CooldownReductionLabel;
    /// <summary>
    /// Minimum seconds between refreshes driven by Update; lastUpdateTime holds Time.time of the
    /// last Refresh that got past the hero check.
    /// </summary>
    const float refreshRate = 0.5f;
    float lastUpdateTime = 0;

    public dfPanelFlowLayout flowLayout;

    public dfTextureSprite[] weaponIcons;
    public dfTextureSprite[] armorIcons;
    public dfTextureSprite[] talismanIcons;

    /// <summary>
    /// Icon name last shown in each of the three slots per category; comparing against it lets
    /// Refresh skip reassigning a texture already on screen.
    /// </summary>
    string[] weaponIconsNames = new string[3];
    string[] armorIconsNames = new string[3];
    string[] talismanIconsNames = new string[3];

    /// <summary>
    /// Hero whose stats are shown; while it is null, Refresh does nothing.
    /// </summary>
    IHeroControllable selectedHero;
    /// <summary>
    /// Statistics of the shop item being previewed, or null when no shop slot is selected.
    /// </summary>
    Statistics stats;
    HUDShopSlot shopSelectedSlot;
    /// <summary>
    /// Set once a preview has been drawn, so RefreshWithoutShopStats knows to reset the cache and
    /// rewrite every label without preview text.
    /// </summary>
    bool shopStatsShown;

    /// <summary>
    /// Last values written to the labels. The starting value of -1 makes the first comparison
    /// against a hero stat differ, so the label gets written. Integer fields hold the hero value
    /// truncated by the cast.
    /// </summary>
    int healthPoints = -1;
    int manaPoints = -1;
    int healthRegen = -1;
    int manaRegen = -1;
    int attackDamage = -1;
    float attackRange = -1;
    float attackSpeed = -1;
    float vampirism = -1;
    float expertise = -1;
    float distortion = -1;
    float armor = -1;
    int spellPower = -1;
    float resistance = -1;
    float movementSpeed = -1;
    float cooldownReduction = -1;

    /// <summary>
    /// Runs a first Refresh, registers the "stats" console command, lays out the flow panel and
    /// then hides the panel until it is shown.
    /// </summary>
    protected override void Start()
    {
      base.Start();
      Refresh();
      DebugConsole.RegisterCommand("stats", GetStats);

      flowLayout.PerformLayout();
      Hide();
    }

    private void Update()
    {
      // Skips while hidden or until refreshRate seconds have passed since the last Refresh; with a
      // last refresh at 10.0 s, nothing runs before 10.5 s.
      if (!IsVisible || lastUpdateTime + refreshRate > Time.time)
        return;

      Refresh();
    }


    public override void Hide()
    {
      base.Hide();
    }

    /// <summary>
    /// Draws the stats through one of two paths and then syncs the nine equipment icons, three per
    /// category.
    /// </summary>
    public void Refresh()
    {
      if (selectedHero == null)
        return;

      SetEnergyTypeLabels();

      // Stamped before drawing so the throttle in Update counts from this refresh.
      lastUpdateTime = Time.time;
      // Preview applies only while a shop item's stats are set and its slot is not bought. Once
      // ItemBought turns true, the plain path takes over and clears the preview.
      if (stats != null && shopSelectedSlot != null && !shopSelectedSlot.ItemBought)
        RefreshWithShopStats(false);
      else
        RefreshWithoutShopStats();

      // Each list is read at indexes 0 to 2 below, one per icon sprite of that category.
      List<ISlot<IBaseItem>> weaponSlots = selectedHero.Inventory.GetSlotsByCategory(ShopCategory.Weapon);
      List<ISlot<IBaseItem>> armorSlots = selectedHero.Inventory.GetSlotsByCategory(ShopCategory.Garment);
      List<ISlot<IBaseItem>> talismantSlots = selectedHero.Inventory.GetSlotsByCategory(ShopCategory.Talisman);

      // A texture is replaced only when the item's icon name differs from the cached one, and its
      // material is cleared with it. An empty slot resets the cached name to empty, so the next
      // item placed there is always drawn.
      for (int i = 0; i < 3; i++)
      {
        if (weaponSlots[i].Item != null)
        {
          if (weaponSlots[i].Item.IconName != weaponIconsNames[i])
          {
            weaponIconsNames[i] = weaponSlots[i].Item.IconName;
            weaponIcons[i].Texture = weaponSlots[i].Item.Icon;
            weaponIcons[i].Material = null;
          }
        }
        else
        {
          weaponIconsNames[i] = string.Empty;
          weaponIcons[i].Texture = null;
        }
      }

      // Same icon sync as the weapon loop, for garment slots.
      for (int i = 0; i < 3; i++)
      {
        if (armorSlots[i].Item != null)
        {
          if (armorSlots[i].Item.IconName != armorIconsNames[i])
          {
            armorIconsNames[i] = armorSlots[i].Item.IconName;
            armorIcons[i].Texture = armorSlots[i].Item.Icon;
            armorIcons[i].Material = null;
          }
        }
        else
        {
          armorIconsNames[i] = string.Empty;
          armorIcons[i].Texture = null;
        }
      }

      // Same icon sync again, for talisman slots.
      for (int i = 0; i < 3; i++)
      {
        if (talismantSlots[i].Item != null)
        {
          if (talismantSlots[i].Item.IconName != talismanIconsNames[i])
          {
            talismanIconsNames[i] = talismantSlots[i].Item.IconName;
            talismanIcons[i].Texture = talismantSlots[i].Item.Icon;
            talismanIcons[i].Material = null;
          }
        }
        else
        {
          talismanIconsNames[i] = string.Empty;
          talismanIcons[i].Texture = null;
        }
      }
    }

    /// <summary>
    /// Draws each stat as the value it would have with the shop item in place of the equipped item
    /// of the same category and tier. forceRefresh rewrites every label even when the hero's stat
    /// is unchanged. SetShopStats needs this because the previewed item can change while the hero
    /// stays the same.
    /// </summary>
    void RefreshWithShopStats(bool forceRefresh)
    {
      if (selectedHero.Inventory == null)
        return;

      shopStatsShown = true;
      SetEnergyTypeLabels();

      // The equipped item to compare against sits at the index matching the shop item's tier:
      // Basic 0, Advanced 1, Peak 2.
      var slots = selectedHero.Inventory.GetSlotsByCategory(shopSelectedSlot.ShopCategory);

      IBaseItem item = slots[SlotFromTier(shopSelectedSlot.ItemTier)].Item;


      // difference is the shop item's stat minus the equipped item's, or the whole shop stat when
      // the slot is empty. For example, MaxLife 500 with shop Health 200 and equipped Health 150
      // gives a difference of 50 and the text "550[color green] (50)". A negative difference shows
      // the sum with its magnitude in red, and zero shows only the current value.
      float difference;
      if (healthPoints != (int)selectedHero.MaxLife || forceRefresh)
      {
        healthPoints = (int)selectedHero.MaxLife;

        difference = stats.GetStatistic(StatisticType.Health).Value;
        if (item != null)
          difference -= item.Statistics.GetStatistic(StatisticType.Health).Value;

        if (difference > 0)
          HealthPointsLabel.Text = (healthPoints + difference).ToString() +
            "[color green] (" + difference.ToString("0") + ")";
        else if (difference < 0)
          HealthPointsLabel.Text = (healthPoints + difference).ToString() +
            "[color red] (" + (-difference).ToString("0") + ")";
        else
          HealthPointsLabel.Text = healthPoints.ToString();
      }

      if (manaPoints != (int)selectedHero.MaxMana || forceRefresh)
      {
        manaPoints = (int)selectedHero.MaxMana;

        difference = stats.GetStatistic(StatisticType.Mana).Value;
        if (item != null)
          difference -= item.Statistics.GetStatistic(StatisticType.Mana).Value;

        if (difference > 0)
          ManaPointsLabel.Text = (manaPoints + difference).ToString() +
            "[color green] (" + difference.ToString("0") + ")";
        else if (difference < 0)
          ManaPointsLabel.Text = (manaPoints + difference).ToString() +
              "[color red] (" + (-difference).ToString("0") + ")";
        else
          ManaPointsLabel.Text = manaPoints.ToString();
      }

      if (healthRegen != (int)selectedHero.LifeRegen || forceRefresh)
      {
        healthRegen = (int)selectedHero.LifeRegen;
        // Regen values of 100 or more are shown reduced by 100, so 112 is cached and shown as 12;
        // the difference is then added to the reduced value.
        if (healthRegen >= 100)
          healthRegen -= 100;

        difference = stats.GetStatistic(StatisticType.HealthRegen).Value;
        if (item != null)
          difference -= item.Statistics.GetStatistic(StatisticType.HealthRegen).Value;

        if (difference > 0)
          HealthRegenLabel.Text = (healthRegen + difference).ToString() +
            "[color green] (" + difference.ToString("0") + ")";
        else if (difference < 0)
          HealthRegenLabel.Text = (healthRegen + difference).ToString() +
              "[color red] (" + (-difference).ToString("0") + ")";
        else
          HealthRegenLabel.Text = healthRegen.ToString();
      }

      if (manaRegen != (int)selectedHero.ManaRegen || forceRefresh)
      {
        manaRegen = (int)selectedHero.ManaRegen;
        if (manaRegen >= 100)
          manaRegen -= 100;

        difference = stats.GetStatistic(StatisticType.ManaRegen).Value;
        if (item != null)
          difference -= item.Statistics.GetStatistic(StatisticType.ManaRegen).Value;

        if (difference > 0)
          ManaRegenLabel.Text = (manaRegen + difference).ToString() +
            "[color green] (" + difference.ToString("0") + ")";
        else if (difference < 0)
          ManaRegenLabel.Text = (manaRegen + difference).ToString() +
              "[color red] (" + (-difference).ToString("0") + ")";
        else
          ManaRegenLabel.Text = manaRegen.ToString();
      }

      if (attackDamage != (int)selectedHero.Damage || forceRefresh)
      {
        attackDamage = (int)selectedHero.Damage;

        difference = stats.GetStatistic(StatisticType.Damage).Value;
        if (item != null)
          difference -= item.Statistics.GetStatistic(StatisticType.Damage).Value;

        if (difference > 0)
          AttackDamageLabel.Text = (attackDamage + difference).ToString("0") +
            "[color green] (" + difference.ToString("0") + ")";
        else if (difference < 0)
          AttackDamageLabel.Text = (attackDamage + difference).ToString("0") +
              "[color red] (" + (-difference).ToString("0") + ")";
        else
          AttackDamageLabel.Text = attackDamage.ToString("0");
      }

      // Float stats use the "0.00" format for both value and difference; range 5 with a difference
      // of 0.5 shows "5.50[color green] (0.50)".
      if (attackRange != selectedHero.AttackRange || forceRefresh)
      {
        attackRange = selectedHero.AttackRange;

        difference = stats.GetStatistic(StatisticType.AttackRange).Value;
        if (item != null)
          difference -= item.Statistics.GetStatistic(StatisticType.AttackRange).Value;

        if (difference > 0)
          AttackRangeLabel.Text = (attackRange + difference).ToString("0.00") +
            "[color green] (" + difference.ToString("0.00") + ")";
        else if (difference < 0)
          AttackRangeLabel.Text = (attackRange + difference).ToString("0.00") +
              "[color red] (" + (-difference).ToString("0.00") + ")";
        else
          AttackRangeLabel.Text = attackRange.ToString("0.00");
      }

      if (attackSpeed != selectedHero.AttackSpeed || forceRefresh)
      {
        attackSpeed = selectedHero.AttackSpeed;

        difference = stats.GetStatistic(StatisticType.AttackSpeed).Value;
        if (item != null)
          difference -= item.Statistics.GetStatistic(StatisticType.AttackSpeed).Value;

        if (difference > 0)
          AttackSpeedLabel.Text = (attackSpeed + difference).ToString("0.00") +
            "[color green] (" + difference.ToString("0.00") + ")";
        else if (difference < 0)
          AttackSpeedLabel.Text = (attackSpeed + difference).ToString("0.00") +
              "[color red] (" + (-difference).ToString("0.00") + ")";
        else
          AttackSpeedLabel.Text = attackSpeed.ToString("0.00");
      }

      // Fractional stats such as vampirism are shown as percentages; 0.10 with a difference of
      // 0.05 shows "15%[color green] (5%)".
      if (vampirism != selectedHero.Vampirism || forceRefresh)
      {
        vampirism = selectedHero.Vampirism;

        difference = stats.GetStatistic(StatisticType.Vampirism).Value;
        if (item != null)
          difference -= item.Statistics.GetStatistic(StatisticType.Vampirism).Value;

        if (difference > 0)
          VampirismLabel.Text = ((vampirism + difference) * 100).ToString("0") + "%" +
            "[color green] (" + (difference * 100).ToString("0") + "%)";
        else if (difference < 0)
          VampirismLabel.Text = ((vampirism + difference) * 100).ToString("0") + "%" +
              "[color red] (" + (-difference * 100).ToString("0") + "%)";
        else
          VampirismLabel.Text = (vampirism * 100).ToString("0") + "%";
      }

      // Armor uses the same percentage display as vampirism; 0.25 with a difference of -0.05 shows
      // "20%[color red] (5%)".
      if (armor != selectedHero.Armor || forceRefresh)
      {
        armor = selectedHero.Armor;

        difference = stats.GetStatistic(StatisticType.Armor).Value;
        if (item != null)
          difference -= item.Statistics.GetStatistic(StatisticType.Armor).Value;

        if (difference > 0)
          ArmorLabel.Text = ((armor + difference) * 100).ToString("0") + "%" +
            "[color green] (" + (difference * 100).ToString("0") + "%)";
        else if (difference < 0)
          ArmorLabel.Text = ((armor + difference) * 100).ToString("0") + "%" +
              "[color red] (" + (-difference * 100).ToString("0") + "%)";
        else
          ArmorLabel.Text = (armor * 100).ToString("0") + "%";
      }

      if (spellPower != (int)selectedHero.AbilityPower || forceRefresh)
      {
        spellPower = (int)selectedHero.AbilityPower;

        difference = stats.GetStatistic(StatisticType.AbilityPower).Value;
        if (item != null)
          difference -= item.Statistics.GetStatistic(StatisticType.AbilityPower).Value;

        if (difference > 0)
          SpellPowerLabel.Text = (spellPower + difference).ToString() +
            "[color green] (" + difference.ToString("0") + ")";
        else if (difference < 0)
          SpellPowerLabel.Text = (spellPower + difference).ToString() +
              "[color red] (" + (-difference).ToString("0") + ")";
        else
          SpellPowerLabel.Text = spellPower.ToString();
      }

      if (resistance != selectedHero.MagicResistance || forceRefresh)
      {
        resistance = selectedHero.MagicResistance;

        difference = stats.GetStatistic(StatisticType.MagicResist).Value;
        if (item != null)
          difference -= item.Statistics.GetStatistic(StatisticType.MagicResist).Value;

        if (difference > 0)
          ResistanceLabel.Text = ((resistance + difference) * 100).ToString("0") + "%" +
            "[color green] (" + (difference * 100).ToString("0") + "%)";
        else if (difference < 0)
          ResistanceLabel.Text = ((resistance + difference) * 100).ToString("0") + "%" +
              "[color red] (" + (-difference * 100).ToString("0") + "%)";
        else
          ResistanceLabel.Text = (resistance * 100).ToString("0") + "%";
      }

      if (movementSpeed != selectedHero.MoveSpeed || forceRefresh)
      {
        movementSpeed = selectedHero.MoveSpeed;

        difference = stats.GetStatistic(StatisticType.MovementSpeed).Value;
        if (item != null)
          difference -= item.Statistics.GetStatistic(StatisticType.MovementSpeed).Value;

        if (difference > 0)
          MovementSpeedLabel.Text = (movementSpeed + difference).ToString("0.00") +
            "[color green] (" + difference.ToString("0.00") + ")";
        else if (difference < 0)
          MovementSpeedLabel.Text = (movementSpeed + difference).ToString("0.00") +
              "[color red] (" + (-difference).ToString("0.00") + ")";
        else
          MovementSpeedLabel.Text = movementSpeed.ToString("0.00");
      }

      if (cooldownReduction != selectedHero.CooldownReduction || forceRefresh)
      {
        cooldownReduction = selectedHero.CooldownReduction;

        difference = stats.GetStatistic(StatisticType.CooldownReduction).Value;
        if (item != null)
          difference -= item.Statistics.GetStatistic(StatisticType.CooldownReduction).Value;

        if (difference > 0)
          CooldownReductionLabel.Text = ((cooldownReduction + difference) * 100).ToString("0") + "%" +
            "[color green] (" + (difference * 100).ToString("0") + "%)";
        else if (difference < 0)
          CooldownReductionLabel.Text = ((cooldownReduction + difference) * 100).ToString("0") + "%" +
              "[color red] (" + (difference * 100).ToString("0") + "%)";
        else
          CooldownReductionLabel.Text = (cooldownReduction * 100).ToString("0") + "%";
      }
    }

    /// <summary>
    /// Sets the energy label texts from localized strings and both energy sprites from the hero's
    /// SkillEnergyType. Any type other than Focus or Stamina gets the mana texts and sprites. It
    /// runs on every Refresh, so a change of energy type is picked up.
    /// </summary>
    private void SetEnergyTypeLabels()
    {
      ManaSprite.SpriteName = selectedHero.SkillEnergyType.ToString().ToLower();

      switch (selectedHero.SkillEnergyType)
      {
        case EnergyType.Mana:
          ManaLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.MANA_POINTS);
          ManaRegenSecLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.MANAREGEN_POINTS);
          ManaRegenSprite.SpriteName = "ManaRegen";
          ManaSprite.SpriteName = "Mana";
          break;
        case EnergyType.Focus:
          ManaLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.FOCUS_POINTS);
          ManaRegenSecLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.FOCUSREGEN_POINTS);
          ManaRegenSprite.SpriteName = "focus-regen";
          ManaSprite.SpriteName = "focus";
          break;
        case EnergyType.Stamina:
          ManaLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.STAMINA_POINTS);
          ManaRegenSecLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.STAMINAREGEN_POINTS);
          ManaRegenSprite.SpriteName = "stamina-regen";
          ManaSprite.SpriteName = "stamina";
          break;
        default:
          ManaLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.MANA_POINTS);
          ManaRegenSecLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.MANAREGEN_POINTS);
          ManaRegenSprite.SpriteName = "ManaRegen";
          ManaSprite.SpriteName = "Mana";
          break;
      }
    }

    /// <summary>
    /// Draws plain current values with no preview. If a preview was shown last, every cache field
    /// goes back to -1 first, so each label is rewritten and its colored difference text removed.
    /// </summary>
    void RefreshWithoutShopStats()
    {
      if (shopStatsShown)
      {
        shopStatsShown = false;
        healthPoints = manaPoints = healthRegen = manaRegen = attackDamage = spellPower = -1;
        attackRange = attackSpeed = vampirism = armor = resistance = movementSpeed = cooldownReduction = -1;
      }

      if (healthPoints != (int)selectedHero.MaxLife)
      {
        healthPoints = (int)selectedHero.MaxLife;
        HealthPointsLabel.Text = healthPoints.ToString();
      }

      if (manaPoints != (int)selectedHero.MaxMana)
      {
        manaPoints = (int)selectedHero.MaxMana;
        ManaPointsLabel.Text = manaPoints.ToString();
      }

      if (healthRegen != (int)selectedHero.LifeRegen)
      {
        healthRegen = (int)selectedHero.LifeRegen;
        if (healthRegen >= 100)
          healthRegen -= 100;

        HealthRegenLabel.Text = healthRegen.ToString();
      }

      if (manaRegen != (int)selectedHero.ManaRegen)
      {
        manaRegen = (int)selectedHero.ManaRegen;
        if (manaRegen >= 100)
          manaRegen -= 100;

        ManaRegenLabel.Text = manaRegen.ToString();
      }

      if (attackDamage != (int)selectedHero.Damage)
      {
        attackDamage = (int)selectedHero.Damage;
        AttackDamageLabel.Text = attackDamage.ToString("0");
      }

      if (attackRange != selectedHero.AttackRange)
      {
        attackRange = selectedHero.AttackRange;
        AttackRangeLabel.Text = attackRange.ToString("0.00");
      }

      if (attackSpeed != selectedHero.AttackSpeed)
      {
        attackSpeed = selectedHero.AttackSpeed;
        AttackSpeedLabel.Text = attackSpeed.ToString("0.00");
      }

      if (vampirism != selectedHero.Vampirism)
      {
        vampirism = selectedHero.Vampirism;
        VampirismLabel.Text = (vampirism * 100).ToString("0") + "%";
      }

      if (armor != selectedHero.Armor)
      {
        armor = selectedHero.Armor;
        ArmorLabel.Text = (armor * 100).ToString("0") + "%";
      }

      if (spellPower != (int)selectedHero.AbilityPower)
      {
        spellPower = (int)selectedHero.AbilityPower;
        SpellPowerLabel.Text = spellPower.ToString();
      }

      if (resistance != selectedHero.MagicResistance)
      {
        resistance = selectedHero.MagicResistance;
        ResistanceLabel.Text = (resistance * 100).ToString("0") + "%";
      }

      if (movementSpeed != selectedHero.MoveSpeed)
      {
        movementSpeed = selectedHero.MoveSpeed;
        MovementSpeedLabel.Text = movementSpeed.ToString("0.00");
      }

      if (cooldownReduction != selectedHero.CooldownReduction)
      {
        cooldownReduction = selectedHero.CooldownReduction;
        CooldownReductionLabel.Text = (cooldownReduction * 100).ToString("0") + "%";
      }
    }

    /// <summary>
    /// Draws at once when the control turns visible rather than waiting for the next throttled
    /// Update.
    /// </summary>
    void OnIsVisibleChanged(dfControl c, bool isVisible)
    {
      if (isVisible)
        Refresh();
    }

    /// <summary>
    /// A null hero is ignored and the previous hero stays shown. Only the name labels are set here;
    /// stat labels follow on the next Refresh.
    /// </summary>
    public void SetSelectedHero(IHeroControllable hero)
    {
      if (hero == null)
        return;

      selectedHero = hero;
      PlayerNameLabel.Text = selectedHero.EntityName;
      CharacterNameLabel.Text = selectedHero.LocalEntity.LocalizedEntityName;
    }

    /// <summary>
    /// Passing null clears the previewed stats and slot, so the next Refresh falls back to plain
    /// values. Otherwise the item's statistics are stored and, if a hero is selected, drawn at once
    /// with forceRefresh.
    /// </summary>
    public void SetShopStats(HUDShopSlot slot)
    {
      stats = slot != null ? slot.Item.Statistics : null;
      shopSelectedSlot = slot;
      if (selectedHero == null || shopSelectedSlot == null)
        return;

      RefreshWithShopStats(true);
    }

    /// <summary>
    /// Maps a tier to the inventory slot index used for comparison; any other tier yields -1.
    /// </summary>
    int SlotFromTier(ItemTier tier)
    {
      if (tier == ItemTier.Basic)
        return 0;
      else if (tier == ItemTier.Advanced)
        return 1;
      else if (tier == ItemTier.Peak)
        return 2;

      return -1;
    }

    /// <summary>
    /// Console handler for "stats" that parses args[1] as an entity id and returns "No entity" when
    /// that entity is not a Hero. Otherwise it returns multi-line text of the hero's stats. Armor,
    /// magic resistance, vampirism, cooldown reduction, distortion and expertise are scaled by 100,
    /// and the level and name of skills 0 to 2 are included.
    /// </summary>
    public static object GetStats(params string[] args)
    {
      var hero = Singleton<EntityManager>.instance.GetEntity(int.Parse(args[1])) as Hero;

      if (hero == null)
        return "No entity";

      StringBuilder sb = new StringBuilder();
      sb.AppendLine(hero.EntityName);
      sb.AppendLine("Exp: " + hero.ExpProgress);
      sb.AppendLine("Life: " + hero.MaxLife);
      sb.AppendLine("Mana: " + hero.MaxMana);
      sb.AppendLine("LifeRegen: " + hero.LifeRegen);
      sb.AppendLine("ManaRegen: " + hero.ManaRegen);
      sb.AppendLine("Damage: " + hero.Damage);
      sb.AppendLine("Armor: " + (hero.Armor * 100).ToString("0.00"));
      sb.AppendLine("AttackSpeed: " + hero.AttackSpeed.ToString("0.00"));
      sb.AppendLine("MoveSpeed: " + hero.MoveSpeed.ToString("0.00"));
      sb.AppendLine("MagicResistance: " + (hero.MagicResistance * 100).ToString("0.00"));
      sb.AppendLine("AttackRange: " + hero.AttackRange.ToString("0.00"));
      sb.AppendLine("AbilityPower: " + hero.AbilityPower);
      sb.AppendLine("Vampirism: " + (100 * hero.Vampirism).ToString("0.00") + "%");
      sb.AppendLine("CooldownReduction: " + (100 * hero.CooldownReduction).ToString("0.00") + "%");
      sb.AppendLine("Distortion: " + (100 * hero.Distortion).ToString("0.00"));
      sb.AppendLine("Expertise: " + (100 * hero.Expertise).ToString("0.00"));
      sb.AppendLine("Level: " + hero.Lvl);
      sb.AppendLine("Skills: " + hero.GetSkill(0).Level + "  " + hero.GetSkill(1).Level + "  " + hero.GetSkill(2).Level);
      sb.AppendLine("Skills: " + hero.GetSkill(0).SkillName + "  " + hero.GetSkill(1).SkillName + "  " + hero.GetSkill(2).SkillName);

      return sb.ToString();
    }
  }
}
