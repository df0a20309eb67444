/// <summary>
/// What a hero does once a skill is cast: stay, or go back to the target it fought before.
/// </summary>
public enum BehaviourAfterCast
{
	None,
	BackToLastTarget
}
