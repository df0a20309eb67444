/// <summary>
/// How a hero fights, as IHeroControllable.FightStyle reports it: Melee or Range.
/// </summary>
public enum HeroFightStyle
{
	Melee,
	Range
}
