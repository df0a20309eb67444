/*
 * Runs a hero profile screen. BringIn(Hero) stores the hero, fills its labels, textures, sub-pages
 * and stat rows, and one frame later asks the shared character preview for the hero's skin. The
 * left panel cycles through model, stats and art views, and currentView decides whether the
 * preview camera and gradient are on. Filter changes pick which sub-page is visible. Show and
 * BringIn subscribe to the hero's equipment events, which repaint tier slot sprites and refresh
 * stats, and Hide removes those handlers. Show and Hide dereference hero, so BringIn(Hero) has to
 * set it first.
 */
using System;
using System.Collections.Generic;
using Assets._Common;
using Assets._Controllable;
using Assets._Manager;
using Assets._OutGame;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;
using Item = Galmetec.ServerEngine.Client.Model.Item;
using System.Linq;

namespace _GUI._Daikon.Menu.Profile {
	public class UICharacterMenu : _GUI._Daikon.Core.UIMenu {
		/// <summary>
		/// SelectNextView cycles Model to Stats to Art and back to Model; the integer value of
		/// Model (1) is also passed to equipmentPanel.SetRibbon.
		/// </summary>
		private enum LeftPanelView {
			Art = 0,
			Model = 1,
			Stats = 2
		}

		/// <summary>
		/// Invoked by HandlefilterChanged when the equipment or skills page is made visible; a null
		/// delegate means nobody is listening.
		/// </summary>
		public Action onEquipmentShow;
		public Action onSkillsShow;

		public dfTextureSprite avatarIcon;
		public CharacterFilterPanel filterPanel;
		public EquipmentMenu equipmentPanel;
		public SkillsMenu skillsPanel;
		public UICharacterMenuPage mutuationPanel;
		public UICharacterMenuPage proficienciesPanel;
		public dfTextureSprite characterArt;
		public dfLabel leftPanelLabel;
		public dfLabel characterNameLabel;
		public dfLabel characterDescriptionLabel;
		public dfControl characterNameContainer;

		public dfPanel characterStatsPanel;
		/// <summary>
		/// Stat rows assigned in the scene; InitStatsForHero copies them into
		/// internalCharacterStats by their Type.
		/// </summary>
		public List<CharacterStatsItem> characterStats;

		public dfSprite ManaIconSprite;
		public dfLabel ManaLabel;
		public dfSprite ManaRegenIconSprite;
		public dfLabel ManaRegenLabel;

		public dfPanel heroViewBackground;
		public dfLabel heroLevel;
		public CharacterRotation characterRotation;

		public UICharacterViewSettings magicHeroView;
		public UICharacterViewSettings rangeHeroView;
		public UICharacterViewSettings meleeHeroView;

		public dfSprite GradientTexture;
		public Color MagicHeroGradientColor;
		public Color RangeHeroGradientColor;
		public Color MeleeHeroGradientColor;
		public dfSlider statsLevelSlider;
		public ParticleSystem particles;
		public Light directionalLight;
		public Color MagicHeroParticlesColor;
		public Color RangeHeroParticlesColor;
		public Color MeleeHeroParticlesColor;
		public GameObject preloader;

		public dfSprite CharacterNameSlot;
		public dfSprite WeaponSlot;
		public dfSprite ArmorSlot;
		/// <summary>
		/// Sprite names chosen by proficiency tier: Steel for Tier0, Silver for Tier1, Gold for
		/// Tier2, Set for Tier3. Steel is also the sprite a slot gets when its item is removed.
		/// </summary>
		public string WeaponSlotNameSteel;
		public string WeaponSlotNameSilver;
		public string WeaponSlotNameGold;
		public string WeaponSlotNameSet;
		public string ArmorSlotNameSteel;
		public string ArmorSlotNameSilver;
		public string ArmorSlotNameGold;
		public string ArmorSlotNameSet;

		/// <summary>
		/// Lookup sized to the number of StatisticType names, with each row at index (int)Type.
		/// This holds only while the enum values run from 0 to count-1. Types with no assigned row
		/// stay null and are skipped by RefreshStats.
		/// </summary>
		private CharacterStatsItem[] internalCharacterStats;

		/// <summary>
		/// Skin names last requested from the preview. BringIn sets them from stored hero data, and
		/// DownloadSkin overwrites them. They are empty when the hero or item is not found.
		/// </summary>
		public string LastLoadedSkinArmor { get; set; }
		public string LastLoadedSkinWeapon { get; set; }

