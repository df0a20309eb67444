/*
 * Hero stances with explicit values zero, one and two.
 */
namespace Assets._Controllable.BasicEntity
{
	public enum HeroStance
	{
		Flail = 0,
		Shield = 1,
		Ultimate = 2
	}
}
