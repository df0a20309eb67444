using System.Collections;
using System.Collections.Generic;
using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>
/// Creates and destroys skills from their init data, keeps the skills under their global ids and
/// holds the formula interpreter all skills share.
/// </summary>
public class SkillManager : Singleton<SkillManager>
{
	private static readonly AbilityCalculator interpreter = new AbilityCalculator();

	/// <summary>
	/// Breach stacks of each Operator hero, by hero id; shared by the breach skills.
	/// </summary>
	public static Hashtable OperatorBreachStacks;

	private readonly Dictionary<int, Skill> skillsByGlobalId = new Dictionary<int, Skill>();

	public static AbilityCalculator Interpreter
	{
		get { return interpreter; }
	}

	/// <summary>
	/// A new skill object under the sender, set up from the init data of the named skill; null
	/// when the name is empty or unknown.
	/// </summary>
	public static Skill CreateSkill(string skillName, IAttackerControllable sender)
	{
		if (string.IsNullOrEmpty(skillName) || sender == null)
			return null;

		SkillData data = PersistentSingleton<InitDataManager>.instance != null ? PersistentSingleton<InitDataManager>.instance.GetSkillByName(skillName) : null;
		if (data == null)
		{
			Debug.LogError("[SkillManager] Unknown skill " + skillName);
			return null;
		}

		GameObject skillObject = new GameObject(skillName);
		Skill skill = skillObject.AddComponent<Skill>();
		skill.Initialize(sender, data);
		return skill;
	}

	public void DestroySkill(Skill skill)
	{
		if (skill == null)
			return;
		List<int> ids = new List<int>();
		foreach (KeyValuePair<int, Skill> pair in skillsByGlobalId)
		{
			if (pair.Value == skill)
				ids.Add(pair.Key);
		}
		foreach (int id in ids)
			skillsByGlobalId.Remove(id);
		Destroy(skill.gameObject);
	}

	public void SetupSkillForGlobalId(int globalId, Skill skill)
	{
		skillsByGlobalId[globalId] = skill;
	}
}
