/*
 * Component that only holds serializable inspector data: the clips for each stance, for additive
 * and override skills and for extra animations, plus offset and distance values, and it keeps
 * references to generated assets. It has no logic of its own.
 */
using UnityEngine;

public class AnimatorControllerGenerator : MonoBehaviour
{
	/// <summary>
	/// Nested classes are marked Serializable so Unity can show and save them inside generatorData.
	/// </summary>
	[System.Serializable]
	public class ClipData
	{
		public string destription;
		public AnimationClip beginClip;
		public AnimationClip loopClip;
		public AnimationClip[] secondaryLoopClips;
		public AnimationClip endClip;
		public float speedFactor = 1;
		public StateBoostAnim[] stateBoostAnims;
		public bool destroyAfterCreate;
	}

	[System.Serializable]
	public class StateBoostAnim
	{
		public AnimStateBoosts boostType;
		public ClipData clip;
	}

	[System.Serializable]
	public class StanceData
	{
		public string description = string.Empty;
		public ClipData[] stateClips;
	}

	[System.Serializable]
	public class SkillData
	{
		public ClipData clip;
		public int skillId;
		public float playTime;

		public float playEndTime;
		public float toNextStateInterval = 1;
		public int loopEndNonEqualStateId = -1;
		public bool generateNonEqual = true;
	}

	[System.Serializable]
	public class AdditionalData
	{
		public ClipData clip;
		public AnimationEnum stateId;
		public float playTime;

		public bool generateNonEqual = true;
	}	

	[System.Serializable]
	public class GeneratorData
	{
		public Vector2 offset = new Vector2(60, 60);
		public float distance = 200;
		public AnimationClip noneAnimationClip;
		public StanceData[] stances;
		public SkillData[] addtiveSkills;
		public SkillData[] overrideSkills;
		public AdditionalData[] addtiveAnimations;
		public AdditionalData[] overrideAnimations;
		public float attack2IdleDuration;
	}

	public GeneratorData generatorData;
	/// <summary>
	/// Hidden from the inspector but still serialized as public fields, so they keep whatever
	/// Object references code stores in them.
	/// </summary>
	[HideInInspector]
	public Object animController;
	[HideInInspector]
	public Object addtiveSkillsMask;
	[HideInInspector]
	public Object overrideSkillsMask;
}
