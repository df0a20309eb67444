/*
 * A stance-switching skill with a slowing projectile and a revive at the place of death.
 * Initialize grants a long attack-range boost and subscribes to stance, state and hit events;
 * stance 1 drops that boost and uses the fist attack bullet, other stances restore it with the
 * rock bullet. After OnEnableSkill, UpdateStance checks once a second and matches the stance to
 * whether the skill is activable. When the hero dies without a qualifying last hit, Respawn
 * revives it where it fell after 3 seconds, at most once per 30 seconds.
 */
namespace ScriptableSkills
{
    using Assets._Controllable.BasicEntity;
    using Assets._Controllable._EntityPreferences;
    using Assets._Manager;
    using QTree;
    using UnityEngine;
    using Assets._Controller;

    public class StoneToss : ScriptableSkill
	{
		// Значения задаваемую через функции - пример: @D#0.5
		private EntityBoost rangeBoost;
		private EntityBoost enemySpeedB;
        private string dmgStr;
        private string slowStr;

        private Vector3 positionBeforeDeath;
        /// <summary>
        /// Set by each hit taken while alive and read on death, so it reflects the hit that came
        /// just before dying.
        /// </summary>
        private bool lastSkillHit;

        private float dmg;
        private float slowFactor;
        private float nextAllowedRespawnInDeathplace;

        //кастомизированные значения
        private float customDmg;
		private float customSlowTime;
		private float customSlow;

		/// <summary>
		/// Values index skillParent.Bullets: Fist is 1 and Rock is 2.
		/// </summary>
		private enum UsedBullets {
			SkillBullet = 0,
			Fist,
			Rock
		}

        private enum UsedFX
        {
            DustRing = 0
        }


		public StoneToss():base() {}

		//Начального значения скилла!
		public override void Initialize(string[] commands, Skill skillParent)
		{
			base.Initialize(commands, skillParent);
            dmgStr = GetScriptableVal(0);
            slowStr = GetScriptableVal(1);

		    enemySpeedB = new EntityBoost(0, false, BoostType.MSpeed, 5f, hero, skillParent);
            // With a 10000 second duration, the range boost lasts in practice until OnStanceChange
            // removes it.
            rangeBoost = new EntityBoost(3, true, BoostType.AttackRange, 10000f, hero, skillParent);

		    hero.Controller.HandleEntityBoost(rangeBoost);
            ((Hero)hero.LocalEntity).onStanceChange += OnStanceChange;
		    hero.LocalEntity.onStateChanged += OnStateChange;
		    hero.Controller.onHandleHit += OnHandleHit;
		}

	    public override void PostInitialize()
	    {
	        // Получение кастомизированных значений
            customDmg = CustomizationValue(0) + 1;
            customSlowTime = CustomizationValue(1) ;
            customSlow = CustomizationValue(2);

            enemySpeedB.activeTime += customSlowTime;
	    }

		public override bool Activate(Vector3 beg, Vector3 end)
		{
			dmg = ScaleToAP(CalcStr(dmgStr)) * customDmg;
			slowFactor = CalcStr(slowStr) + customSlow;

			return true;
		}

        public override void OnBulletHit(IEntityControllable target)
        {
            base.OnBulletHit(target);
            if (!target.IsTargetable || !target.IsMover || target.EntityTeam == hero.EntityTeam) return;
            IMoverControllable tar = (IMoverControllable) target;
            // The slow is a fraction of base speed: factor 0.3 on base speed 5 gives -1.5.
            enemySpeedB.val = -slowFactor * tar.MoveSpeedBaseValue;
            tar.Controller.HandleEntityBoost(enemySpeedB);

			tar.Controller.HandleHit(dmg, hero, skillParent);
        }

       
		public override void OnEnableSkill(Skill skill)
		{
            UpdateStance();
		}


	    private void UpdateStance()
	    {
            if (skillParent.Level > 0)
            {
                // Activable forces stance 0 and not activable forces stance 1; at level 0 nothing
                // changes, but the check keeps rescheduling itself.
                if (skillParent.IsActivable && hero.Stance == 1) hero.Stance = 0;
                else if (!skillParent.IsActivable && hero.Stance == 0) hero.Stance = 1;
            }

            skillParent.RunFunAfterTime(UpdateStance, 1f);
	    }

		private void OnStanceChange(IHeroControllable sender, int before, int after)
		{
			if(after == 1) {
                hero.Controller.HandleRemoveEntityBoost(rangeBoost);
				hero.SimpleAttackBullet = skillParent.Bullets[(int)UsedBullets.Fist];
			} else {
				hero.Controller.HandleEntityBoost(rangeBoost);
				hero.SimpleAttackBullet = skillParent.Bullets[(int)UsedBullets.Rock];
			}
		}

        private void OnStateChange(EntityState before, EntityState after, IEntityControllable entity)
	    {
	        if (before == after) return;
	        if (after == EntityState.Dead)
	        {
	            positionBeforeDeath = HeightMap.CalcPositionWithHeight(hero.Position) + new Vector3(0, 0, 0.01f);
                // The 3 second margin matches the delay before Respawn, which checks the window
                // again against the time at that moment.
                if (!lastSkillHit && nextAllowedRespawnInDeathplace < Time.time + 3)
	            {
	                skillParent.RunFunAfterTime(Respawn, 3);
                    // The normal respawn interval is set just past the 3 second delay, so the
                    // scheduled Respawn runs first.
                    hero.RespawnInterval = 3.1f;
	            }
            }
	    }

        private void Respawn()
        {
            if (!lastSkillHit && nextAllowedRespawnInDeathplace < Time.time)
            {
                // Only the game master moves and respawns the hero; every client schedules the
                // height update and, for its own hero, moves the camera.
                if (NetworkManager.IsGameMaster)
                {
                    hero.FixedPosition = positionBeforeDeath;
                    hero.Controller.Respawn(positionBeforeDeath);
                }
                skillParent.RunFunAfterTime(UpdatePosition, 1);
                if (PlayerManager.instance.LocalHero != null && PlayerManager.instance.LocalHero.Id == hero.Id) CameraController.instance.SmoothLookAtPoint(hero.FixedPosition);
                nextAllowedRespawnInDeathplace = Time.time + 30f;
            }
        }

        private void UpdatePosition()
        {
            hero.Position = HeightMap.CalcPositionWithHeight(hero.Position);
            hero.LocalEntity.UpdateQTree(true);
        }

        private void OnHandleHit(float dmg, IAttackerControllable attacker, Skill skill)
	    {
	        if (hero.State == EntityState.Dead) return;
            // A hit counts if it deals more than 2 and comes from a skill or a healing tower; any
            // other hit while alive clears the flag.
            lastSkillHit = dmg > 2 && (skill || attacker.EntityType == EType.HealingTower);
	    }
	}
}
