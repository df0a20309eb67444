using Assets._Controllable.BasicEntity;

/// <summary>
/// Animation state ids that units pass to their animation controller, in the state-id scheme of
/// GeneratedAnimationController (entity state in the last two digits, skill id + 1 in the
/// hundreds).
/// </summary>
public static class AnimState
{
	/// <summary>The attack animation, started at each attack interval.</summary>
	public const int AttackIntervalStart = (int)EntityState.Attack;

	/// <summary>Casting skill 3: state Cast (3) with skill id 3, so 3 + (3 + 1) * 100.</summary>
	public const int HeroCastSkill3 = (int)EntityState.Cast + (3 + 1) * 100;
}
