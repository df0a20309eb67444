/*
 * A delayed leap that ends in a ring of walls. Activate snaps the target point to ground height,
 * stores damage and wall length, and schedules DashToEnd after 1.5 seconds; DashToEnd slides the
 * hero there over dashTime and schedules HitTheGround for the landing. Meanwhile, enemy movers
 * touched by the skill's bullet are dragged to just past the landing point. HitTheGround stuns
 * targetable units in the secondary range, damages enemies, spawns six walls around the hero and
 * explodes the bullet. If the hero cannot cast at either step, the bullet is force-exploded
 * instead.
 */
namespace ScriptableSkills
{
    using System.Collections.Generic;
    using Assets._Controllable.BasicEntity;
    using Assets._Controllable._EntityPreferences;
    using QTree;
    using UnityEngine;

    public class Rupture : ScriptableSkill
	{
		// Значения задаваемую через функции - пример: @D#0.5
		private Vector3 end;
		private Vector3 beg;
	    private float dmg;
	    private float lenOfWall;
	    private string dmgStr;
        private string lenOfWallStr;

        /// <summary>
        /// Set when the dash starts, so OnBulletHit can give dragged targets only the remaining
        /// dash time.
        /// </summary>
        private float dashStartTime;
        private EntityBoost stun;
        private const float dashTime = 0.5f;

        //кастомизированные значения
        private float customDmg;
        private float customWallLen;
        private float customRange;

		public Rupture():base() {}

		//Начального значения скилла!
		public override void Initialize(string[] commands, Skill skillParent)
		{
			base.Initialize(commands, skillParent);
		    dmgStr = commands[0];
		    lenOfWallStr = commands[1];
            stun = new EntityBoost(1, false, BoostType.Stunned, .5f, hero, skillParent);
		}

        public override void PostInitialize()
        {
            // Получение кастомизированных значений
            customDmg = CustomizationValue(0) + 1;
            customWallLen = CustomizationValue(1);
            customRange = CustomizationValue(2);
            skillParent.Range += customRange;
        }




        public override bool Activate(Vector3 beg, Vector3 end)
        {
            end.y = HeightMap.GetHeight(end);

            this.end = end;
            this.beg = beg;
            dmg = CalcStr(dmgStr);
            dmg = ScaleToAP(dmg) * customDmg;
            lenOfWall = CalcStr(lenOfWallStr) + customWallLen;

            skillParent.RunFunAfterTime(DashToEnd, 1.5f);

            return true;
        }


        private void DashToEnd()
	    {
            if (!hero.IsCastingBlockedByBoostsOrDeath)
            {
                hero.SetTemporaryAnimationState(300000, 1, dashTime);
                dashStartTime = Time.time;
                hero.Controller.SlideToPosition(end, dashTime);
                skillParent.RunFunAfterTime(HitTheGround, dashTime);
            } else
            {
                lastBullet.ForceExplode();
            }
	    }

        public override void OnBulletHit(IEntityControllable target)
        {
            if(target.EntityTeam == hero.EntityTeam || !target.IsMover || !target.IsTargetable) return;
            // The target ends past the landing point by twice its radius; 0.2 seconds into a 0.5
            // second dash, it slides there in the remaining 0.3.
            target.Controller.SlideToPosition(end + (end - target.Position).normalized * target.Radius*2, dashTime - (Time.time - dashStartTime));
        }

        private void HitTheGround()
        {
            if (hero.IsCastingBlockedByBoostsOrDeath)
            {
                if (lastBullet != null && !lastBullet.IsExploded) lastBullet.ForceExplode();
                return;
            }

            hero.SetTemporaryAnimationState(900000, 1, 0.5f);

            List<Entity> ents = QuadTreeFinder.FindCircle(hero.QuadTreePosition, skillParent.SecondaryRange);
            foreach(Entity ent in ents)
            {
                if (!ent.IsTargetable) continue;
                // The stun is not filtered by team; only the damage below is limited to enemies.
                ent.Controller.HandleEntityBoost(stun);

                if(ent.EntityTeam != hero.EntityTeam)
                {
                    ent.Controller.HandleHit(dmg, hero, skillParent);
                }
            }
            
            int numOfTraps = 6;
            float ang = 0;
            float angStep = 360f/numOfTraps;

            for (int i = 0; i < numOfTraps; i++)
            {
                // Angles run 0, 60, ..., 300 degrees, with sine for x and cosine for z, so the
                // first wall sits along +z at the secondary range.
                float x = hero.Position.x + Mathf.Sin(ang * (3.14f / 180f)) * skillParent.SecondaryRange;
                float z = hero.Position.z + Mathf.Cos(ang * (3.14f / 180f)) * skillParent.SecondaryRange;

                SpawnManager.instance.CreateSpawn(skillParent, new Vector3(x, HeightMap.GetHeight(x,z), z), hero.Position, new Vector3(lenOfWall, 1, 1),
                    skillParent.UsedSpawns[0]);
                ang += angStep;
            }
            if (lastBullet != null && !lastBullet.IsExploded) lastBullet.ForceExplode();
        }


    }
}
