/*
 * Turns pointer presses into per-pointer state and events, and a release over the map into an
 * order for the hero. A subclass feeds OnPhaseBegan, OnPhaseMoved and OnPhaseEnded with ids below
 * maxPointers. Each slot of currentPointers holds one pressed pointer from its press until its
 * release clears it. OnPointerUp asks PickEntity what lies under the pointer, then casts the
 * waiting skill or item there, attacks an enemy, lets another entity react, or moves the hero to
 * the point. Update runs the subclass's CalculateScroll each frame after the base update.
 */
using System.Collections.Generic;
using Assets._Controllable.BasicEntity;
using Assets._Controller.Dispatcher;
using UnityEngine;

/// <summary>
/// Input from pointers (mouse or fingers): tracks each pointer from press to release, raises the
/// pointer events and turns a tap into an order for the hero: attack the tapped enemy, cast the
/// waiting skill (or use the waiting item) there, or walk there.
/// </summary>
public abstract class PointerController : InputController
{
	public delegate void PointerEvent(int pointerID, Vector2 position);

	/// <summary>
	/// One pressed pointer.
	/// </summary>
	public class Pointer
	{
		public int id;
		public Vector2 startPosition;
		public Vector2 position;
		public float timeDown;
		public bool isDragging;
	}

	/// <summary>
	/// Ids outside 0..maxPointers-1 are ignored by all three phase handlers.
	/// </summary>
	private const int maxPointers = 10;
	private const float dragDistance = 10f;

	public Pointer[] currentPointers = new Pointer[maxPointers];

	public event PointerEvent eventPointerDown;
	public event PointerEvent eventPointerUp;
	public event PointerEvent eventPointerHold;
	public event PointerEvent eventPointerDragStart;

	private readonly InputJoystick joystick = new InputJoystick();

	public override IJoystick Joystick
	{
		get { return joystick; }
	}

	public abstract void CalculateScroll();

	protected override void Update()
	{
		base.Update();
		CalculateScroll();
	}

	public void OnPhaseBegan(int pointerID, Vector2 position)
	{
		if (pointerID < 0 || pointerID >= maxPointers)
			return;
		// A new Pointer replaces whatever the slot held, so a second begin for the same id
		// restarts that press.
		Pointer p = new Pointer();
		p.id = pointerID;
		p.startPosition = position;
		p.position = position;
		p.timeDown = Time.time;
		currentPointers[pointerID] = p;
		if (eventPointerDown != null)
			eventPointerDown(pointerID, position);
	}

	public void OnPhaseMoved(int pointerID, Vector2 position)
	{
		if (pointerID < 0 || pointerID >= maxPointers || currentPointers[pointerID] == null)
			return;
		Pointer p = currentPointers[pointerID];
		p.position = position;
		// The drag starts once per press, because isDragging stays set until the slot is replaced.
		// From a start of (0,0), a move to (6,8) is exactly 10 and does not start it, while (6,9)
		// does.
		if (!p.isDragging && (position - p.startPosition).magnitude > dragDistance)
		{
			p.isDragging = true;
			RaiseEventPointerDragStart(pointerID, position);
		}
	}

	public void OnPhaseEnded(int pointerID, Vector2 position)
	{
		if (pointerID < 0 || pointerID >= maxPointers)
			return;
		// The slot is cleared before eventPointerUp runs, so handlers already see the pointer
		// gone. The event is raised even if no press was recorded for the id.
		currentPointers[pointerID] = null;
		if (eventPointerUp != null)
			eventPointerUp(pointerID, position);
	}

	public void RaiseEventPointerHold(int pointerID, Vector2 position)
	{
		if (eventPointerHold != null)
			eventPointerHold(pointerID, position);
	}

	public void RaiseEventPointerDragStart(int pointerID, Vector2 position)
	{
		if (eventPointerDragStart != null)
			eventPointerDragStart(pointerID, position);
	}

	public virtual void OnPointerDown(Vector2 position)
	{
	}

	public virtual void OnPointerHold(Vector2 position)
	{
	}

