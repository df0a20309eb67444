using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records the pointer events of a match in order, with the game time each happened.
/// </summary>
public class PointerRecorder : MonoBehaviour
{
	/// <summary>
	/// One recorded pointer event.
	/// </summary>
	public struct PointerEvent
	{
		public float time;
		public PointerPhase phase;
		public Vector2 position;
	}

	public static PointerRecorder instance;

	private readonly List<PointerEvent> events = new List<PointerEvent>();

	public List<PointerEvent> Events
	{
		get { return events; }
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public void RecordEvent(PointerPhase phase, Vector2 position)
	{
		PointerEvent e = new PointerEvent();
		e.time = Time.time;
		e.phase = phase;
		e.position = position;
		events.Add(e);
	}
}
