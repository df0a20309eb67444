using System.Collections;
using System.Collections.Generic;
using Assets._Animations;
using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>
/// Drives an Animator built by AnimatorControllerGenerator. Entity state, skill, stance, boost and
/// custom animation are packed into one state id, written to the Animator's "StateId" integer.
/// Digits of the id, from the right: entity state (two digits), skill id + 1, stance, boost, then
/// the custom animation (AnimationEnum / 100000). Example: state Attack (2), skill 1, stance 0,
/// no boost gives 202.
/// </summary>
public class GeneratedAnimationController : AbstractAnimationController
{
	public const string StateIdParameter = "StateId";
	public const string AttackShuffleParameter = "AttackShuffle";

	const int SkillFactor = 100;
	const int StanceFactor = 1000;
	const int BoostFactor = 10000;
	const int CustomAnimFactor = 100000;

	protected Animator animator;
	protected readonly List<WeaponTrail> trails = new List<WeaponTrail>();

	int currentStateId;
	float currentSpeed = 1f;
	bool isVisible = true;
	float attackShuffleFloat;

	/// <summary>
	/// The state id to return to while a temporary state runs; null when none runs.
	/// </summary>
	int? beforeTmpStateId;
	float beforeTmpSpeed;

	public override void Awake()
	{
		animator = GetComponent<Animator>();
	}

	/// <summary>
	/// Packs the parts into one state id. skillId runs from -1 (none) to 8, stance and
	/// animStateBoost from 0 to 9, entityState from 0 to 99.
	/// </summary>
	public static int CalculateStateSummaryId(int entityState, int skillId, int stance, int animStateBoost, int customAnim = 0)
	{
		return customAnim * CustomAnimFactor
			+ animStateBoost * BoostFactor
			+ stance * StanceFactor
			+ (skillId + 1) * SkillFactor
			+ entityState;
	}

	/// <summary>
	/// The inverse of CalculateStateSummaryId. 300000 gives entity state 0, skill -1, stance 0,
	/// boost 0 and custom animation 3.
	/// </summary>
	public static void DecomposeStateSummaryId(int stateId, out int entityState, out int skillId, out int stance, out int animStateBoost, out int customAnim)
	{
		customAnim = stateId / CustomAnimFactor;
		stateId %= CustomAnimFactor;
		animStateBoost = stateId / BoostFactor;
		stateId %= BoostFactor;
		stance = stateId / StanceFactor;
		stateId %= StanceFactor;
		skillId = stateId / SkillFactor - 1;
		entityState = stateId % SkillFactor;
	}

	public override Animator Animator
	{
		get { return animator; }
	}

	public override int CurrentFinalState
	{
		get { return currentStateId; }
	}

	public override bool IsTemporaryState
	{
		get { return beforeTmpStateId.HasValue; }
	}

	public override float AttackShuffleFloat
	{
		get { return attackShuffleFloat; }
		set
		{
			attackShuffleFloat = value;
			if (animator != null)
				animator.SetFloat(AttackShuffleParameter, value);
		}
	}

	public override void AddTrail(WeaponTrail trail)
	{
		if (trail != null && !trails.Contains(trail))
			trails.Add(trail);
	}

	public override void OnUnitVisiblityChange(IEntityControllable entity, bool isVisible)
	{
		this.isVisible = isVisible;
		// Hidden units freeze; the speed is restored when they show again.
		if (animator != null)
			animator.speed = isVisible ? currentSpeed : 0f;
	}

	public override void SetState(int state, float speed, int specialId = -1, int stance = 0, AnimStateBoosts animStateBoost = AnimStateBoosts.None)
	{
		int stateId = CalculateStateSummaryId(state, specialId, stance, (int)animStateBoost);
		// During a temporary state the new one only replaces the state to return to.
		if (beforeTmpStateId.HasValue)
		{
			beforeTmpStateId = stateId;
			beforeTmpSpeed = speed;
			return;
		}
		ApplyState(stateId, speed);
	}

	public override void SetInstantState(int state, float speed, float normalizedTime = 0)
	{
		if (animator != null)
			animator.ForceStateNormalizedTime(normalizedTime);
		ApplyState(state, speed);
	}

	public override void SetTemporaryState(int state, float speed, float time)
	{
		// Nested temporary states all return to the state saved by the first one.
		if (!beforeTmpStateId.HasValue)
		{
			beforeTmpStateId = currentStateId;
			beforeTmpSpeed = currentSpeed;
		}
		SetInstantState(state, speed);
		StartCoroutine(TemporaryStateStop(time));
	}

	IEnumerator TemporaryStateStop(float time)
	{
		if (time > 0)
			yield return new WaitForSeconds(time);

		if (beforeTmpStateId.HasValue)
		{
			int stateId = beforeTmpStateId.Value;
			beforeTmpStateId = null;
			ApplyState(stateId, beforeTmpSpeed);
		}
	}

	public override void SetSlot(int slot)
	{
		Debug.LogError("[AnimationController] This controller does not support Slots", this);
	}

	public override void SetSpeed(float speed)
	{
		currentSpeed = speed;
		if (animator != null && isVisible)
			animator.speed = speed;
	}

	protected virtual void ApplyState(int stateId, float speed)
	{
		currentStateId = stateId;
		currentSpeed = speed;
		if (animator == null)
			return;
		animator.SetInteger(StateIdParameter, stateId);
		if (isVisible)
			animator.speed = speed;
	}
}
