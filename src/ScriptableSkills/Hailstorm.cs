/*
 * Drops an opening blast at the target, then chains further blasts through ice reflections stored
 * by another skill, each blast weaker than the last. Activate computes damage and slow, hits at
 * the target with ExplosionRange, switches explosionRange to SecondaryRange and schedules
 * HailStorm. Each HailStorm tick cuts the damage, jumps to the nearest reflection within
 * explosionRange of the last blast, consumes it and reschedules itself; the chain stops when no
 * reflection is found. explosionRange, dmg and lastExplosionPos carry the chain's state between
 * ticks and are reset only by Activate.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using QTree;

namespace ScriptableSkills
{
    public class Hailstorm : ScriptableSkill
    {
        string dmgStr, slowFactorStr, dmgDecraseFactorStr;
        float dmg, slowFactor, dmgDecreaseFactor;
        EntityBoost slow;
        float explosionRange;

        float customDmg = 0f;
        float customRadius = 0f;
        float customRange = 0f;

        enum UsedFX
        {
            Thunder,
            Hailstorm
        }
        

        


        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
            dmgStr = commands[0];
            slowFactorStr = commands[1];
            dmgDecraseFactorStr = commands[2];

            slow = new EntityBoost(0f, false, BoostType.MSpeed, 3f, hero, skillParent);
        }

        public override void PostInitialize()
        {
            // Customization 0 is a bonus fraction on damage (0.2 gives 1.2x); values 1 and 2 are
            // added to the skill's cast range and explosion radius.
            customDmg = CustomizationValue(0) + 1f;
            customRange = CustomizationValue(1);
            customRadius = CustomizationValue(2);
            skillParent.ExplosionRange += customRadius;
            skillParent.Range += customRange;

        }

        public override bool Activate(Vector3 pos)
        {
            dmg = ScaleToAP(CalcStr(dmgStr)) * customDmg;
            dmgDecreaseFactor = CalcStr(dmgDecraseFactorStr);
            slowFactor = CalcStr(slowFactorStr);

            explosionRange = skillParent.ExplosionRange;
            EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[(int)UsedFX.Thunder], Singleton<EffectManager>.instance.trans, pos, Quaternion.identity, -1);


            HitInRange(pos);

            lastExplosionPos = pos;

            // From here on, explosionRange is both the search radius for the next reflection and
            // the blast radius.
            explosionRange = skillParent.SecondaryRange;
            skillParent.RunFunAfterTime(new Skill.AfterTimeRunFun(HailStorm), 0.25f);
           

            return true;
        }

        void HailStorm()
        {
            // Damage shrinks geometrically: 100 with a factor of 0.2 becomes 80, then 64, then
            // 51.2.
            dmg -= dmg * dmgDecreaseFactor;
            lastExplosionPos = ExplodeReflectionOnPosition(lastExplosionPos);


            // Vector3.zero is the no-reflection-found result of ExplodeReflectionOnPosition and
            // ends the chain; later ticks run 0.75 s apart.
            if (lastExplosionPos != Vector3.zero && dmg > -1f)  skillParent.RunFunAfterTime(new Skill.AfterTimeRunFun(HailStorm), 0.75f);
        }

        Vector3 lastExplosionPos;

        Vector3 ExplodeReflectionOnPosition(Vector3 pos)
        {
            Transform objToDelete = null;

            object val = null;
            List<Transform> reflections = null;

            // Reads the reflection list stored under key 0 of skill 0's ScriptableData;
            // ReflectionInIce.CreateReflection keeps its reflections in a list under that key of
            // its own skill. If the key is absent, no reflection is found.
            if (hero.GetSkill(0).ScriptableData.TryGetValue(0, out val))
            {
                // Starts just past the squared range, so only reflections with squared distance
                // under range² + 1 qualify: range 4 accepts distances below about 4.12.
                float closestDistance = explosionRange * explosionRange + 1f;
                reflections = (List<Transform>)val;

                for (int i = 0; i < reflections.Count; i++)
                {
                    Transform reflection = reflections[i];
                    if (reflection != null)
                    {
                        float dist = (reflection.position - pos).sqrMagnitude;
                        if (dist < closestDistance)
                        {
                            objToDelete = reflection;
                            closestDistance = dist;
                        }
                    }
                }
            }

            if (objToDelete == null) return Vector3.zero;

            pos = objToDelete.position;
            // Each consumed reflection doubles the radius for both this blast and the next search:
            // 4, then 8, then 16.
            explosionRange *= 2f;

            // The reflection is removed from the shared list before it is destroyed, so later
            // searches cannot pick it again.
            reflections.Remove(objToDelete);
            GameObject.Destroy(objToDelete.gameObject);

            HitInRange(pos);

            AudioEvent coldEvent = skillParent.GetAudioEvent(SkillAudioEventCode.HailstormColdExplosion);
            Singleton<AudioManager>.instance.PlaySpecialEvent(hero, coldEvent, pos);

            EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[(int)UsedFX.Hailstorm], Singleton<EffectManager>.instance.trans, pos, Quaternion.identity, -1);
            return pos;
        }

       void HitInRange(Vector3 pos)
        {
            List<Entity> entities = QuadTreeFinder.FindCircle(new Vector2(pos.x, pos.z), explosionRange);

            foreach (Entity enemy in entities)
            {
                // Allies, untargetable entities and buildings are skipped.
                if (!enemy.IsTargetable || enemy.EntityTeam == hero.EntityTeam || enemy.IsBuilding) continue;

                enemy.Controller.HandleHit(dmg, hero, skillParent, false);

                if(enemy.IsMover)
                {
                    slow.val = -slowFactor * ((Mover)enemy).MoveSpeedBaseValue;
                    enemy.Controller.HandleEntityBoost(slow);
                }
            }
        }
    }
}
