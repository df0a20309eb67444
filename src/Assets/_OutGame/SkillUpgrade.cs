using System;
using System.Collections.Generic;

namespace Assets._OutGame
{
    /// <summary>
    /// The upgrade values the player chose for one skill of an out-game hero, one per upgrade row
    /// (the room lobby sends the first three as the skill's customization).
    /// </summary>
    [Serializable]
    public class SkillUpgrade
    {
        public SkillUpgrade()
        {
            Values = new List<int>();
        }

        public List<int> Values { get; set; }
    }
}
