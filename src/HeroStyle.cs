/// <summary>
/// A hero's role, as IHeroControllable.Style reports; the last three combine two.
/// </summary>
public enum HeroStyle
{
	Warrior,
	Ranger,
	Caster,
	WarriorNRanger,
	WarriorNCaster,
	RangerNCaster
}
