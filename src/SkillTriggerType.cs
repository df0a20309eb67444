/// <summary>
/// The shape a skill trigger watches: circles around its points.
/// </summary>
public enum SkillTriggerType
{
	Area
}
