/*
 * Tracks an entity's level from experience. Setting Exp levels up or down in loops until the value
 * sits between the previous and next thresholds, staying within 0 and the configured max level.
 * Each step passes the level boost, or the boost for a level down, to the level-change callback,
 * and level-up listeners are skipped for levels regained after a level down. Each level's
 * experience step grows by LevelSettings.increaseExpPerLevel.
 */
using UnityEngine;

using Assets._Common;
using Assets._Controllable.BasicEntity;

namespace Assets._Controllable._EntityPreferences
{
    public class Level
    {
        public delegate void OnLevelChange(Statistics boost);
        public delegate void OnLevelUp(IEntityControllable entity);

        public static int perDragonKillExp = 1000;

        public readonly Statistics _afterLvlBoost;

        public readonly Statistics _afterLvlDownBoost;

        //  ------  ||  ------

        private int level = 1;
        private int exp = 0;
        private int nextLvlExp = 100;
        private int prevLvlExp = 0;
        private int expPerLevel = 100;

        private OnLevelChange onLevelChange;
        private OnLevelUp onLevelUp;

        /// <summary>
        /// Counts level downs not yet won back; while it is positive, a level up spends one instead
        /// of notifying listeners.
        /// </summary>
        private int levelDownCounter = 0;
       
        //  ------  ||  ------

        private IEntityControllable _entity;

        public Level(Statistics afterLevelBoost, OnLevelChange onLvlChange, IEntityControllable entity)
        {
            _afterLvlBoost = afterLevelBoost;
            onLevelChange = onLvlChange;
            _entity = entity;

            _afterLvlDownBoost = new Statistics();
            _afterLvlDownBoost.Initialize();
            // Built as a fresh Statistics minus the level boost; LvlDown passes it to the
            // level-change callback.
            _afterLvlDownBoost = Statistics.SubstractStats(_afterLvlDownBoost, _afterLvlBoost, false); 
        }
  
        private void LvlUp()
        {
            if (level == Settings.maxLevel)
                return;

            // With the default increment of 90, level 1 (prev 0, next 100, step 100) becomes level
            // 2 with prev 100, step 190 and next 290.
            prevLvlExp += expPerLevel;
            expPerLevel += Settings.increaseExpPerLevel;      
            nextLvlExp += expPerLevel;

            this.level++;

            onLevelChange(_afterLvlBoost);
            if (levelDownCounter <= 0 && onLevelUp != null)
            {
                onLevelUp(_entity);
                levelDownCounter = 0;
            }
            else 
            { 
                levelDownCounter--;
            }
        }

        private void LvlDown()
        {
            if (level <= 0)
                return;

            // Undoes LvlUp in reverse order: next drops by the current step, the step shrinks,
            // then prev drops by the smaller step, so level 3 (prev 290, next 570) returns to prev
            // 100, next 290.
            nextLvlExp -= expPerLevel;
            expPerLevel -= Settings.increaseExpPerLevel;
            prevLvlExp -= expPerLevel;
            
            Debug.Log("Level down " + level + " " + _entity.EntityName); 
            
            this.level--;
            
            onLevelChange(_afterLvlDownBoost);
            
            levelDownCounter++;
        }

        public void AddOnLevelUpDelegate(OnLevelUp onLevelUp)
        {
            this.onLevelUp += onLevelUp;
        }

        public void RemoveOnLevelUpDelegate(OnLevelUp onLevelUp)
        {
            this.onLevelUp -= onLevelUp;
        }

        public int Exp
        {
            get
            {
                return this.exp;
            }
            set
            {
                this.exp = value;

                // E.g. setting 300 at level 1 passes the 100 and 290 thresholds and stops at level
                // 3, whose next threshold is 570.
                while (this.exp >= this.nextLvlExp && this.level < Settings.maxLevel)
                {
                    LvlUp();
                }

                while (this.exp < this.prevLvlExp && this.level > 0)
                {
                    LvlDown();
                }
            }
        }
        public int Lvl
        {
            get { return this.level; }
        }
        public int NextLvlExp
        {
            get { return this.nextLvlExp; }
        }
        public int PrevLvlExp
        {
            get { return prevLvlExp; }
        }
        public static LevelSettings Settings
        {
            get { return LevelSettings.currentInstance; }
        }

        public Statistics AfterLvlBoost
        {
            get { return _afterLvlBoost; }
        }
    }
}
