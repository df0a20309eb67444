namespace Galmetec.ServerEngine.Client.Service
{
    public partial class CharacterRotationService
    {
        /// <summary>True when the out-game hero is free this week.</summary>
        public static bool IsHeroInRotation(Hero hero)
        {
            return hero != null && IsHeroInRotation(hero.GetEntityName());
        }
    }
}