		private GameObject _currentCharacterGameObject;
		private Hero hero;
		/// <summary>
		/// Start and Hide reset this to Model, so each opening begins on the 3D model view.
		/// </summary>
		private LeftPanelView currentView;

		/// <summary>
		/// Starts hidden, on the model view with art and stats hidden, and listens for filter
		/// changes until OnDestroy.
		/// </summary>
		protected override void Start() {
			base.Start();
			Control.Hide();
			currentView = LeftPanelView.Model;
			characterArt.Hide();
			characterStatsPanel.Hide();
			leftPanelLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.CHARACTER_MODEL);
			filterPanel.filterChanged += HandlefilterChanged;
		}

		protected void OnDestroy() {
			// Unity's overloaded null check also catches a panel that has already been destroyed,
			// so unsubscribing never touches a dead object.
			if (filterPanel != null) {
				filterPanel.filterChanged -= HandlefilterChanged;
			}
		}

		/// <summary>
		/// Resets the stats slider to 1 and hooks the slot-painting handlers to the hero's
		/// equipment events. It then paints the slots at once from current equipment; the null
		/// argument is ignored by SetUpItemSlots.
		/// </summary>
		public override void Show() {
			base.Show();
			statsLevelSlider.Value = 1f;
			heroViewBackground.Show();
			characterNameContainer.Show();
			if (directionalLight == null) {
				// Only when no light is assigned; it takes the first active Light the scene search
				// returns.
				directionalLight = FindObjectOfType<Light>();
			}
			hero.OnEquipemntItemAddRecieve += SetUpItemSlots;
			hero.OnEquipemntItemAddSend += SetUpEquippedItem;
			hero.OnEquipmentItemRemoveRecieve += SetUpItemSlots;
			hero.OnEquipmentItemRemoveSend += SetUpRemovedItem;
			leftPanelLabel.Text = LanguageManager
				.GetLocalizedString(LocalizationKey.CHARACTER_MODEL);
			SetUpItemSlots(null);
		}

