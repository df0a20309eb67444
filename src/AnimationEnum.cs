/// <summary>
/// Custom animations a state id can carry on top of entity state, skill, stance and boost. The
/// values are multiples of 100000, the custom-animation digit of a state id (see
/// GeneratedAnimationController.CalculateStateSummaryId).
/// </summary>
public enum AnimationEnum
{
	None = 0,
	Hero1UltimateCharge = 300000,
	Hero1UltimateGroundHit = 900000
}
