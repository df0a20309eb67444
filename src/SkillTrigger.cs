/*
 * Each tick gathers the living entities within range of every point and raises onEntityTrigger
 * once per entity, even when circles overlap; Update does nothing until Initialize has run.
 */
using System;
using System.Collections.Generic;
using Assets._Controllable.BasicEntity;
using QTree;
using UnityEngine;

/// <summary>
/// Fires onEntityTrigger, every interval seconds, for each entity within range of its points,
/// until its life time is over; then it destroys its object.
/// </summary>
public class SkillTrigger : MonoBehaviour
{
	public event Action<Entity, SkillTrigger> onEntityTrigger;

	private SkillTriggerType type;
	private Vector2[] points;
	private float interval;
	private float range;
	private float endTime;
	private float nextTriggerTime;
	private bool initialized;

	public void Initialize(SkillTriggerType type, Vector2[] points, float interval, float range, float lifeTime)
	{
		this.type = type;
		this.points = points ?? new Vector2[0];
		// Zero or negative intervals become 0.01 s, the smallest gap allowed between ticks.
		this.interval = Mathf.Max(interval, 0.01f);
		this.range = range;
		endTime = Time.time + lifeTime;
		// The first tick comes on the first Update. With a lifeTime of 0 or less, the end check
		// runs first, so nothing is triggered.
		nextTriggerTime = Time.time;
		initialized = true;
	}

	public SkillTriggerType Type
	{
		get { return type; }
	}

	private void Update()
	{
		if (!initialized)
			return;

		if (Time.time >= endTime)
		{
			initialized = false;
			Destroy(gameObject);
			return;
		}

		if (Time.time < nextTriggerTime)
			return;
		nextTriggerTime = Time.time + interval;

		HashSet<Entity> triggered = new HashSet<Entity>();
		foreach (Vector2 point in points)
		{
			foreach (Entity entity in QuadTreeFinder.FindCircle(point, range))
			{
				if (entity != null && entity.IsAlive && triggered.Add(entity) && onEntityTrigger != null)
					onEntityTrigger(entity, this);
			}
		}
	}
}