		/// <summary>
		/// Repaints one slot for an item being equipped. Armor sets ArmorSlot, and a weapon sets
		/// both WeaponSlot and CharacterNameSlot. For example, a Tier2 weapon puts
		/// WeaponSlotNameGold on both. Null or any other item type changes nothing, and an unknown
		/// tier throws ArgumentOutOfRangeException.
		/// </summary>
		public void SetUpEquippedItem(Galmetec.ServerEngine.Client.Model.Item obj) {
			string weaponSlot = WeaponSlotNameSteel;
			string armorSlot = ArmorSlotNameSteel;
			// Splits obj by type; at most one of armor and weapon is non-null.
			var armor = obj == null
				? null
				: obj.ItemType == EquipmentItemType.Armor ? obj : null;
			var weapon = obj == null
				? null
				: obj.ItemType == EquipmentItemType.Weapon ? obj : null;
			if (armor != null) {
				switch (armor.ProficiencyTier) {
					case EquipmentItemProficiencyTier.Tier0:
						armorSlot = ArmorSlotNameSteel;
						break;
					case EquipmentItemProficiencyTier.Tier1:
						armorSlot = ArmorSlotNameSilver;
						break;
					case EquipmentItemProficiencyTier.Tier2:
						armorSlot = ArmorSlotNameGold;
						break;
					case EquipmentItemProficiencyTier.Tier3:
						armorSlot = ArmorSlotNameSet;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
				ArmorSlot.SpriteName = armorSlot;
			}
			if (weapon != null) {
				switch (weapon.ProficiencyTier) {
					case EquipmentItemProficiencyTier.Tier0:
						weaponSlot = WeaponSlotNameSteel;
						break;
					case EquipmentItemProficiencyTier.Tier1:
						weaponSlot = WeaponSlotNameSilver;
						break;
					case EquipmentItemProficiencyTier.Tier2:
						weaponSlot = WeaponSlotNameGold;
						break;
					case EquipmentItemProficiencyTier.Tier3:
						weaponSlot = WeaponSlotNameSet;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
				WeaponSlot.SpriteName = weaponSlot;
				CharacterNameSlot.SpriteName = weaponSlot;
			}
		}

		/// <summary>
		/// Resets the slot of the removed item's kind to the Steel sprite without looking at its
		/// tier; weapons also reset CharacterNameSlot.
		/// </summary>
		public void SetUpRemovedItem(Galmetec.ServerEngine.Client.Model.Item obj) {
			string weaponSlot = WeaponSlotNameSteel;
			string armorSlot = ArmorSlotNameSteel;
			var armor = obj == null
				? null
				: obj.ItemType == EquipmentItemType.Armor ? obj : null;
			var weapon = obj == null
				? null
				: obj.ItemType == EquipmentItemType.Weapon ? obj : null;
			if (armor != null) {
				ArmorSlot.SpriteName = armorSlot;
			}
			if (weapon != null) {
				WeaponSlot.SpriteName = weaponSlot;
				CharacterNameSlot.SpriteName = weaponSlot;
			}
		}

		/// <summary>
		/// Ignores its argument and rescans hero.EquippedItems, so it works as a handler for both
		/// add and remove events. The first non-null armor and weapon decide the sprites. A kind
		/// with no equipped item leaves its slot as it was, and a null list changes nothing.
		/// </summary>
		public void SetUpItemSlots(Galmetec.ServerEngine.Client.Model.Item obj) {
			string weaponSlot = WeaponSlotNameSteel;
			string armorSlot = ArmorSlotNameSteel;
			if (hero.EquippedItems != null) {
				var armorItem = hero.EquippedItems.FirstOrDefault(a => {
					return a != null && a.ItemType == EquipmentItemType.Armor;
				});
				var weaponItem = hero.EquippedItems.FirstOrDefault(a => {
					return a != null && a.ItemType == EquipmentItemType.Weapon;
				});
				if (armorItem != null) {
					switch (armorItem.ProficiencyTier) {
						case EquipmentItemProficiencyTier.Tier0:
							armorSlot = ArmorSlotNameSteel;
							break;
						case EquipmentItemProficiencyTier.Tier1:
							armorSlot = ArmorSlotNameSilver;
							break;
						case EquipmentItemProficiencyTier.Tier2:
							armorSlot = ArmorSlotNameGold;
							break;
						case EquipmentItemProficiencyTier.Tier3:
							armorSlot = ArmorSlotNameSet;
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
					ArmorSlot.SpriteName = armorSlot;
				}
				if (weaponItem != null) {
					switch (weaponItem.ProficiencyTier) {
						case EquipmentItemProficiencyTier.Tier0:
							weaponSlot = WeaponSlotNameSteel;
							break;
						case EquipmentItemProficiencyTier.Tier1:
							weaponSlot = WeaponSlotNameSilver;
							break;
						case EquipmentItemProficiencyTier.Tier2:
							weaponSlot = WeaponSlotNameGold;
							break;
						case EquipmentItemProficiencyTier.Tier3:
							weaponSlot = WeaponSlotNameSet;
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
					WeaponSlot.SpriteName = weaponSlot;
					CharacterNameSlot.SpriteName = weaponSlot;
				}
			}
		}

		/// <summary>
		/// Flags are tested in order and the first true one wins: arg1 shows skills, arg2 shows
		/// proficiencies, and arg3 shows equipment and hides the name container. All false falls
		/// back to proficiencies, which Hide relies on. The mutation page is hidden in every case.
		/// </summary>
		private void HandlefilterChanged(bool arg1, bool arg2, bool arg3) {
			if (arg1) {
				equipmentPanel.Hide();
				mutuationPanel.Hide();
				proficienciesPanel.Hide();
				skillsPanel.Show();
				characterNameContainer.Show();
				if (onSkillsShow != null) {
					onSkillsShow();
				}
			} else if (arg2) {
				skillsPanel.Hide();
				mutuationPanel.Hide();
				equipmentPanel.Hide();
				characterNameContainer.Show();
				proficienciesPanel.Show();
			} else if (arg3) {
				skillsPanel.Hide();
				proficienciesPanel.Hide();
				mutuationPanel.Hide();
				equipmentPanel.Show();
				characterNameContainer.Hide();
				if (onEquipmentShow != null) {
					onEquipmentShow();
				}
			} else {
				skillsPanel.Hide();
				equipmentPanel.Hide();
				mutuationPanel.Hide();
				proficienciesPanel.Show();
				characterNameContainer.Show();
			}

			// After any page switch, the preview camera and gradient come back on if the model
			// view is active.
			ShowHeroModelIfPossible();
		}

		/// <summary>
		/// Re-binds the stored hero, so an earlier BringIn(Hero) must have set it, or the hero
		/// dereferences fail.
		/// </summary>
		public override void BringIn() {
			BringIn(hero);
		}

		public void BringIn(Hero hero) {
			this.hero = hero;
			base.BringIn();
			heroLevel.Text = hero.HeroDataBaseValues.Level.ToString();
			characterArt.Hide();
			characterStatsPanel.Hide();
			characterNameLabel.Text = hero.HeroInitDataValues.LocalizedEntityName;
			characterDescriptionLabel.Text = hero.HeroInitDataValues.LocalizedDescription;
			avatarIcon.Texture = TextureManager.instance.GetIconForEntity(hero.HeroInitDataValues.codeName);
			characterArt.Texture = TextureManager.instance.GetPortraitForEntity(hero.HeroInitDataValues.codeName);
			// Every sub-page gets the same hero before proficiencies is made the default visible
			// page.
			skillsPanel.InitWithHeroInitValues(hero);
			equipmentPanel.InitWithHeroInitValues(hero);
			mutuationPanel.InitWithHeroInitValues(hero);
			proficienciesPanel.InitWithHeroInitValues(hero);
			proficienciesPanel.Show();

			InitStatsForHero();
			SetHeroView(hero.HeroInitDataValues);
			// Stats are recalculated whenever an equipment add or remove arrives; Hide removes
			// these two handlers.
			hero.OnEquipemntItemAddRecieve += OnEquipemntItemChange;
			hero.OnEquipmentItemRemoveRecieve += OnEquipemntItemChange;
			equipmentPanel.SetRibbon((int)LeftPanelView.Model);

			// Cleared first so that a hero missing from OutGameHeroes, or lacking an armor or
			// weapon, loads with empty skin names rather than the previous hero's names. A match
			// is found by HeroDefId equal to entityName.
			LastLoadedSkinArmor = String.Empty;
			LastLoadedSkinWeapon = String.Empty;
			var heroFromData = PersistentSingleton<InitDataManager>.instance.OutGameHeroes
				.FirstOrDefault(heros => heros.HeroDefId == hero.HeroInitDataValues.entityName);
			if (heroFromData != null) {
				var armor = heroFromData.EquippedItems
					.FirstOrDefault(item => item.ItemType == EquipmentItemType.Armor);
				LastLoadedSkinArmor = armor != null ? armor.SkinName : String.Empty;
				var weapon = heroFromData.EquippedItems
					.FirstOrDefault(item => item.ItemType == EquipmentItemType.Weapon);
				LastLoadedSkinWeapon = weapon != null ? weapon.SkinName : String.Empty;
			}

			// The preloader stays visible until OnLoadSkin hides it.
			preloader.SetActive(true);
			StartCoroutine(FirstDownloadSkin());
			skillsPanel.Hide();
			equipmentPanel.Hide();
			mutuationPanel.Hide();
			proficienciesPanel.Show();
			characterNameContainer.Show();
		}

		/// <summary>
		/// Waits one frame with yield return null, then requests the skin names recorded in BringIn
		/// for the hero field as it is at that time.
		/// </summary>
		private System.Collections.IEnumerator FirstDownloadSkin() {
			yield return null;
			DownloadSkin(hero.HeroInitDataValues, LastLoadedSkinArmor, LastLoadedSkinWeapon);
		}

		/// <summary>
		/// The hero parameter shadows the field. The names are recorded as last loaded before the
		/// request, with OnLoadSkin as the callback. A null hero logs and returns, and the
		/// preloader is left as it was.
		/// </summary>
		public void DownloadSkin(HeroInitValues hero, string alterName, string weaponName) {
			if (hero == null) {
				Debug.LogError("Null hero in DownloadSkin");
				return;
			}
			LastLoadedSkinArmor = alterName;
			LastLoadedSkinWeapon = weaponName;
			OutGameCharacterPreview.instance.DownloadProfileSkin(hero, LastLoadedSkinArmor, LastLoadedSkinWeapon, OnLoadSkin);
		}

		/// <summary>
		/// Hides the preloader and then sets the camera from the view. Outside the model view it
		/// calls DisableCamera(false) and hides the gradient. In the model view with the control
		/// hidden it calls DisableCamera(true). In the model view with the control visible it
		/// enables the camera and gradient. The three callback arguments are not used.
		/// </summary>
		private void OnLoadSkin(GameObject skin, GameObject weapon, object objInfo) {
			preloader.SetActive(false);
			// The preview's object that holds the hero, which ToggleHeroModel shows or hides.
			_currentCharacterGameObject = OutGameCharacterPreview.instance.CurrentCharacterGameObjects.FirstOrDefault();
			if (currentView != LeftPanelView.Model) {
				OutGameCharacterPreview.instance.DisableCamera(false);
				GradientTexture.Hide();
			}
			else {
				if (!Control.IsVisible) {
					OutGameCharacterPreview.instance.DisableCamera(true);
				}
				else {
					if (currentView == LeftPanelView.Model) {
						OutGameCharacterPreview.instance.EnableCamera();
						GradientTexture.Show();
					}
					else {
						OutGameCharacterPreview.instance.DisableCamera(false);
						GradientTexture.Hide();
					}
				}
			}
		}

		/// <summary>
		/// Magic range heroes get the magic settings, any other range hero gets the range settings,
		/// and everything else, including magic melee, gets the melee settings. Only the gradient
		/// colour of the chosen settings is applied.
		/// </summary>
		private void SetHeroView(HeroInitValues hero) {
			GradientTexture.Show();
			if (hero.powerType == Assets._Controllable.BasicEntity.AttackPowerType.Magic && hero.fightStyle == HeroFightStyle.Range) {
				SetViewSettings(magicHeroView);
			} else if (hero.fightStyle == HeroFightStyle.Range) {
				SetViewSettings(rangeHeroView);
			} else {
				SetViewSettings(meleeHeroView);
			}
		}

		private void SetViewSettings(UICharacterViewSettings setting) {
			GradientTexture.Color = setting.gradientColor;
		}

		/// <summary>
		/// Order matters here. Resetting the filter calls ShowHeroModelIfPossible, which turns the
		/// camera on in the model view, so DisableCamera(true) has to come after it. Pages are then
		/// cleared and item positions and skill upgrades saved. All six equipment handlers are
		/// removed before base.Hide.
		/// </summary>
		public override void Hide() {
			currentView = LeftPanelView.Model;
			HandlefilterChanged(false, false, false);
			filterPanel.Reset();
			OutGameCharacterPreview.instance.DisableCamera(true);
			GradientTexture.Hide();
			characterArt.Hide();
			heroViewBackground.Hide();
			leftPanelLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.CHARACTER_MODEL);
			skillsPanel.Clear();
			mutuationPanel.Clear();
			proficienciesPanel.Clear();
			equipmentPanel.Clear();
			UpdateInventoryItemsPositions();
			UpdateSkillsUpgrade();
			hero.OnEquipemntItemAddRecieve -= OnEquipemntItemChange;
			hero.OnEquipemntItemAddRecieve -= SetUpItemSlots;
			hero.OnEquipemntItemAddSend -= SetUpEquippedItem;
			hero.OnEquipmentItemRemoveRecieve -= SetUpItemSlots;
			hero.OnEquipmentItemRemoveSend -= SetUpRemovedItem;
			hero.OnEquipmentItemRemoveRecieve -= OnEquipemntItemChange;
			base.Hide();
		}

		/// <summary>
		/// While the inventory reports equipment blocked, it only sets SaveItemsPositionQueued
		/// instead of saving. A null profile or inventory falls through to an immediate save.
		/// </summary>
		private void UpdateInventoryItemsPositions() {
			if (ServiceManager.OutGameUserProfile != null && ServiceManager.OutGameUserProfile.Inventory != null && ServiceManager.OutGameUserProfile.Inventory.IsEquipmentBlocked) {
				ServiceManager.OutGameUserProfile.Inventory.SaveItemsPositionQueued = true;
			}
			else {
				equipmentPanel.SaveItemsPosition();
			}
		}

		private void UpdateSkillsUpgrade() {
			skillsPanel.SaveSkillsUpgrades();
		}

		public void OnLeftPanelButtonClick(dfControl control, dfMouseEventArgs mouseEvent) {
			SelectNextView();
		}

		/// <summary>
		/// Advances one step on each call and sets the matching panel, camera state, gradient and
		/// localized label. For example, from Stats it shows the art, disables the camera and shows
		/// the CHARACTER_ART label.
		/// </summary>
		public void SelectNextView() {
			switch (currentView) {
				case LeftPanelView.Art:
					currentView = LeftPanelView.Model;
					characterArt.Hide();
					characterStatsPanel.Hide();
					OutGameCharacterPreview.instance.EnableCamera();
					GradientTexture.Show();
					leftPanelLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.CHARACTER_MODEL);
					break;
				case LeftPanelView.Model:
					currentView = LeftPanelView.Stats;
					characterStatsPanel.Show();
					characterArt.Hide();
					OutGameCharacterPreview.instance.DisableCamera(false);
					GradientTexture.Hide();
					leftPanelLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.CHARACTER_STATS);
					break;
				case LeftPanelView.Stats:
					currentView = LeftPanelView.Art;
					characterStatsPanel.Hide();
					characterArt.Show();
					OutGameCharacterPreview.instance.DisableCamera(false);
					GradientTexture.Hide();
					leftPanelLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.CHARACTER_ART);
					break;
			}
		}

