using System;
using Assets._Controllable.BasicEntity;
using Assets._Controller.Dispatcher;
using Assets._Manager;
using UnityEngine;

/// <summary>
/// Catches the line a player draws for a waiting line skill: from the press to the release of the
/// pointer, in map coordinates, and casts the skill along it.
/// </summary>
public class DrawSkillCatcher : Singleton<DrawSkillCatcher>
{
	public event Action<Skill, Vector3, Vector3> onDrawEnd;

	/// <summary>
	/// Length of the line AutoDraw casts when the skill has no range.
	/// </summary>
	public float autoDrawLength = 5f;

	private bool isPointerHeld;
	private Vector3 drawStart;
	private Vector3 drawEnd;
	private PointerController registeredPointer;

	public bool IsPointerHeld
	{
		get { return isPointerHeld; }
	}

	public void RegisterEvents(InputType inputType)
	{
		UnregisterEvents(inputType);
		registeredPointer = InputManager.PointerController;
		if (registeredPointer != null)
		{
			registeredPointer.eventPointerDragStart += OnDragStart;
			registeredPointer.eventPointerHold += OnHold;
			registeredPointer.eventPointerUp += OnUp;
		}
	}

	public void UnregisterEvents(InputType inputType)
	{
		if (registeredPointer != null)
		{
			registeredPointer.eventPointerDragStart -= OnDragStart;
			registeredPointer.eventPointerHold -= OnHold;
			registeredPointer.eventPointerUp -= OnUp;
			registeredPointer = null;
		}
		isPointerHeld = false;
	}

	public void Reset()
	{
		isPointerHeld = false;
	}

	/// <summary>
	/// Called every frame by the HUD while a skill waits; nothing to do between pointer events.
	/// </summary>
	public void UpdateMethod()
	{
		if (isPointerHeld && (InputManager.Controller == null || InputManager.Controller.CurrentTargetSkill == null))
			isPointerHeld = false;
	}

	/// <summary>
	/// Casts the waiting line skill straight ahead of the hero, as far as the skill reaches.
	/// </summary>
	public void AutoDraw()
	{
		Skill skill = WaitingLineSkill;
		IHeroControllable hero = PlayerManager.instance != null ? PlayerManager.instance.LocalHero : null;
		if (skill == null || hero == null)
			return;

		float length = skill.Range > 0 && skill.Range != float.PositiveInfinity ? skill.Range : autoDrawLength;
		Vector3 start = hero.Position;
		Vector3 end = start + hero.Rotation * Vector3.forward * length;
		FinishDraw(skill, start, end);
	}

	private Skill WaitingLineSkill
	{
		get
		{
			if (InputManager.Controller == null)
				return null;
			Skill skill = InputManager.Controller.CurrentTargetSkill;
			if (skill == null || (skill.TargetingType != Skill.TargetType.Line && skill.TargetingType != Skill.TargetType.Curve))
				return null;
			return skill;
		}
	}

	private void OnDragStart(int pointerID, Vector2 position)
	{
		if (WaitingLineSkill == null)
			return;
		isPointerHeld = true;
		drawStart = ScreenToMap(position);
		drawEnd = drawStart;
	}

	private void OnHold(int pointerID, Vector2 position)
	{
		if (isPointerHeld)
			drawEnd = ScreenToMap(position);
	}

	private void OnUp(int pointerID, Vector2 position)
	{
		if (!isPointerHeld)
			return;
		drawEnd = ScreenToMap(position);
		Skill skill = WaitingLineSkill;
		isPointerHeld = false;
		if (skill != null)
			FinishDraw(skill, drawStart, drawEnd);
	}

	private void FinishDraw(Skill skill, Vector3 start, Vector3 end)
	{
		IHeroInputDispatcher dispatcher = PlayerManager.InputDispatcher;
		if (dispatcher != null)
		{
			SkillParams param = dispatcher.EmptySkillParams;
			param.startPosition = start;
			param.endPosition = end;
			param.targetPosition = end;
			param.points = new[] { start, end };
			dispatcher.UseSkill(skill, param);
		}
		if (InputManager.Controller != null)
			InputManager.Controller.CurrentTargetSkill = null;
		if (onDrawEnd != null)
			onDrawEnd(skill, start, end);
	}

	private static Vector3 ScreenToMap(Vector2 position)
	{
		Camera cam = Camera.main;
		if (cam == null)
			return Vector3.zero;
		Ray ray = cam.ScreenPointToRay(new Vector3(position.x, position.y, 0));
		float t = Mathf.Abs(ray.direction.y) > 0.0001f ? -ray.origin.y / ray.direction.y : 0;
		Vector3 point = ray.origin + ray.direction * Mathf.Max(t, 0);
		point.y = HeightMap.GetHeight(point);
		return point;
	}
}
