using System.Linq;
using Assets._Controllable.BasicEntity;
using UnityEngine;

/// <summary>
/// Master rules of a unit that walks: it walks toward its move target, or toward its attack target
/// until it is in range, at its move speed along the A* path, and carries out slides, binds and
/// flights.
/// </summary>
public abstract class MoverMasterController : AttackerMasterController
{
	private const float arriveDistance = 0.1f;

	protected abstract IMoverControllable Mover { get; }

	public override void Initialize()
	{
		base.Initialize();
		Mover.TimeToStopSlide = -1;
		Mover.TimeToStopBind = -1;
		Mover.TimeToStopFly = -1;
	}

	protected override void Update()
	{
		base.Update();
		if (!isInitialized || Mover == null || !Mover.Inited || !Mover.IsAlive)
			return;

		if (UpdateSlide() | UpdateBind())
			return;
		UpdateFly();
		UpdateMove();
	}

	/// <summary>
	/// Movers look for enemies as far as they see.
	/// </summary>
	protected override float AutoTargetRange
	{
		get { return Mover.VisibilityRange; }
	}

	protected override void UpdateAttack()
	{
		IEntityControllable target = Mover.AttackTarget;
		if (target != null && !Mover.HasInAttackRange(target))
		{
			if (Mover.State == EntityState.Attack)
				Mover.State = EntityState.Idle;
			return;
		}
		base.UpdateAttack();
	}

	protected virtual bool CanMove
	{
		get { return !Mover.IsStunned && !Mover.IsSnared && !Mover.IsWorldBaned && Mover.State != EntityState.Cast && Mover.State != EntityState.Teleport; }
	}

	/// <summary>
	/// Where the unit walks: its attack target while out of range, else its move target, or the
	/// joystick direction while the joystick is held.
	/// </summary>
	protected virtual Vector3 WalkTarget
	{
		get
		{
			if (Mover.AttackTarget != null)
				return Mover.AttackTarget.Position;
			if (Mover.IsJoystickInUse)
				return Mover.Position + Mover.DirectionOfJoy.normalized * Mover.MoveSpeed;
			return Mover.MoveTargetPosition;
		}
	}

	protected virtual void UpdateMove()
	{
		if (Mover.State == EntityState.Attack || !CanMove)
		{
			if (Mover.State == EntityState.Run && !CanMove)
				Mover.State = EntityState.Idle;
			return;
		}

		Vector3 target = WalkTarget;
		Vector3 delta = target - Mover.Position;
		delta.y = 0;

		if (Mover.AttackTarget != null && Mover.HasInAttackRange(Mover.AttackTarget))
			return;

		if (delta.magnitude > arriveDistance)
		{
			delta = NextCorner(target) - Mover.Position;
			delta.y = 0;
		}
		// At the target, or as near as the walkable ground lets it come.
		if (delta.magnitude <= arriveDistance)
		{
			if (Mover.State == EntityState.Run)
				Mover.State = EntityState.Idle;
			return;
		}

		float step = Mover.MoveSpeed * Time.deltaTime;
		Vector3 move = delta.magnitude <= step ? delta : delta.normalized * step;
		Vector3 next = Mover.Position + move;
		next.y = HeightMap.GetHeight(next);
		Mover.RotateTowardsNow(delta);
		Mover.Position = next;

		if (Mover.State != EntityState.Run)
			Mover.State = EntityState.Run;
	}

	/// <summary>
	/// The next corner of the A* path to the target (Mover.PredictedPath, without the unit's own
	/// place), searched again when the target moves; a corner reached is dropped. Without a walkable
	/// way, the unit walks straight to the target.
	/// </summary>
	private Vector3 NextCorner(Vector3 target)
	{
		Vector3[] path = Mover.PredictedPath;
		if (path == null || path.Length == 0 || (target - pathTarget).sqrMagnitude > arriveDistance * arriveDistance)
		{
			pathTarget = target;
			path = new[] { target };
			if (AstarPath.active != null)
			{
				Pathfinding.ABPath search = Pathfinding.ABPath.Construct(Mover.Position, target);
				AstarPath.StartPath(search);
				if (!search.error)
					path = search.vectorPath.GetRange(1, search.vectorPath.Count - 1).ToArray();
			}
			Mover.PredictedPath = path;
		}
		Vector3 corner = path[0] - Mover.Position;
		corner.y = 0;
		if (path.Length > 1 && corner.magnitude <= arriveDistance)
			Mover.PredictedPath = path = path.Skip(1).ToArray();
		return path[0];
	}

	private Vector3 pathTarget;

