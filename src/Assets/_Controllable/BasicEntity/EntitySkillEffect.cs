/*
 * Labels the displacement of an entity by a skill effect, or None.
 */
namespace Assets._Controllable.BasicEntity
{
	public enum EntitySkillEffect
	{
		None,
		Push,
		Slide,
		Teleport
	}
}
