using System;

/// <summary>
/// One boost a skill gives, written as "Type=value" or "Type(time)=value", and how many times it
/// stacks.
/// </summary>
[Serializable]
public class AbilitySkillEffect
{
	public string value;
	public int stackSize = 1;
}