	/// <summary>
	/// A release over the map gives the hero its order.
	/// </summary>
	public virtual void OnPointerUp(Vector2 position)
	{
		if (isLocked || ClickableObject.blockAllClicks || Hero == null || !Hero.IsAlive || InputDispatcher == null)
			return;
		if (DrawSkillCatcher.instance != null && DrawSkillCatcher.instance.IsPointerHeld)
			return;

		Vector3 point;
		IEntityControllable entity = PickEntity(position, out point);
		// The terrain click is raised before the skill branch, so it fires even when a waiting
		// skill then gives up.
		if (entity == null)
			Assets.terrain.TerrainMap.RaiseTerrainClick(point);

		if (CurrentTargetSkill != null)
		{
			Skill skill = CurrentTargetSkill;
			// With nothing under the pointer, an entity-targeted skill stays waiting and the tap
			// gives no order.
			if (skill.TargetingType == Skill.TargetType.Entity && entity == null)
				return;
			SkillParams param = InputDispatcher.EmptySkillParams;
			param.targetEntity = entity;
			param.targetPosition = point;
			param.startPosition = Hero.Position;
			param.endPosition = point;
			// A waiting item's skill uses the item; any other, the hero's skill.
			if (SlotWithSkillItem != null && SlotWithSkillItem.Item != null)
				InputDispatcher.UseItem(SlotWithSkillItem.ItemId, SlotWithSkillItem.Id, param);
			else
				InputDispatcher.UseSkill(skill, param);
			// Both are cleared after a cast so the next tap is an ordinary order again.
			SlotWithSkillItem = null;
			CurrentTargetSkill = null;
			return;
		}

		if (entity != null && Hero.CanTargetEnemy(entity))
		{
			entity.LocalEntity.ReactOnClick(point);
			InputDispatcher.AttackTarget(entity);
			return;
		}

		// An entity the hero cannot target as an enemy only reacts; the hero neither attacks nor
		// moves.
		if (entity != null)
		{
			entity.LocalEntity.ReactOnClick(point);
			return;
		}

		InputDispatcher.MoveToPositionOnMap(point);
	}

	/// <summary>
	/// The entity under the pointer, if any, and the point of the map under it.
	/// </summary>
	protected IEntityControllable PickEntity(Vector2 screenPosition, out Vector3 point)
	{
		point = Vector3.zero;
		Camera cam = Camera.main;
		if (cam == null)
			return null;

		Ray ray = cam.ScreenPointToRay(new Vector3(screenPosition.x, screenPosition.y, 0));
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit))
		{
			point = hit.point;
			ClickableObject clickable = hit.collider != null ? hit.collider.GetComponent<ClickableObject>() : null;
			Entity entity = clickable != null ? clickable.GetComponentInParent<Entity>() : null;
			// The hero's own body is picked only while a skill that may target it waits.
			if (entity != null && entity.IsAlive && (CurrentTargetSkill != null || Hero == null || entity.Id != Hero.Id))
				return entity;
			// A hit on a clickable with no eligible entity falls back to the ground plane; other
			// hits keep the hit point.
			if (clickable != null)
				point = GroundPoint(ray);
		}
		else
		{
			point = GroundPoint(ray);
		}
		// Whichever way the point was found, its height comes from the height map.
		point.y = HeightMap.GetHeight(point);

		// Fallback search within 2 units: dist is the squared centre distance minus the squared
		// radius and must be below 1. Radius 0.5 at distance 1.2 gives 1.44-0.25=1.19, not picked;
		// at 1.0 it gives 0.75, picked.
		float pickRadius = 1f;
		Entity nearest = null;
		float best = pickRadius * pickRadius;
		foreach (Entity e in QTree.QuadTreeFinder.FindCircle(new Vector2(point.x, point.z), pickRadius + 1f))
		{
			if (e == null || !e.IsAlive || !e.IsTargetable || (Hero != null && e.Id == Hero.Id))
				continue;
			Vector3 d = e.Position - point;
			d.y = 0;
			float dist = d.sqrMagnitude - e.Radius * e.Radius;
			if (dist < best)
			{
				best = dist;
				nearest = e;
			}
		}
		return nearest;
	}

	private static Vector3 GroundPoint(Ray ray)
	{
		// This is where the ray meets the plane y=0. An origin at y=10 with direction y=-0.5 gives
		// t=20. A near-horizontal ray, or one pointing away from the plane, gives t=0, which is
		// the ray's origin.
		float t = Mathf.Abs(ray.direction.y) > 0.0001f ? -ray.origin.y / ray.direction.y : 0;
		return ray.origin + ray.direction * Mathf.Max(t, 0);
	}
}
