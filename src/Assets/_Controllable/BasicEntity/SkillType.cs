/*
 * Skill kinds by targeting: passive, targeted, self, area, aura, line, wall or Drawed.
 */
namespace Assets._Controllable.BasicEntity
{
	public enum SkillType
	{
		None,
		Passive,
		TargetShot,
		TargetAny,
		TargetSupport,
		SelfSupport,
		Area,
		AreaTarget,
		Aura,
		LineShot,
		LineShotCutTarget,
		FrontShot,
		HitEmAll,
		Wall,
		Drawed
	}
}