		/// <summary>
		/// Builds the Type-indexed row lookup, then labels the energy rows. Focus and Stamina get
		/// their own icons and texts, and Mana, Leadership, None, Life and Rage share the mana
		/// ones. Any other value leaves the previous sprites.
		/// </summary>
		private void InitStatsForHero() {
			internalCharacterStats = new CharacterStatsItem[Enum.GetNames(typeof(StatisticType)).Length];
			for (int i = 0; i < characterStats.Count; i++) {
				CharacterStatsItem item = characterStats[i];
				internalCharacterStats[(int)item.Type] = item;
			}
			switch (hero.HeroInitDataValues.energyType) {
				case EnergyType.Mana:
				case EnergyType.Leadership:
				case EnergyType.None:
				case EnergyType.Life:
				case EnergyType.Rage:
					ManaIconSprite.SpriteName = "Mana";
					ManaLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.MANA_POINTS);
					ManaRegenIconSprite.SpriteName = "ManaRegen";
					ManaRegenLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.MANAREGEN_POINTS);
					break;
				case EnergyType.Focus:
					ManaIconSprite.SpriteName = "focus";
					ManaLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.FOCUS_POINTS);
					ManaRegenIconSprite.SpriteName = "focus-regen";
					ManaRegenLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.FOCUSREGEN_POINTS);
					break;
				case EnergyType.Stamina:
					ManaIconSprite.SpriteName = "stamina";
					ManaLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.STAMINA_POINTS);
					ManaRegenIconSprite.SpriteName = "stamina-regen";
					ManaRegenLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.STAMINAREGEN_POINTS);
					break;
			}
			RefreshStats();
		}

		private void OnEquipemntItemChange(Galmetec.ServerEngine.Client.Model.Item obj) {
			RefreshStats();
		}

		/// <summary>
		/// lvl is fixed at 1, so base plus levelStat times (lvl - 1) shows just the base value, and
		/// bonuses are not scaled. The equipment bonus per type sums each item's statistics, each
		/// prefix modifier's PerLevelStatistic and its suffix modifier's. All of these are
		/// multiplied by rarityMultiplier for Tier2 items and by 1 for other tiers. For example, a
		/// Tier1 item with 5 in a stat and a prefix adding 2 to it gives a bonus of 7.
		/// </summary>
		public void RefreshStats() {
			int lvl = 1;
			var baseStats = hero.HeroInitDataValues.BaseHeroStats.Stats;
			var levelStats = hero.HeroInitDataValues.LevelUpHeroStats.Stats;
			float[] eqBonarray = new float[Enum.GetNames(typeof(StatisticType)).Length];
			foreach (var item in hero.EquippedItems) {
				float rarityMult = item.ProficiencyTier == EquipmentItemProficiencyTier.Tier2
					? InventoryItemTooltip.rarityMultiplier
					: 1.0f;
				foreach (var basicStat in item.Statistics.Stats) {
					eqBonarray[(int)basicStat.Type] += basicStat.Value * lvl * rarityMult;
				}
				foreach (var prefix in item.PrefixName) {
					var modifier = InventoryItemTooltip.GetEquipmentItemModifier(prefix);
					if (modifier != null) {
						var stat = modifier.PerLevelStatistic;
						eqBonarray[(int) stat.Type] += stat.Value * lvl * rarityMult;
					}
				}
				var suffixModifier = InventoryItemTooltip.GetEquipmentItemModifier(item.SuffixName);
				if (suffixModifier != null) {
					var stat = suffixModifier.PerLevelStatistic;
					eqBonarray[(int)stat.Type] += stat.Value * lvl * rarityMult;
				}
			}
			// Only types present in the base stats are updated; other rows keep their old text.
			for (int i = 0; i < baseStats.Count; i++) {
				var stat = baseStats[i];
				var newStat = levelStats.FirstOrDefault(s => s.Type == stat.Type);
				var item = internalCharacterStats[(int)stat.Type];
				if (item == null) {
					Debug.LogWarning("CharacterStatsItem null for " + stat.Type);
					continue;
				}
				float itemEqBonus = eqBonarray[(int)stat.Type];
				if (newStat != null) {
					item.ValueLabel.Text = Statistic
						.ValueToString(stat.Value + newStat.Value * (lvl - 1), itemEqBonus, stat.Type, StatisticDisplayType.Base);
				} else {
					item.ValueLabel.Text = Statistic
						.ValueToString(stat.Value, itemEqBonus, stat.Type, StatisticDisplayType.Base);
				}
				// A 0.001 tolerance keeps tiny float sums neutral. A positive bonus shows green, a
				// negative one red, and otherwise white with the label's gradient.
				if (itemEqBonus > 0.001) {
					item.ValueLabel.Color = Color.green;
					item.ValueLabel.ShowGradient = false;
				} else if (itemEqBonus < -0.001) {
					item.ValueLabel.Color = Color.red;
					item.ValueLabel.ShowGradient = false;
				} else {
					item.ValueLabel.Color = Color.white;
					item.ValueLabel.ShowGradient = true;
				}
			}
		}

		/// <summary>
		/// Hides the preview if its hero object is active; otherwise it shows the preview only when
		/// the model view is selected.
		/// </summary>
		public void ToggleHeroModel() {
			if (_currentCharacterGameObject != null && _currentCharacterGameObject.activeInHierarchy) {
				OutGameCharacterPreview.instance.DisableCamera(false);
				GradientTexture.Hide();
			}
			else {
				if (currentView == LeftPanelView.Model) {
					OutGameCharacterPreview.instance.EnableCamera();
					GradientTexture.Show();
				}
			}
		}

		public void ShowHeroModelIfPossible() {
			if (currentView == LeftPanelView.Model) {
				OutGameCharacterPreview.instance.EnableCamera();
				GradientTexture.Show();
			}
		}

		/// <summary>
		/// Rotation is allowed only in the model view, where the preview camera can be on.
		/// </summary>
		public bool CanRotateCharacter() {
			return currentView == LeftPanelView.Model;
		}

		/// <summary>
		/// Has no effect with pad input. Armor and weapons switch to the model view, and potions,
		/// bombs, gloves, belts and boots switch to the stats view, using the same steps as
		/// SelectNextView. Other types do nothing.
		/// </summary>
		public void PlaceItem(EquipmentItemType itemType) {
			if (InputManager.InputType != InputType.Pad) {
				switch (itemType) {
					case EquipmentItemType.Armor:
					case EquipmentItemType.Weapon:
						currentView = LeftPanelView.Model;
						characterArt.Hide();
						characterStatsPanel.Hide();
						OutGameCharacterPreview.instance.EnableCamera();
						GradientTexture.Show();
						leftPanelLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.CHARACTER_MODEL);
						break;
					case EquipmentItemType.Potion:
					case EquipmentItemType.Bomb:
					case EquipmentItemType.Gloves:
					case EquipmentItemType.Belt:
					case EquipmentItemType.Boots:
						currentView = LeftPanelView.Stats;
						characterStatsPanel.Show();
						characterArt.Hide();
						OutGameCharacterPreview.instance.DisableCamera(false);
						GradientTexture.Hide();
						leftPanelLabel.Text = LanguageManager.GetLocalizedString(LocalizationKey.CHARACTER_STATS);
						break;
					default:
						break;
				}
			}
		}
	}
}
