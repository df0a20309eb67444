using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The art a skill needs, loaded by name: bullets, morph models, effects, stacks and sounds.
/// </summary>
public class SkillDataPackage : MonoBehaviour
{
	public Texture2D icon;
	public BulletEffect[] bullets = new BulletEffect[0];
	public Transform[] morphs = new Transform[0];
	public Transform[] effects = new Transform[0];
	public StackEffect[] stacks = new StackEffect[0];
	public SoundsPackage sounds;

	/// <summary>
	/// The skill's sound events.
	/// </summary>
	[System.Serializable]
	public class SoundsPackage
	{
		public List<SkillAudioEvent> skillEvents = new List<SkillAudioEvent>();
	}
}
