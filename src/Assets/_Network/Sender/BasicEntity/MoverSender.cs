/*
 * Extends the attacker-level sender with a Mover's movement state: move target, joystick
 * direction, predicted path and slide, bind and fly timings and positions. Setters for networked
 * values queue through the inherited OnPropertyChanged, mostly reliably and after an equality
 * check, and GetAllProperties appends the same movement fields to the base snapshot. Commands such
 * as SmartMove, OnSlideToPosition, OnBindToPos and OnFlyOverGround go straight to the mover, and
 * these methods queue nothing themselves.
 */
using System.Collections.Generic;
using Assets._Client;
using Assets._Controllable._EntityPreferences;
using Assets._Controllable.BasicEntity;
using Assets._Controller;
using Assets._Debug;
using Assets._Network.Codes;
using Assets._Tools;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Assets._Network.Sender.BasicEntity
{
	public class MoverSender : AttackerSender, IMoverControllable
	{
		/// <summary>
		/// The object passed to the base constructor, kept with its Mover type so movement members
		/// need no cast; it is assigned only after the base constructor has run.
		/// </summary>
		private readonly Mover mover;

		private float lastPositionUpdate;
		protected float sendPositionInterval = 0.15f;
		public MoverSender(Mover entity)
			: base(entity)
		{
			mover = entity;
		}

		public override void GetAllProperties(Hashtable toSendHashtable)
		{
			// Base snapshot first, then the movement fields, so one full-state table carries both.
			base.GetAllProperties(toSendHashtable);
			toSendHashtable[(byte)EntityProperty.MoveTargetPosition] = mover.MoveTargetPosition;
			toSendHashtable[(byte)EntityProperty.PredictedPath] = mover.PredictedPath;
			toSendHashtable[(byte)EntityProperty.TimeToStopSlide] = mover.TimeToStopSlide;
			toSendHashtable[(byte)EntityProperty.TimeToStopFly] = mover.TimeToStopFly;
			toSendHashtable[(byte)EntityProperty.FlyStartTime] = mover.FlyStartTime;
			toSendHashtable[(byte)EntityProperty.FlyOffset] = mover.FlyOffset;
			toSendHashtable[(byte)EntityProperty.TimeToStopBind] = mover.TimeToStopBind;
			toSendHashtable[(byte)EntityProperty.SlidePosition] = mover.SlidePosition;
			toSendHashtable[(byte)EntityProperty.BindPosition] = mover.BindPosition;
		}

		public Vector3 MoveTargetPosition
		{
			get { return mover.MoveTargetPosition; }
			set
			{
				// Unity's Vector3 equality treats vectors within a tiny distance as equal, so such
				// small changes are neither queued nor applied to the mover.
				if (mover.MoveTargetPosition == value) return;
				OnPropertyChanged(EntityProperty.MoveTargetPosition, value, true);
				mover.MoveTargetPosition = value;
			}
		}

		public Vector3 DirectionOfJoy
		{
			get { return mover.DirectionOfJoy; }
			set
			{
				if (mover.DirectionOfJoy == value) return;
				// Queued with the default unreliable flag, so joystick direction changes go out
				// unreliably unless the key is already pending reliable.
				OnPropertyChanged(EntityProperty.Direction, value);
				mover.DirectionOfJoy = value;
			}
		}

		protected override void UpdateModified()
		{
			base.UpdateModified();
		}

		#region Local methods

		public bool IsJoystickInUse { get { return mover.IsJoystickInUse; } }


		public void SmartMove(Vector3 target)
		{
			mover.SmartMove(target);
		}

		public float MoveSpeed
		{
			get { return mover.MoveSpeed; }
		}
		public float TurnSpeed
		{
			get { return mover.TurnSpeed; }
		}
		public bool IsSlowed
		{
			get { return mover.IsSlowed; }
		}
		public bool IsSnared
		{
			get { return mover.IsSnared; }
		}
		public bool IsBleeding
		{
			get { return mover.IsBleeding; }
		}

		public bool IsIncinerated
		{
			get { return mover.IsIncinerated; }
		}


		public List<EntityBoost> MoveSpeedBoosts
		{
			get { return mover.MoveSpeedBoosts; }
		}

		public float MoveSpeedBoostValue
		{
			get { return mover.MoveSpeedBoostValue; }
		}

		public float MoveSpeedBaseValue
		{
			get { return mover.MoveSpeedBaseValue; }
		}


		public Vector3[] PredictedPath
		{
			get
			{
				return mover.PredictedPath;
			}
			set
			{
				// No equality check; the array is stored on the mover and the same reference is
				// queued unreliably, so the queued entry and the mover share one array.
				mover.PredictedPath = value;
				OnPropertyChanged(EntityProperty.PredictedPath, value, false);
			}
		}

		public override void UpdateEntity(bool updateState)
		{
			base.UpdateEntity(updateState);
			if (!DebugManager.options[DebugOption.network]) return;
		}

		public void ChangeOnlyTargetPosition(Vector3 pos)
		{
			mover.ChangeOnlyTargetPosition(pos);
		}

		public float MaxSlideTime
		{
			get { return mover.MaxSlideTime; }
			set
			{
				// No equality check, so each assignment is queued reliably even when the value is
				// unchanged; SlideV below works the same way.
				OnPropertyChanged(EntityProperty.MaxSlideTime, value, true);
				mover.MaxSlideTime = value;
			}
		}

		public Vector3 SlideV
		{
			get { return mover.SlideV; }
			set
			{
				OnPropertyChanged(EntityProperty.SlideV, value, true);
				mover.SlideV = value;
			}
		}

		public float SlideRangeLeft
		{
			get { return mover.SlideRangeLeft; }
			set
			{
				// Local only: slide range, bind speed and bind range are set on the mover without
				// being queued.
				mover.SlideRangeLeft = value;
			}
		}

		public float TimeToStopSlide
		{
			get { return mover.TimeToStopSlide; }
			set
			{
				// Float equality is exact, so only an identical value skips the reliable queue;
				// the bind and fly timing setters below follow the same pattern.
				if (mover.TimeToStopSlide == value)
					return;
				OnPropertyChanged(EntityProperty.TimeToStopSlide, value, true);
				mover.TimeToStopSlide = value;
			}
		}

		public Vector3 SlidePosition
		{
			get { return mover.SlidePosition; }
			set
			{
				if (mover.SlidePosition == value)
					return;
				OnPropertyChanged(EntityProperty.SlidePosition, value, true);
				mover.SlidePosition = value;
			}
		}

		public float BindSpeed
		{
			get { return mover.BindSpeed; }
			set { mover.BindSpeed = value; }
		}

		public float BindRange
		{
			get { return mover.BindRange; }
			set { mover.BindRange = value; }
		}

		public float TimeToStopBind
		{
			get { return mover.TimeToStopBind; }
			set
			{
				if (mover.TimeToStopBind == value)
					return;
				OnPropertyChanged(EntityProperty.TimeToStopBind, value, true);
				mover.TimeToStopBind = value; }
		}

		public Vector3 BindPosition
		{
			get { return mover.BindPosition; }
			set
			{
				if (mover.BindPosition == value)
					return;
				OnPropertyChanged(EntityProperty.BindPosition, value, true);
				mover.BindPosition = value;
			}
		}


		public float TimeToStopFly
		{
			get { return mover.TimeToStopFly; }
			set
			{
				if (mover.TimeToStopFly == value)
					return;
				OnPropertyChanged(EntityProperty.TimeToStopFly, value, true);
				mover.TimeToStopFly = value;
			}
		}

		public float FlyStartTime
		{
			get { return mover.FlyStartTime; }
			set
			{
				if (mover.FlyStartTime == value)
					return;
				OnPropertyChanged(EntityProperty.FlyStartTime, value, true);
				mover.FlyStartTime = value;
			}
		}

		public float FlyOffset
		{
			get { return mover.FlyOffset;}
			set
			{
				if (mover.FlyOffset == value)
					return;
				OnPropertyChanged(EntityProperty.FlyOffset, value, true);
				mover.FlyOffset = value;
			}
		}

		public void OnSlideToPosition(Vector3 pos, float slideTime = 0.5f)
		{
			mover.OnSlideToPosition(pos, slideTime);
		}

		public void OnBindToPos(Vector3 pos, float range, float slideSpeed, float time)
		{
			mover.OnBindToPos(pos, range, slideSpeed, time);
		}

		public void OnFlyOverGround(float yOffset, float time)
		{
			mover.OnFlyOverGround(yOffset, time);
		}

		#endregion

		public void RotateTowardsNow(Vector3 dir)
		{
			mover.RotateTowardsNow(dir);
		}

		public bool IsFlying
		{
			get { return mover.IsFlying; }
		}
	}
}
