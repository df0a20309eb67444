/*
 * Strikes the enemy nearest a target point, damages enemies around it and leaves an ice reflection
 * there that slows and chips any enemy entering it. Passively, a hit that would bring the hero's
 * life to zero or below spawns a slowing mist at the hero's position. Reflections are kept in a
 * list under key 0 of this skill's ScriptableData, which is where Hailstorm looks for them.
 * PostInitialize must run before use: it applies customization, hooks the hero's hit event, and
 * creates the mist boost and the stack-time table the passive relies on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;
using Assets._Manager;
using QTree;

namespace ScriptableSkills
{
    public class ReflectionInIce : ScriptableSkill
    {
        enum UsedFX
        {
            Reflection,
            ReflectionExplode,
            SkillExplosion,
            PassiveHailstorm
        }

        string dmgStr;
        float dmg;
        ISpawnControllable lastShield;
        EntityBoost slow, hypotherm, mistSlow;


        float customDmg = 0f;
        float customRadius = 0f;
        float customSlow = 0f;



        /// <summary>
        /// Reflection tint: near white when the local player is on the caster's team, red
        /// otherwise.
        /// </summary>
        private Color iceAllyColor = new Color(0.89f, 0.89f, 0.89f);
        private Color iceEnemyColor = new Color(0.89f, 0.1f, 0.1f);


        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
            dmgStr = commands[0];
            slow = new EntityBoost(0f, false, BoostType.MSpeed, 3f, hero, skillParent);
            hypotherm = new EntityBoost(1f, false, BoostType.Hypothermia, 3f, hero, skillParent);
        }

        void InitCustomization()
        {
            customDmg = CustomizationValue(0) + 1f;
            customRadius = CustomizationValue(1);
            // Unlike damage, this is added directly to the 0.35 slow fraction in
            // OnReflectionTrigger.
            customSlow = CustomizationValue(2);
            skillParent.ExplosionRange += customRadius;
        }

        


        public override bool Activate(Vector3 pos)
        {
            dmg = ScaleToAP(CalcStr(dmgStr)) * customDmg;

            List<Entity> entities = QuadTreeFinder.FindCircle(new Vector2(pos.x, pos.z), skillParent.ExplosionRange);
            Entity target = null;
            // Squared-distance cap: inside the ExplosionRange search, only enemies closer than 100
            // units can be chosen.
            float closestDistance = 10000f;

            foreach (Entity enemy in entities)
            {
                if (!enemy.IsTargetable || enemy.EntityTeam == hero.EntityTeam) continue;

                
                float dist = (enemy.Position - pos).sqrMagnitude;
                if (dist < closestDistance)
                {
                    closestDistance = dist;
                    target = enemy;
                }
            }

            // With no enemy in range, only the explosion effect plays, with no damage and no
            // reflection.
            if (target != null)
            {
                HitTarget(target);
                ShowExplosion(target.Position);
            }
            else
            {
                ShowExplosion(pos);
            }


            return true;
        }

        void ShowExplosion(Vector3 pos)
        {
            EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[(int)UsedFX.SkillExplosion], Singleton<EffectManager>.instance.trans, pos, Quaternion.identity, -1);
        }

        void HitTarget(Entity target)
        {
            // The reflection is placed at the chosen target, and the area damage is centred on
            // that target rather than on the cast point.
            CreateReflection(target.Position, target);

            List<Entity> entities = QuadTreeFinder.FindCircle(target.QuadTreePosition, skillParent.ExplosionRange);

            foreach (Entity victim in entities)
            {
                if (!victim.IsTargetable || victim.EntityTeam == hero.EntityTeam) continue;
                victim.Controller.HandleHit(dmg, hero, skillParent, false);
            }
        }

        public void CreateReflection(Vector3 position, IEntityControllable reflectionTarget)
        {
            object val = null;
            List<Transform> reflections = null;
            // Creates the shared list on first use so every later cast, and Hailstorm, see the
            // same instance.
            if (!skillParent.ScriptableData.TryGetValue(0, out val))
            {
                reflections = new List<Transform>();
                skillParent.ScriptableData[0] = reflections;
            }
            else
            {
                reflections = (List<Transform>)val;
            }

            Transform eff = EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[(int)UsedFX.Reflection], Singleton<EffectManager>.instance.trans, position, Quaternion.identity, -1);

            // At quality level 3 or higher, a visible hero target's current pose is baked into a
            // new mesh so the reflection copies it.
            if (((int)Singleton<QualityManager>.instance.GameQuality) >= 3 && reflectionTarget.EntityType == EType.Hero && reflectionTarget.MainRenderer.isVisible)
            {
                SkinnedMeshRenderer smr = reflectionTarget.MainRenderer as SkinnedMeshRenderer;

                if (smr != null)
                {
                    Mesh targetMesh = new Mesh();
                    smr.BakeMesh(targetMesh);
                    targetMesh.name = "ReflectionFromTriss";

                    MeshFilter meshFilter = eff.GetComponentInChildren<MeshFilter>();
                    if (meshFilter != null)
                    {
                        meshFilter.mesh = targetMesh;
                        meshFilter.transform.rotation = reflectionTarget.MainRenderer.transform.rotation;
                    }
                    else
                    {
                        // Falls back to a SkinnedMeshRenderer when the effect has no MeshFilter.
                        SkinnedMeshRenderer skinnedMeshRenderer = eff.GetComponentInChildren<SkinnedMeshRenderer>();
                        skinnedMeshRenderer.sharedMesh = targetMesh;
                        skinnedMeshRenderer.transform.rotation = reflectionTarget.MainRenderer.transform.rotation;
                    }
                }
            }

            // Defaults to West when there is no local hero.
            Team localTeam = Team.West;

            if (Singleton<PlayerManager>.instance.LocalHero != null)
            {
                localTeam = Singleton<PlayerManager>.instance.LocalHero.EntityTeam;
            }
            eff.GetComponentInChildren<Renderer>().material.SetColor("_Color", localTeam == hero.EntityTeam ? iceAllyColor : iceEnemyColor);

            // Plays the explode effect when the reflection object is disabled or destroyed, for
            // example when Hailstorm consumes it.
            eff.gameObject.AddComponent<CreateEffectOnObjectDisable>().effect = skillParent.FXEffects[(int)UsedFX.ReflectionExplode];
            SkillTrigger skillTrigger = eff.gameObject.AddComponent<SkillTrigger>();
            skillTrigger.Initialize(SkillTriggerType.Area, new Vector2[] { new Vector2(position.x, position.z) }, 1f, 3.5f, 11f);
            skillTrigger.onEntityTrigger += OnReflectionTrigger;
            


            // Added last; Hailstorm removes entries from this list as it consumes them.
            reflections.Add(eff);
        }
        
        private void OnReflectionTrigger(Entity e, SkillTrigger skill)
        {
            if (e.IsMover && e.IsTargetable && e.EntityTeam != hero.EntityTeam)
            {
                Mover mover = (Mover)e;
                // E.g. customSlow 0.1 on base speed 5: -(0.35 + 0.1) * 5 = -2.25.
                slow.val = -(0.35f + customSlow) * mover.MoveSpeedBaseValue;
                e.Controller.HandleEntityBoost(slow);
                // Each trigger also deals 1% of the entity's max life.
                e.Controller.HandleHit(e.MaxLife * 0.01f, hero, skillParent, false);
            }
         
        }

        public override void PostInitialize()
        {
            InitCustomization();
            hero.Controller.onHandleHit += OnHit;

            // Boost tied to skill 3 under the name MistSlow; its activeTime also throttles stack
            // effects in OnHeilstormTrigger.
            mistSlow = new EntityBoost(0f, true, BoostType.MSpeed, 3f, hero, hero.GetSkill(3), "MistSlow");
            lastPassiveStackAdd = new Hashtable();
        }

        Hashtable lastPassiveStackAdd;
        private void OnHit(float dmg, IAttackerControllable attacker, Skill skill)
        {
            // Continues only when both the raw and the calculated damage reach the current life:
            // with life 50, raw 60 and calculated 45 it returns early.
            if (hero.Life > dmg || hero.Life > hero.CalculateHit(dmg,attacker,skill)) return;

            // Each qualifying hit creates a new trigger object at the hero's position.
            GameObject summonTriggerObj = new GameObject("TrissPassiveTrigger");
            SkillTrigger summonTrigger = summonTriggerObj.AddComponent<SkillTrigger>();
            summonTrigger.Initialize(SkillTriggerType.Area, new Vector2[] {hero.QuadTreePosition}, 1f, 5f, 5f);
            summonTrigger.onEntityTrigger += OnHeilstormTrigger;





            EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[(int)UsedFX.PassiveHailstorm], Singleton<EffectManager>.instance.trans, HeightMap.CalcPositionWithHeight(hero.Position), Quaternion.identity, -1);
           
        }

        private void OnHeilstormTrigger(Entity victim, SkillTrigger arg2)
        {
           if(victim.EntityTeam == hero.EntityTeam || !victim.IsTargetable || !victim.IsMover) return;

            victim.Controller.HandleHit(victim.MaxLife * 0.01f, hero, skillParent, false);
            // 10% of base speed: base speed 5 gives -0.5.
            mistSlow.val = ((Mover)victim).MoveSpeedBaseValue * -0.1f;
            victim.Controller.HandleEntityBoost(mistSlow);

            float lastHit = 0f;
            // A victim not yet in the table uses 0 as its last stack time, so its first trigger
            // adds a stack once Time.time exceeds activeTime.
            if (lastPassiveStackAdd.ContainsKey(victim.Id)) lastHit = (float)lastPassiveStackAdd[victim.Id];

            // Stack visuals are added at most once per activeTime per victim, while damage and
            // slow apply on every trigger.
            if (Time.time - lastHit > mistSlow.activeTime)
            {
                lastPassiveStackAdd[victim.Id] = Time.time;
                EffectManager.CreateStack(skillParent.StackEffects[0], mistSlow.Name, victim,true);
            }

        }
        
    }
}
