using System.Collections.Generic;
using Galmetec.ServerEngine.Client.Communication;
using Galmetec.ServerEngine.Client.Model;

namespace Galmetec.ServerEngine.Client.Service
{
    /// <summary>
    /// The weekly rotation of free heroes. GetCurrentRotation keeps the answer in CurrentRotation,
    /// which stays null until the first answer.
    /// </summary>
    public partial class CharacterRotationService : ServiceBase
    {
        public CharacterRotationService() : base("CharacterRotation")
        {
        }

        public static HeroRotation CurrentRotation { get; set; }

        public HeroRotation GetCurrentRotation()
        {
            object result;
            if (!TryCall("GetCurrentRotation", null, out result))
                return null;
            HeroRotation rotation = new HeroRotation();
            rotation.Characters = Wire.StringList(result);
            CurrentRotation = rotation;
            return rotation;
        }

        /// <summary>True when the hero (by entity name) is free this week.</summary>
        public static bool IsHeroInRotation(string entityName)
        {
            HeroRotation rotation = CurrentRotation;
            return rotation != null && rotation.Characters != null && entityName != null && rotation.Characters.Contains(entityName);
        }
    }
}
