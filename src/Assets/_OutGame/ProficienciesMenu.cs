/*
 * Lets the player spend proficiency points, one per hero level, between an item track and a skill
 * track, each drawn by a ProficiencyItem. InitWithHeroInitValues loads the hero's spent points
 * into both tracks. After that, a click on a track or a rightward drag of its zipper spends one
 * point through the Upgrade methods, which raise the track, play a sound and record the point on
 * the hero. All these paths share usedProficiences and profPoints, and RefreshZippersState must
 * run after any change to redraw the zippers and the remaining-points label. Reset takes back
 * every point.
 */
using System;
using System.Linq;
using _GUI._Daikon.Core;
using _GUI._Daikon.Menu.Profile;
using Galmetec.ServerEngine.Client.Model;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets._OutGame
{
	public class ProficienciesMenu : UICharacterMenuPage
	{
		public dfControl Book;
		public dfControl ProficienciesInBook;
        
		public ProficiencyItem proficiencyItem;
		public ProficiencyItem proficiencySkillItem;
		public dfControl HeroViewPanel;
		public ParticleSystem VFXSkillLevelUp;
		public ParticleSystem VFXSkillLevelUpLast;
		public ParticleSystem VFXSkillLevelUpMaxLightening;
		public ParticleSystem VFXItemsLevelUp;
		public ParticleSystem VFXItemsLevelUpLast;
		public ParticleSystem VFXItemsLevelUpMaxLightening;
		public dfLabel proficiencyPointsLabel;
		public ProficiencyTooltip tooltipSkill;
		public ProficiencyTooltip tooltipItem;

		private Hero hero;

		[HideInInspector]
		public int usedProficiences;
		/// <summary>
		/// Total points available, set from the hero's level in proficienciesInitializedOnHero.
		/// </summary>
		private int profPoints;
		private bool isDragging;
		/// <summary>
		/// Chooses whether Update reads the mouse position or the touch at index touchDragging.
		/// </summary>
		private bool isDraggingWithMouse;
		private int touchDragging;
		/// <summary>
		/// GUI-space position that drag distance is measured from; it moves to the current position
		/// after each point spent while dragging.
		/// </summary>
		private Vector2 startPosition;
		private dfControl currentZipper;

		protected override void Awake()
		{
			base.Awake();
            
			// Both tracks share the same drag handlers, which tell the tracks apart by comparing
			// the sender with each zippersContainer.
			proficiencySkillItem.zippersContainer.DragStart += ZippersContainerOnDragStart;
			proficiencySkillItem.zippersContainer.DragEnd += ZippersContainerOnDragEnd;
            
			proficiencyItem.zippersContainer.DragStart += ZippersContainerOnDragStart;
			proficiencyItem.zippersContainer.DragEnd += ZippersContainerOnDragEnd;
		}

		private void OnDestroy()
		{
			proficiencySkillItem.zippersContainer.DragStart -= ZippersContainerOnDragStart;
			proficiencySkillItem.zippersContainer.DragEnd -= ZippersContainerOnDragEnd;
            
			proficiencyItem.zippersContainer.DragStart -= ZippersContainerOnDragStart;
			proficiencyItem.zippersContainer.DragEnd -= ZippersContainerOnDragEnd;

			// Destroys the level-up particle system components together with the menu.
			Object.Destroy(VFXSkillLevelUp);
			Object.Destroy(VFXSkillLevelUpLast);
			Object.Destroy(VFXSkillLevelUpMaxLightening);
			Object.Destroy(VFXItemsLevelUp);
			Object.Destroy(VFXItemsLevelUpLast);
			Object.Destroy(VFXItemsLevelUpMaxLightening);
		}

		public override void Hide()
		{
			base.Hide();
			ProficienciesInBook.Hide();
			Book.Hide();

			tooltipSkill.Hide();
			tooltipItem.Hide();
		}

		public override void Show()
		{
			Book.Show();
			ProficienciesInBook.Show();
			HeroViewPanel.Show();
            
			base.Show();
		}
        
		public override void InitWithHeroInitValues(Hero hero)
		{
			base.InitWithHeroInitValues(hero);
			// Both tracks are reset first, so itemLevel starts at 0 and the used-item containers
			// are empty before Init adds one prefab per spent point.
			proficiencyItem.ResetProficiency();
			proficiencySkillItem.ResetProficiency();

            
			proficienciesInitializedOnHero(hero);
            
			RefreshZippersState();
		}

		private void proficienciesInitializedOnHero(Hero hero)
		{
			this.hero = hero;

			// One point per hero level; e.g. level 5 with 3 points spent leaves 2, which
			// RefreshZippersState writes to the label.
			profPoints = hero.HeroDataBaseValues.Level;
			// Spent points are summed from the first two entries of the hero's proficiency list,
			// apart from the Type lookups below.
			usedProficiences = hero.HeroDataBaseValues.Proficiencies[0].Points + hero.HeroDataBaseValues.Proficiencies[1].Points;

			Proficiency itemProf = hero.HeroDataBaseValues.Proficiencies.FirstOrDefault(p => p.Type == ProficiencyType.Item.ToString());
			Proficiency skillProf = hero.HeroDataBaseValues.Proficiencies.FirstOrDefault(p => p.Type == ProficiencyType.Skill.ToString());

			HeroProficiency itemHeroProf = hero.Proficiencies.FirstOrDefault(p => p.ProficiencyType == ProficiencyType.Item);
			HeroProficiency skillHeroProf = hero.Proficiencies.FirstOrDefault(p => p.ProficiencyType == ProficiencyType.Skill);

			// Each track receives its spent points, whether a point is still free, and three tier
			// indexes that ProficiencyItem turns into marker positions.
			proficiencyItem.Init(itemProf.Points, usedProficiences < profPoints, itemHeroProf.TierIndexes[0], itemHeroProf.TierIndexes[1], itemHeroProf.TierIndexes[2]);
			proficiencySkillItem.Init(skillProf.Points, usedProficiences < profPoints, skillHeroProf.TierIndexes[0], skillHeroProf.TierIndexes[1], skillHeroProf.TierIndexes[2]);
		}

		public override void Clear()
		{
			base.Clear();

			proficiencyItem.Clear();
			proficiencySkillItem.Clear();
		}
        
        
		public void OnProficiencyItemClick(dfControl control, dfMouseEventArgs mouseEvent)
		{
			// A point is spent only when a point is free and the track is below both 10 and the
			// hero level.
			if (proficiencyItem.itemLevel < profPoints && usedProficiences < profPoints && proficiencyItem.itemLevel < 10)
			{
				// The step from 9 to 10 plays the final and lightning effects instead of the
				// normal effect.
				if (proficiencyItem.itemLevel + 1 == 10)
				{
					VFXItemsLevelUpLast.gameObject.SetActive (true);
					VFXItemsLevelUpLast.Play (true);
					VFXItemsLevelUpMaxLightening.gameObject.SetActive (true);
					VFXItemsLevelUpMaxLightening.Play (true);
				}
				else
				{
					VFXItemsLevelUp.gameObject.SetActive (true);
					VFXItemsLevelUp.Play (true);
				}

				UpgradeProficiencyItem();
			}

			// Runs even when no point was spent, so the zippers and label always match the counts
			// after a click.
			RefreshZippersState();
			mouseEvent.Use();
		}

		private void UpgradeProficiencyItem()
		{
			Singleton<AudioManager>.instance.PlayGUI(GUIAudioEventCode.PROFICIENCY_UPGRADE);
			
			// The local count, the track's level and the hero's record rise together; the caller
			// is left to run RefreshZippersState.
			usedProficiences++;
			proficiencyItem.MoveNext();
			hero.InsertProficiencyPoint(ProficiencyType.Item.ToString());
		}

		public void OnProficiencySkillItemClick(dfControl control, dfMouseEventArgs mouseEvent)
		{
			if (proficiencySkillItem.itemLevel < profPoints && usedProficiences < profPoints && proficiencySkillItem.itemLevel < 10)
			{
				if (proficiencySkillItem.itemLevel + 1 == 10)
				{
					VFXSkillLevelUpLast.gameObject.SetActive (true);
					VFXSkillLevelUpLast.Play (true);
					VFXSkillLevelUpMaxLightening.gameObject.SetActive (true);
					VFXSkillLevelUpMaxLightening.Play (true);
				}
				else
				{
					VFXSkillLevelUp.gameObject.SetActive (true);
					VFXSkillLevelUp.Play (true);
				}

				UpgradeProficiencySkillItem();
			}

			RefreshZippersState();
			mouseEvent.Use();
		}
        
		private void UpgradeProficiencySkillItem()
		{
			Singleton<AudioManager>.instance.PlayGUI(GUIAudioEventCode.PROFICIENCY_UPGRADE);
			
			usedProficiences++;
			proficiencySkillItem.MoveNext();
			hero.InsertProficiencyPoint(ProficiencyType.Skill.ToString());
		}
        
		public void RefreshZippersState()
		{
			proficiencyItem.SetZipperState(usedProficiences != profPoints);
			proficiencySkillItem.SetZipperState(usedProficiences != profPoints);
			proficiencyPointsLabel.Text = (profPoints - usedProficiences).ToString();
		}
        
		public void OnResetButtonClick(dfControl control, dfMouseEventArgs mouseEvent)
		{
			Reset();
		}

		public void Reset()
		{
			// Does nothing while the page is hidden.
			if (!IsVisible)
				return;
            
			usedProficiences = 0;
			proficiencyItem.ResetProficiency();
			proficiencySkillItem.ResetProficiency();
			proficiencyItem.SetZipperState(usedProficiences != profPoints);
			proficiencySkillItem.SetZipperState(usedProficiences != profPoints);
			proficiencyPointsLabel.Text = (profPoints - usedProficiences).ToString();
			// The hero's record is cleared after the UI, matching the local count of zero.
			hero.ResetProficiencies();
		}

		private void ZippersContainerOnDragStart(dfControl control, dfDragEventArgs dragEvent)
		{
			// Dragging a track still at level 0 spends a point at once, before any movement;
			// Update spends the later points.
			if (control == proficiencySkillItem.zippersContainer && proficiencySkillItem.itemLevel == 0)
			{
				if (proficiencySkillItem.itemLevel < 10 && usedProficiences < profPoints)
					UpgradeProficiencySkillItem();
				RefreshZippersState();
			}
			if (control == proficiencyItem.zippersContainer && proficiencyItem.itemLevel == 0)
			{
				if (proficiencyItem.itemLevel < 10 && usedProficiences < profPoints)
					UpgradeProficiencyItem();
				RefreshZippersState();
			}

			isDragging = true;
			Vector2 pos = Vector2.zero;
			// Either mouse button held means a mouse drag. Otherwise the first touch that has not
			// ended or been canceled is followed, and pos stays zero if no such touch exists.
			if (Input.GetMouseButton(0) || Input.GetMouseButton(1))
			{
				isDraggingWithMouse = true;
				pos = Input.mousePosition;
			}
			else
			{
				for (int i = 0; i < Input.touches.Count(); i++)
				{
					Touch tempTouch = Input.touches[i];
					if (tempTouch.phase != TouchPhase.Ended && tempTouch.phase != TouchPhase.Canceled)
					{
						touchDragging = i;
						pos = tempTouch.position;
						break;
					}
				}
				isDraggingWithMouse = false;
			}

			dragEvent.State = dfDragDropState.Dragging;
			dragEvent.Use();
            
			// Stored in GUI coordinates so Update can compare it with later pointer positions
			// converted the same way.
			startPosition = control.GetManager().ScreenToGui(pos);
			currentZipper = control;
		}

		private void ZippersContainerOnDragEnd(dfControl control, dfDragEventArgs dragEvent)
		{
			// Ignores drag ends that were not preceded by a handled drag start.
			if (!isDragging)
				return;
            
			isDragging = false;
			dragEvent.State = dfDragDropState.None;
			dragEvent.Use();
		}

		private void Update()
		{
			if (!isDragging)
				return;
            
			Vector2 pos = Vector2.zero;
			if (isDraggingWithMouse)
			{
				pos = Input.mousePosition;
			}
			else
			{
				if (Input.touches.Count() > 0)
				{
					// Reads the touch by the index stored when the drag started.
					Touch control = Input.GetTouch(touchDragging);
					pos = control.position;
				}
			}

			Vector2 position = currentZipper.GetManager().ScreenToGui(pos);

			// Only rightward movement counts: more than 85 GUI units past startPosition spends one
			// point. E.g. start x 100 and pointer x 190 spends a point and moves the start to 190,
			// so the next point needs x above 275.
			if ((position - startPosition).x > 85f)
			{
				if (currentZipper == proficiencySkillItem.zippersContainer)
				{
					if (proficiencySkillItem.itemLevel < 10 && usedProficiences < profPoints)
					{
						UpgradeProficiencySkillItem();
						startPosition = position;
					}

					RefreshZippersState();
				}
				if (currentZipper == proficiencyItem.zippersContainer)
				{
					if (proficiencyItem.itemLevel < 10 && usedProficiences < profPoints)
					{
						UpgradeProficiencyItem();
						startPosition = position;
					}

					RefreshZippersState();
				}
			}
		}
	}
}
