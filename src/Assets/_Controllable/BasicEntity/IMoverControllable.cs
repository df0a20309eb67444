/*
 * Contract for units that move. It covers a target position, a joystick direction and a predicted
 * path, and move speed with its base and boost parts and its boost list. It also has flags for
 * slowing, snaring, bleeding and burning, and three forced motions: sliding, binding to a point
 * and flying. Each forced motion has its own settable timers and parameters.
 */
using System.Collections.Generic;
using Assets._Controllable._EntityPreferences;
using UnityEngine;

namespace Assets._Controllable.BasicEntity
{
	/// <summary>
	/// A unit that walks, and can be slid, bound to a point or thrown into the air.
	/// </summary>
	public interface IMoverControllable : IAttackerControllable
	{
		Vector3 MoveTargetPosition { get; set; }
		Vector3 DirectionOfJoy { get; set; }
		bool IsJoystickInUse { get; }
		void SmartMove(Vector3 target);
		float MoveSpeed { get; }
		float TurnSpeed { get; }
		bool IsSlowed { get; }
		bool IsSnared { get; }
		bool IsBleeding { get; }
		bool IsIncinerated { get; }
		List<EntityBoost> MoveSpeedBoosts { get; }
		float MoveSpeedBoostValue { get; }
		float MoveSpeedBaseValue { get; }
		Vector3[] PredictedPath { get; set; }
		void ChangeOnlyTargetPosition(Vector3 pos);
		float MaxSlideTime { get; set; }
		Vector3 SlideV { get; set; }
		float SlideRangeLeft { get; set; }
		float TimeToStopSlide { get; set; }
		Vector3 SlidePosition { get; set; }
		float BindSpeed { get; set; }
		float BindRange { get; set; }
		float TimeToStopBind { get; set; }
		Vector3 BindPosition { get; set; }
		float TimeToStopFly { get; set; }
		float FlyStartTime { get; set; }
		float FlyOffset { get; set; }
		/// <summary>
		/// When slideTime is omitted it defaults to 0.5.
		/// </summary>
		void OnSlideToPosition(Vector3 pos, float slideTime = 0.5f);
		void OnBindToPos(Vector3 pos, float range, float slideSpeed, float time);
		/// <summary>
		/// Takes the same yOffset and time that the OnFlyEvent delegate carries.
		/// </summary>
		void OnFlyOverGround(float yOffset, float time);
		void RotateTowardsNow(Vector3 dir);
		bool IsFlying { get; }
	}
}
