using System;

/// <summary>
/// One value a player can tune on a skill: the step added per choice and how it is shown.
/// </summary>
[Serializable]
public class SkillCustomizationData
{
	public float value;
	public bool isPercentage;
	public bool baseValueIsPercentage;
	public bool showNegatedValue;
}