	public override void SlideToPosition(Vector3 pos, float slideTime = 0.5f)
	{
		if (!Mover.IsAlive)
			return;
		if (slideTime < 0.0001f)
			slideTime = 0.0001f;
		Mover.SlidePosition = pos;
		Mover.SlideV = pos - Mover.Position;
		Mover.MaxSlideTime = slideTime;
		Mover.SlideRangeLeft = Mover.SlideV.magnitude;
		Mover.TimeToStopSlide = NetworkManager.instance.ServerTimeInSeconds + slideTime;
		Mover.OnSlideToPosition(pos, slideTime);
	}

	public override void BindToPos(Vector3 pos, float range, float slideSpeed, float time)
	{
		if (!Mover.IsAlive)
			return;
		Mover.BindPosition = pos;
		Mover.BindRange = range;
		Mover.BindSpeed = slideSpeed;
		Mover.TimeToStopBind = NetworkManager.instance.ServerTimeInSeconds + time;
		Mover.OnBindToPos(pos, range, slideSpeed, time);
	}

	public override void FlyOverGround(float yOffset, float time)
	{
		if (!Mover.IsAlive)
			return;
		Mover.FlyOffset = yOffset;
		Mover.FlyStartTime = NetworkManager.instance.ServerTimeInSeconds;
		Mover.TimeToStopFly = Mover.FlyStartTime + time;
		Mover.OnFlyOverGround(yOffset, time);
	}

	/// <summary>
	/// Moves the unit along its slide; the slide covers SlideV in MaxSlideTime seconds.
	/// </summary>
	private bool UpdateSlide()
	{
		if (Mover.TimeToStopSlide == -1)
			return false;

		float now = NetworkManager.instance.ServerTimeInSeconds;
		Vector3 left = Mover.SlidePosition - Mover.Position;
		left.y = 0;
		Vector3 step = Mover.SlideV * Time.deltaTime / Mover.MaxSlideTime;
		step.y = 0;
		if (now >= Mover.TimeToStopSlide || left.magnitude <= step.magnitude)
		{
			Vector3 end = Mover.SlidePosition;
			end.y = Mover.IsFlying ? Mover.Position.y : HeightMap.GetHeight(end);
			Mover.Position = end;
			Mover.TimeToStopSlide = -1;
			Mover.MoveTargetPosition = Mover.Position;
			return false;
		}

		Vector3 next = Mover.Position + step;
		next.y = Mover.IsFlying ? Mover.Position.y : HeightMap.GetHeight(next);
		Mover.Position = next;
		Mover.SlideRangeLeft = left.magnitude - step.magnitude;
		return true;
	}

	/// <summary>
	/// While bound the unit may not leave the circle around the bind point; outside it is pulled
	/// back at the bind speed.
	/// </summary>
	private bool UpdateBind()
	{
		if (Mover.TimeToStopBind == -1)
			return false;

		if (NetworkManager.instance.ServerTimeInSeconds >= Mover.TimeToStopBind)
		{
			Mover.TimeToStopBind = -1;
			return false;
		}

		Vector3 away = Mover.Position - Mover.BindPosition;
		away.y = 0;
		if (away.magnitude <= Mover.BindRange)
			return false;

		Vector3 back = -away.normalized * Mathf.Min(Mover.BindSpeed * Time.deltaTime, away.magnitude - Mover.BindRange);
		Mover.Position = Mover.Position + back;
		return true;
	}

	/// <summary>
	/// Height over the ground follows half a sine wave from the start of the flight to its end.
	/// </summary>
	private void UpdateFly()
	{
		if (Mover.TimeToStopFly == -1)
			return;

		float now = NetworkManager.instance.ServerTimeInSeconds;
		Vector3 pos = Mover.Position;
		if (now >= Mover.TimeToStopFly)
		{
			pos.y = HeightMap.GetHeight(pos);
			Mover.Position = pos;
			Mover.TimeToStopFly = -1;
			return;
		}

		float span = Mover.TimeToStopFly - Mover.FlyStartTime;
		float progress = span > 0 ? (now - Mover.FlyStartTime) / span : 1f;
		pos.y = HeightMap.GetHeight(pos) + Mover.FlyOffset * Mathf.Abs(Mathf.Sin(progress * Mathf.PI));
		Mover.Position = pos;
	}

	public override void Respawn(Vector3 pos)
	{
		Mover.TimeToStopSlide = -1;
		Mover.TimeToStopBind = -1;
		Mover.TimeToStopFly = -1;
		Mover.PredictedPath = null;
		base.Respawn(pos);
		Mover.MoveTargetPosition = pos;
	}
}
