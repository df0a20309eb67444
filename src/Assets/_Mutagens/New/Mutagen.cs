using System;
using System.Collections.Generic;
using Assets._Common;

namespace Assets._Mutagens.New
{
    /// <summary>
    /// A mutagen a hero takes into a match: the stats it adds and the passive skills it grants.
    /// </summary>
    [Serializable]
    public class Mutagen
    {
        public Id id = new Id();
        public Statistics statistics = new Statistics().Initialize();
        public List<Id> passiveSkillsIds = new List<Id>();

        public Statistics Statistics
        {
            get { return statistics; }
        }

        public List<Id> PassiveSkillsIds
        {
            get { return passiveSkillsIds; }
        }
    }
}
