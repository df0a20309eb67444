using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Creates the code part of a skill. The skill data names it as "ClassName" or
/// "ClassName;command;command...", the class being one of the ScriptableSkills namespace.
/// </summary>
public static class ScriptableSkillManager
{
	public static ScriptableSkills.ScriptableSkill CreateScriptableSkill(string definition, Skill skill)
	{
		string[] parts = definition.Split(';');
		string className = parts[0].Trim();
		string[] commands = parts.Skip(1).Select(p => p.Trim()).ToArray();

		Type type = typeof(ScriptableSkills.ScriptableSkill).Assembly.GetType("ScriptableSkills." + className);
		if (type == null || !typeof(ScriptableSkills.ScriptableSkill).IsAssignableFrom(type) || type.IsAbstract)
			throw new ArgumentException("Unknown scriptable skill " + className);

		ScriptableSkills.ScriptableSkill scriptable = (ScriptableSkills.ScriptableSkill)Activator.CreateInstance(type);
		scriptable.Initialize(commands, skill);
		return scriptable;
	}
}
