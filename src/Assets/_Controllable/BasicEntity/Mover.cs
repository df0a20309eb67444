/*
 * Mover adds movement to an attacker: a move target, a joystick direction, a boostable move speed,
 * and the snare, world bane, bleeding and incineration statuses. Boosts enter through
 * OnBoostRecieve and leave through OnBoostRemove, which route them to the matching preference.
 * Each status is active while that preference's FullValue is above zero. The State setter raises
 * the state-change event and drives the animation, and Mover_onStateChanged turns transitions into
 * or out of Run into onMoveStart and onMoveStopped. Forced movement (slide, bind, fly) is kept as
 * end times whose setters raise end events. Initialize must run first, because it creates every
 * preference.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Linq;
using System;

using Assets._Controllable._EntityPreferences;

namespace Assets._Controllable.BasicEntity
{
	public abstract class Mover : Attacker, IAttackerControllable, IMoverControllable
	{

		/// <summary>
		/// Built in Initialize from the move speed in the init values. OnPreferenceChange raises
		/// its base value, and MSpeed boosts raise or lower its full value.
		/// </summary>
		protected SimplePreference moveSpeed;
		SimplePreference snare;
		SimplePreference worldBane;
		internal SimplePreference bleeding;
		internal SimplePreference incineration;

		Vector3 localTargetPointer;

		protected Vector3 targetPosition;

		Vector3 targetDirection;

		float slowdownDistance = 0.6f;

		protected float minMoveScale = 0.05f;

		Pathfinding.GraphUpdateObject lastUnwalkableArea;

		Pathfinding.GraphNode lastNode;
		bool lastNodeWalkability;

		Bounds prevBounds = new Bounds();

		/// <summary>
		/// The animation model's smoothed rotation, carried from frame to frame by
		/// TurnAnimationController.
		/// </summary>
		Quaternion globalRotation;

		public event MoveTargetPositionChangedHandler onMoveTargetPositionChanged;

		public event Action<IMoverControllable, EntityState> onMoveStart;
		public event Action<IMoverControllable, EntityState> onMoveStopped;

		public event OnFlyEvent onFlyStart;
		public event Action<IMoverControllable> onFlyEnd;
		
		public event OnTimeMoveEvent onForceToMoveStart;
		public event Action<IMoverControllable> onForceToMoveEnd;

		protected void FireEventMoveTargetPositionChanged(IMoverControllable mover, Vector3 tagetPosition)
		{
			if (onMoveTargetPositionChanged != null) onMoveTargetPositionChanged(mover, targetPosition);

		}

		public override void Initialize(Assets._Controller.IEntityController controller, EntityInitValues initValues, Assets._Client.Team team, int entityId = 0)
		{
			base.Initialize(controller, initValues, team, entityId);

			// initValues must be a MoveAttackerInitValues, or this cast throws
			// InvalidCastException.
			moveSpeed = new MSpeedPreference(((MoveAttackerInitValues)initValues).moveSpeed);

			snare = new SimplePreference(0);
			bleeding = new SimplePreference(0);
			worldBane = new SimplePreference(0);
			incineration = new SimplePreference(0);

			onStateChanged += Mover_onStateChanged;

		}

		/// <summary>
		/// The two Run checks are independent, so a Run-to-Run change arriving here would raise
		/// onMoveStart and then onMoveStopped. Entering Dead drops all speed boosts, so none carry
		/// past death.
		/// </summary>
		void Mover_onStateChanged(EntityState before, EntityState after, IEntityControllable entity)
		{
			if (after == EntityState.Run)
			{
				if (onMoveStart != null) onMoveStart(this, before);
			}
			if (before == EntityState.Run)
			{
				if (onMoveStopped != null) onMoveStopped(this, after);
			}
			if (after == EntityState.Dead)
			{
				moveSpeed.ClearBoosts();
			}
		}

		protected override void InitVisuals(EntityInitValues initVals)
		{
			// A single MoverVisual component serves as the entity, attacker and mover visual. Both
			// casts depend on that component really being a MoverVisual.
			entityVisual = this.AddComponentIfMissing<MoverVisual>().Initialize(this, initVals);

			attackerVisual = (AttackerVisual)entityVisual;
			moverVisual = (MoverVisual)entityVisual;
		}

		public override void UpdateEntity(bool updateState)
		{
			if (State == EntityState.Dead) return;
		}

		/// <summary>
		/// LateUpdate runs after every Update in the frame, so the animation model chases the
		/// transform's final rotation for that frame.
		/// </summary>
		void LateUpdate()
		{
			TurnAnimationController();
		}
		public override void PostInitialize()
		{
			base.PostInitialize();

			// Setting the target through the property also clears AttackTarget and may raise
			// onMoveTargetPositionChanged.
			MoveTargetPosition = SpawnPoint;
		}

		/// <summary>
		/// The cached transform is fetched once on first use. Each frame globalRotation moves a
		/// fraction of the remaining angle toward the entity's rotation: with the default speed 8
		/// at 60 fps that fraction is about 8 × 0.0167 ≈ 0.13. Slerp clamps the fraction at 1.
		/// </summary>
		protected void TurnAnimationController()
		{
			if (animationController != null)
			{
				if(cachedAnimationControllerTransform == null) cachedAnimationControllerTransform = ((MonoBehaviour)animationController).transform;
				cachedAnimationControllerTransform.rotation =  globalRotation =
					Quaternion.Slerp(globalRotation, trans.rotation, animatorRotateSpeed * Time.deltaTime);
			}
		}

		public bool IsSlowed
		{
			get
			{
				return moveSpeed.BoostValue < 0;
			}
		}

		public override bool IsStunned
		{
			get
			{
				return base.IsStunned;
			}
		}
		
		public float animatorRotateSpeed = 8f;

		protected float timeToStopFly;
		protected float timeToStopSlide;
		protected float timeToStopBind;

		public override bool IsMover
		{
			get { return true; }
		}

		public override bool IsForcedToMove
		{
			// Compares the sum of the three end times, not any single one. After Reset all three
			// are -1 and the sum is -3. Setting only TimeToStopFly to 10 then gives 10 - 1 - 1 =
			// 8, which is above 1, so the property is true.
			get { return (TimeToStopBind + TimeToStopSlide + TimeToStopFly) > 1f; }
		}

		public override bool IsSlidingOrFlying
		{
			get { return (TimeToStopSlide + TimeToStopFly) > 1f; }
		}

		public List<EntityBoost> MoveSpeedBoosts
		{
			get { moveSpeed.BoostCheck(); return moveSpeed.Boosts; }
		}

		public float MoveSpeedBoostValue
		{
			get
			{
				// The difference that boosts make, e.g. base 5 and full 6 give 1. The State setter
				// reads it to decide whether repeating Run must refresh the animation.
				return moveSpeed.FullValue - moveSpeed.BaseValue;
			}
		}

		public float MoveSpeedBaseValue
		{
			get
			{
				return moveSpeed.BaseValue;
			}

		}
		
		public float TurnSpeed
		{
			get { return 10f; }
		}

		/// <summary>
		/// The new position also becomes the move target, through the controller's entity, and the
		/// predicted path is dropped. Without this the mover would walk back toward its old target.
		/// </summary>
		public override Vector3 FixedPosition
		{
			get
			{
				return base.FixedPosition;
			}
			set
			{
				thisMover.PredictedPath = null;
				thisMover.MoveTargetPosition = value;
				base.FixedPosition = value;
			}
		}

		public Vector3 MoveTargetPosition
		{
			get
			{
				return targetPosition;
			}
			// AttackTarget is cleared on every write, even an unchanged one. Unity's Vector3
			// inequality is approximate, so a tiny change neither updates the field nor raises the
			// event.
			set
			{
				AttackTarget = null;
				if (targetPosition != value)
				{
					targetPosition = value;
					if (onMoveTargetPositionChanged != null) onMoveTargetPositionChanged(this, value);
				}
			}
		}

		public Vector3 DirectionOfJoy
		{
			get
			{
				return targetDirection;
			}
			// Only a clear stick push clears the attack target: (0.1, 0, 0.15) sums to 0.25 and
			// clears it, while (0.1, 0, 0.05) sums to 0.15 and keeps it. The y component is
			// ignored. Either way the direction is stored.
			set
			{
				if (Mathf.Abs(value.x) + Mathf.Abs(value.z) > 0.2f)
				{
					AttackTarget = null;
				}

				targetDirection = value;
			}
		}

		public bool IsJoystickInUse
		{
			// Any nonzero direction counts as in use, even one too small to clear the attack
			// target.
			get { return DirectionOfJoy != Vector3.zero; }
		}

		protected override void OnPreferenceChange(Assets._Common.Statistics boost)
		{
			base.OnPreferenceChange(boost);

			// Adds to the base value rather than replacing it, so each call raises the base again.
			moveSpeed.BaseValue += boost.GetStatistic(Assets._Common.StatisticType.MovementSpeed).Value;
		}

		/// <summary>
		/// For an MSpeed boost taken while running, the mover is dropped to Idle, which raises
		/// onMoveStopped. A coroutine then refreshes the Run animation 0.1 s after the boost's
		/// active time. A snare refreshes the current animation at once, so a running mover shows
		/// Stay, and the same coroutine restores the Run animation afterwards.
		/// </summary>
		public override void OnBoostRecieve(EntityBoost boost)
		{
			base.OnBoostRecieve(boost);
			if ((boost.type) == BoostType.MSpeed)
			{
				moveSpeed.AddBoost(boost);
				if (State == EntityState.Run) // refresh speed animation
				{
					State = EntityState.Idle;
					UpdateAnimation(State, State);
					if (State != EntityState.Dead)
						StartCoroutine(UpdateMovementAnimation(boost.activeTime + 0.1f));
				}
			}

			if (boost.type == BoostType.Snare)
			{
				snare.AddBoost(boost);
				UpdateAnimation(State, State); // stop animation if snare
				if (State != EntityState.Dead)
					StartCoroutine(UpdateMovementAnimation(boost.activeTime + 0.1f));
			}
			if (boost.type == BoostType.Bleeding)
			{
				bleeding.AddBoost(boost);
			}
			if (boost.type == BoostType.WorldBane)
			{
				worldBane.AddBoost(boost);
			}
			if (boost.type == BoostType.Incineration)
			{
				incineration.AddBoost(boost);
			}
		}


		/// <summary>
		/// Removing an MSpeed boost while running only drops to Idle; no delayed animation refresh
		/// is scheduled here.
		/// </summary>
		public override void OnBoostRemove(EntityBoost boost)
		{
			base.OnBoostRemove(boost);
			if ((boost.type) == BoostType.MSpeed)
			{
				moveSpeed.RemoveBoost(boost);
				if (State == EntityState.Run) // refresh speed animation
				{
					State = EntityState.Idle;
				}
			}

			if (boost.type == BoostType.Snare)
			{
				snare.RemoveBoost(boost);
			}
			if (boost.type == BoostType.WorldBane)
			{
				worldBane.RemoveBoost(boost);
			}
			if (boost.type == BoostType.Bleeding)
			{
				bleeding.RemoveBoost(boost);
			}
			if (boost.type == BoostType.Incineration)
			{
				incineration.RemoveBoost(boost);
			}
		}
		/// <summary>
		/// A preference is checked and appended only if its list is non-empty. Concat is deferred,
		/// so the lists are read when the caller enumerates the result, not when this getter runs.
		/// </summary>
		public override IEnumerable<EntityBoost> AllCollectedBoosts
		{
			get
			{
				var result = base.AllCollectedBoosts;

				if (moveSpeed.Boosts.Count > 0)
				{
					moveSpeed.BoostCheck();
					result = result.Concat(moveSpeed.Boosts);
				}

				if (snare.Boosts.Count > 0)
				{
					snare.BoostCheck();
					result = result.Concat(snare.Boosts);
				}

				if (worldBane.Boosts.Count > 0)
				{
					worldBane.BoostCheck();
					result = result.Concat(worldBane.Boosts);
				}

				if (bleeding.Boosts.Count > 0)
				{
					bleeding.BoostCheck();
					result = result.Concat(bleeding.Boosts);
				}

				if (incineration.Boosts.Count > 0)
				{
					incineration.BoostCheck();
					result = result.Concat(incineration.Boosts);
				}

				return result;
			}

		}



		/// <summary>
		/// After the delay the animation is reapplied only if the mover is running again, so the
		/// new speed multiplier or the end of a snare shows up.
		/// </summary>
		IEnumerator UpdateMovementAnimation(float delay)
		{
			yield return new WaitForSeconds(delay);
			if (State == EntityState.Run)
				UpdateAnimation(State, State);
		}


		public Vector3[] PredictedPath{get;set;}

		public override EntityState State
		{
			get { return state; }
			// Writing the same state is ignored, except Run while a speed boost is active. That
			// case re-raises the change and recomputes the run animation multiplier. Handlers run
			// before the state field is updated, so they still see the old state.
			// lastStateChangeTime and lastState change only on a real transition.
			set
			{
				if (state == value)
				{
					if (state != EntityState.Run || MoveSpeedBoostValue == 0)
					{
						return;
					}
				}
				if (state != value) lastStateChangeTime = Time.time;
				FireOnEntityStateChange(state, value);
				UpdateAnimation(state, value);
				if (state != value) lastState = state;
				state = value;
			}
		}


		/// <summary>
		/// Attack plays at 1 / AttackInterval, clamped to at least 1: an interval of 0.5 gives 2,
		/// and an interval of 2 gives 0.5, raised to 1. Run while snared shows Stay. Otherwise Run
		/// plays at MoveSpeed / base, e.g. 6 / 5 = 1.2, which is above 1.01 and picks FastMove;
		/// below 0.99 picks SlowMove. Every other state plays at 1.
		/// </summary>
		protected override void UpdateAnimation(EntityState before, EntityState after)
		{

			AnimStateBoosts anim_type = AnimStateBoosts.None;
			float anim_mult = 1;
			if (after == EntityState.Attack)
			{
				anim_mult = 1f / (AttackInterval);
				if (anim_mult < 1)
					anim_mult = 1;
			}
			else if (after == EntityState.Run)
			{
				if (IsSnared)
					after = EntityState.Stay;
				else
				{
					anim_mult = MoveSpeed / MoveSpeedBaseValue;
					if (anim_mult > 1.01f)
					{
						anim_type = AnimStateBoosts.FastMove;
					}
					if (anim_mult < 0.99f)
					{
						anim_type = AnimStateBoosts.SlowMove;
					}
				}
			}

			if (animationController != null)
				animationController.SetState((byte)after, anim_mult, -1, 0, anim_type);
		}

		public float MoveSpeed
		{
			get
			{
				float result = moveSpeed.FullValue;
				// A full value of -2, for example, comes out as 0.000001, so MoveSpeed is always
				// positive.
				return Mathf.Max(result, 0.000001f); // need this to not allow to have 0 speed (may be some problems i think) but not sure quaternion gets broken witchit
			}
		}

		public bool IsSnared
		{
			get
			{
				return snare.FullValue > 0;
			}
		}
		public override bool IsTargetable
		{
			// World bane hides the mover from targeting whatever the base says. The setter only
			// writes the base flag.
			get { return base.IsTargetable && !IsWorldBaned; }
			set { base.IsTargetable = value; }
		}

		public override bool IsWorldBaned
		{
			get
			{
				return worldBane.FullValue > 0;
			}
		}

		public bool IsBleeding
		{
			get
			{
				return bleeding.FullValue > 0;
			}
		}

		public bool IsIncinerated
		{
			get
			{
				return incineration.FullValue > 0;
			}
		}

		public float RotationSpeed
		{
			get
			{
				// Scales with speed: a move speed of 5 gives 60.
				return MoveSpeed * 12f;
			}
		}

		[Obsolete("Use MoveTargetPosition")]
		public Vector3 TargetPosition { get { return targetPosition; } }

		/// <summary>
		/// Pitch and roll are zeroed, so only yaw changes. The turn is instant, and
		/// TurnAnimationController then smooths the animation model toward it.
		/// </summary>
		public override void RotateTowardsNow(Vector3 dir)
		{
			dir.y = Position.y;
			var v = Quaternion.LookRotation(dir);
			var v1 = v.eulerAngles;
			v1.z = 0;
			v1.x = 0;
			v = Quaternion.Euler(v1);
			trans.rotation = v;
		}

		public void SmartMove(Vector3 target)
		{
			localTargetPointer = target;
		}

		/// <summary>
		/// Throws if the controller's entity is not an IMoverControllable.
		/// </summary>
		protected IMoverControllable thisMover { get { return (IMoverControllable)controller.Entity; } }

		/// <summary>
		/// Writes the field directly, so unlike MoveTargetPosition it keeps AttackTarget and raises
		/// no event.
		/// </summary>
		public void ChangeOnlyTargetPosition(Vector3 pos)
		{
			targetPosition = pos;
		}

		/// <summary>
		/// Draws a sphere at each predicted point and a line chaining the current position through
		/// them in order.
		/// </summary>
		protected override void OnDrawGizmosSelected()
		{
			base.OnDrawGizmosSelected();
			if (PredictedPath == null || trans == null) return;
			Vector3 last = Position;
			foreach (var v in PredictedPath)
			{
				Gizmos.DrawSphere(v, 0.1f);
				Gizmos.DrawLine(v, last);
				last = v;
			}

		}

		public float MaxSlideTime
		{
			get; set;
		}

		public Vector3 SlideV
		{
			get; set;
		}

		public float SlideRangeLeft
		{
			get; set;
		}

		public float TimeToStopSlide
		{
			get
			{
				return timeToStopSlide;
			}
			// Any change raises onForceToMoveEnd, including Reset's -1 and a new future end time.
			// Writing the same value raises nothing.
			set
			{
				if (value == timeToStopSlide) return;
				timeToStopSlide = value;
				if (onForceToMoveEnd != null)
					onForceToMoveEnd(this);
			}
		}

		public Vector3 SlidePosition
		{
			get; set;
		}

		public float BindSpeed
		{
			get; set;
		}

		public float BindRange
		{
			get; set;
		}

		public float TimeToStopBind
		{
			get
			{
				return timeToStopBind;
			}
			// Same rule as TimeToStopSlide: every real change raises onForceToMoveEnd.
			set
			{
				if (value == timeToStopBind) return;
				timeToStopBind = value;
				if (onForceToMoveEnd != null)
					onForceToMoveEnd(this);
			}
		}

		public Vector3 BindPosition
		{
			get; set;
		}

		public float TimeToStopFly
		{
			get
			{
				return timeToStopFly;
			}
			// Every real change raises onFlyEnd, whether the flight is starting, being extended or
			// ending.
			set
			{
				if (value == timeToStopFly) return;
				timeToStopFly = value;
				if (onFlyEnd != null)
					onFlyEnd(this);
			}
		}

		public float FlyStartTime
		{
			get; set;
		}

		public float FlyOffset
		{
			get; set;
		}


		/// <summary>
		/// This only announces the slide to listeners, with the start position, destination and
		/// duration. The slide fields are not set here.
		/// </summary>
		public virtual void OnSlideToPosition(Vector3 pos, float slideTime = 0.5f)
		{
			if (onForceToMoveStart != null)
				onForceToMoveStart(this, Position, pos, slideTime);
		}

		public virtual void OnBindToPos(Vector3 pos, float range, float slideSpeed, float time)
		{
			if (onForceToMoveStart != null)
				onForceToMoveStart(this, Position, pos, time);
		}

		public virtual void OnFlyOverGround(float yOffset, float time)
		{
			if (onFlyStart != null)
				onFlyStart(this, yOffset, time);
		}

		/// <summary>
		/// Compares against the server clock in seconds, so it becomes false once that clock passes
		/// the stored end time.
		/// </summary>
		public bool IsFlying
		{
			get
			{
				return TimeToStopFly > Singleton<NetworkManager>.instance.ServerTimeInSeconds;
			}
		}

		/// <summary>
		/// Does nothing before initialization. Setting the end times to -1 raises the end events
		/// for each one that changes, and the joystick direction is cleared.
		/// </summary>
		public override void Reset()
		{
			if (!Inited) return;
			base.Reset();
			TimeToStopBind = -1;
			TimeToStopSlide = -1;
			TimeToStopFly = -1;
			DirectionOfJoy = Vector3.zero;
		}

		public MoverVisual MoverVisual
		{
			get { return moverVisual; }
		}

		/// <summary>
		/// After the base handles the skill, position-targeted skills turn the mover at once toward
		/// the target point.
		/// </summary>
		public override void UseSkill(Skill skill, Vector3 position)
		{
			base.UseSkill(skill, position);

			if ((skill).TargetingType == Skill.TargetType.Pos)
				RotateTowardsNow(position - Position);
		}

		public override void UseSkill(Skill skill, Vector3 beg, Vector3 end)
		{
			base.UseSkill(skill, beg, end);

			if ((skill).TargetingType == Skill.TargetType.Line)
				RotateTowardsNow(end - Position);
		}

		/// <summary>
		/// Curve skills face the first point, so points must hold at least one element.
		/// </summary>
		public override void UseSkill(Skill skill, Vector3[] points)
		{
			base.UseSkill(skill, points);

			if ((skill).TargetingType == Skill.TargetType.Curve)
				RotateTowardsNow(points[0] - Position);
		}

		protected MoverVisual moverVisual;
		Transform cachedAnimationControllerTransform;


	}
}
