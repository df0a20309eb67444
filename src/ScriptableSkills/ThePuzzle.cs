/*
 * Creates a timed zone at a target point. Activate snapshots damage and starts ResearchInPuzzle,
 * which polls every 0.5 seconds until puzzleEndTime. Each living mover inside ExplosionRange is
 * caught once, held in place, stunned and given WorldBane until the zone ends. When time runs out,
 * every caught mover loses WorldBane; targetable enemies take base damage plus a bonus per Breach
 * stack, with the stacks consumed, and targetable allies are healed when at least one enemy was
 * caught. The victims table, keyed by entity id, is rebuilt on each cast.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Assets._Common;
using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._Controllable._EntityPreferences;

namespace ScriptableSkills
{
    public class ThePuzzle : ScriptableSkill
    {
        private enum UsedFx
        {
            Puzzle = 0,
            PuzzleEntity = 1
        }

        /// <summary>
        /// Holds both allies and enemies. It keeps anyone caught from being caught twice and lists
        /// who is resolved at the end.
        /// </summary>
        private Hashtable victims;
        private Vector2 target2DPos;
        private float puzzleEndTime;

        private string dmgStr;
        private string dmgPerBreachStr;
        private float dmg;
        private int caughtEnemyHeroes;

        private EntityBoost puzzleStun;
        private EntityBoost worldBane;

        // CUSTOMIZATION VARIABLES
        private float customDmgScale = 0f;
        private float customWorkitme = 0f;
        private float customRange = 0f;
        
        public ThePuzzle() { }
        
        public override void Initialize(string[] commands, Skill skillParent)
        {
            base.Initialize(commands, skillParent);
            
            dmgStr = GetScriptableVal(0);
            dmgPerBreachStr = GetScriptableVal(1);
            // The 0 durations are placeholders; each poll sets both to the time remaining before
            // applying them.
            puzzleStun = new EntityBoost(1f, false, BoostType.Stunned, 0, hero, skillParent, string.Empty);
            worldBane = new EntityBoost(1f, false, BoostType.WorldBane, 0, hero, skillParent, string.Empty);
        }

        public override void PostInitialize()
        {
            base.PostInitialize();
            // DATABASE
            customDmgScale = CustomizationValue(0) + 1;
            customWorkitme = CustomizationValue(1);
            customRange = CustomizationValue(2);
            
            // ADJUST CUSTOMIZATION FOR SKILLPARENT
            skillParent.WorkTime = skillParent.WorkTime + customWorkitme;
            skillParent.Range = skillParent.Range + customRange;
        }

        public override bool Activate (Vector3 pos)
        {
            Transform puzzleFx = EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[(int) UsedFx.Puzzle], EffectManager.instance.trans, pos);
            // The puzzle effect prefab must already carry an Autodestroy, because no component is
            // added here.
            puzzleFx.GetComponent<Autodestroy>().liveTime = skillParent.WorkTime;
            FindAndSetCustomizationForVFX(puzzleFx);

            target2DPos = new Vector2(pos.x, pos.z);
            victims = new Hashtable();

            dmg = CalcStr(dmgStr);
            dmg = ScaleToAP(dmg) * customDmgScale;

            puzzleEndTime = Time.time + skillParent.WorkTime;
            ResearchInPuzzle();

            return true;
        }

        void ResearchInPuzzle()
        {
            // Runs once, after the work time has passed, and does not reschedule.
            if (puzzleEndTime < Time.time)
            {
                ICollection values = victims.Values;
                int enemies = 0;
                foreach (IMoverControllable value in values)
                {
                    if (value.EntityTeam != hero.EntityTeam)
                    {
                        enemies++;
                    }
                }

                // Caps the ally heal multiplier at 3 enemies. With 5 enemies an ally with 1000 max
                // life heals 1000 × 0.2 × 3 = 600.
                float supportFactor = Mathf.Min(3, enemies);
                
                foreach (IMoverControllable mover in values)
                {
                    // WorldBane is removed from every victim, including those no longer
                    // targetable.
                    mover.Controller.HandleRemoveEntityBoost(worldBane);
                    
                    if (mover.IsTargetable)
                    {
                        if (mover.EntityTeam != hero.EntityTeam)
                        {
                            float breaches = TheBreach.GetBreachesCount(hero, mover);

                            // For example, 150 damage plus 40 per stack on a target with 2 stacks
                            // deals 230.
                            mover.Controller.HandleHit(dmg + CalcStr(dmgPerBreachStr) * breaches, hero, skillParent);

                            TheBreach.RemoveBreachStacks(hero, mover);
                        }
                        else if (enemies > 0)
                        {
                            mover.Controller.HandleSupport(mover.MaxLife * 0.2f * supportFactor, hero, skillParent);
                        }

                        // Setting the move target to the current position stops the mover from
                        // walking toward any older destination.
                        mover.MoveTargetPosition = mover.Position;  
                    }    
                }    
                
                return;
            }
            
            // Movers caught later get shorter durations, so every stun ends with the zone. For
            // example, a mover caught 1.5 seconds into a 3-second zone gets 1.5 seconds.
            puzzleStun.activeTime = puzzleEndTime - Time.time;
            worldBane.activeTime = puzzleEndTime - Time.time;
            
            List<Entity> inSearchZone = QTree.QuadTreeFinder.FindCircle(target2DPos, skillParent.ExplosionRange);
            foreach(Entity entity in inSearchZone)
            {
                if (entity.IsMover == true && 
                    victims.ContainsKey(entity.Id) == false  &&  entity.State != EntityState.Dead) {

                    IMoverControllable moverControllable = (IMoverControllable)entity.Controller.Entity;
                    victims.Add(entity.Id, moverControllable);

                    // The bind lasts for the time remaining, matching the stun and the effect
                    // lifetime.
                    moverControllable.Controller.BindToPos(entity.Position, 0, 100, puzzleEndTime - Time.time);
                    moverControllable.Controller.HandleEntityBoost(puzzleStun);
                    moverControllable.Controller.HandleEntityBoost(worldBane);
                    
                    Transform entityPuzzleFx = EffectManager.CreateFxEffect<Transform>(skillParent.FXEffects[(int) UsedFx.PuzzleEntity], EffectManager.instance.trans, moverControllable.Position);
                    Autodestroy entityPuzzleFxAutodestroy = entityPuzzleFx.GetComponent<Autodestroy>() ?? entityPuzzleFx.gameObject.AddComponent<Autodestroy>();
                    entityPuzzleFxAutodestroy.liveTime = puzzleEndTime - Time.time;

                    if (entity.EntityType == EType.Hero && entity.EntityTeam != hero.EntityTeam)
                    {
                        caughtEnemyHeroes++;
                    }
                }
            }
            
            // A mover that enters between polls is caught at the next one, up to 0.5 seconds late.
            skillParent.RunFunAfterTime(ResearchInPuzzle, 0.5f);
        }

    }
}
