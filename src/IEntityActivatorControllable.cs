/*
 * An attacker entity that exposes four skills, each named after an event.
 */
using Assets._Controllable.BasicEntity;

public interface IEntityActivatorControllable : IAttackerControllable
{
	Skill SkillOnSelectAndSee { get; }
	Skill SkillOnHit { get; }
	Skill SkillOnSee { get; }
	Skill SkillOnLineColide { get; }
}
