/*
 * Describes one timed stat modifier: its value, sign, type, lifetime, stack counts and the owner
 * and skill it came from. Each boost takes an id from a static counter unless one is forced, and
 * equality and hashing rest on that id plus type, so a copy made by the copy constructor counts as
 * the same boost as its source. Restart, run by the full constructor, sets the deactivation time
 * from the current game time and resets the stack count to 1.
 */
using Assets._Controllable.BasicEntity;
using UnityEngine;

namespace Assets._Controllable._EntityPreferences
{
    [System.Serializable]
    public class EntityBoost : System.IEquatable<EntityBoost>
    {
        #region Accessors

        public float val;
        public bool isPositive;

        public string name = string.Empty;

        public BoostType type;
        public float activeTime;

        public int stackCount;
        public int maxStackCount = 1;

        public Texture2D boostIcon;

        public readonly int id;

        #endregion

        /// <summary>
        /// Shared by all boosts; e.g. when it reads 5, the next new boost takes id 5 and leaves 6.
        /// </summary>
        private static int boostCounter;

        #region Intra-class storage

        private IAttackerControllable owner;
        private Skill skill;

        //  ------  ||  ------
        
        #endregion

        #region Constructors

        public EntityBoost()
        {
            id = boostCounter++;
        }

        /// <summary>
        /// Keeps source.id, so id-based lookups treat the copy as the original; the icon is copied
        /// separately because the chained constructor does not take it.
        /// </summary>
        public EntityBoost(EntityBoost source)
            : this(source.val, source.isPositive, source.type, source.activeTime, source.owner, source.skill, source.name, source.id, source.maxStackCount)
        {
            boostIcon = source.boostIcon;
        }

        public EntityBoost(float value, bool isPositive, BoostType type, float activeTime, IAttackerControllable owner, Skill skill = null, string name = "", int forcedId = -1, int maxStackCount = 1)
        {
            val = value;
            this.isPositive = isPositive;

            this.type = type;
            this.activeTime = activeTime;
            this.owner = owner;
            this.skill = skill;

            this.name = name;

            this.maxStackCount = maxStackCount;

            Restart();

            if (forcedId == -1)
                id = boostCounter++;
            else
                id = forcedId;
        }

        #endregion

        #region Getters & Setters

        public float DeactivationTime { get; set; }

        public void Restart()
        {
            // E.g. a 3 second boost restarted at game time 10 deactivates at 13.
            DeactivationTime = Time.time + activeTime;

            // Stun and silence carry a value of 1 whatever value was passed in.
            if (type == BoostType.Stunned || type == BoostType.Silenced)
                val = 1;

            stackCount = 1;
        }

        public IAttackerControllable Owner
        {
            get { return owner; }
            set { owner = value; }
        }
        public Skill Skill
        {
            get { return skill; }
        }

        public Texture2D Icon
        {
            get
            {
                if (boostIcon != null)
                    return boostIcon;

                if (skill != null)
                    return skill.Icon;

                return null;
            }
        }

        /// <summary>
        /// Falls back from the explicit name to the skill's name, then to an empty string.
        /// </summary>
        public string Name
        {
            get
            {
                if (name.Length > 0)
                    return name;

                if (skill)
                    return skill.SkillName;

                return string.Empty;
            }
        }

        #endregion

        #region Equality Support

        public bool Equals(EntityBoost other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as EntityBoost);
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }

        public static bool operator ==(EntityBoost boost1, EntityBoost boost2)
        {
            if (System.Object.ReferenceEquals(boost1, boost2))
            {
                return true;
            }

            if (((object)boost1 == null) || ((object)boost2 == null))
            {
                return false;
            }

            // Two distinct instances are equal when both id and type match.
            return boost1.id == boost2.id && boost1.type == boost2.type;
        }

        public static bool operator !=(EntityBoost boost1, EntityBoost boost2)
        {
            return (boost1 == boost2) == false;
        }

        #endregion
    }
}
