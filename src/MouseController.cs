/*
 * Desktop input: the left mouse button drives pointer 0 through the inherited pointer phases,
 * recording each phase when a PointerRecorder exists. Keyboard keys map to skill, upgrade,
 * consumable and auto-draw actions.
 */
using UnityEngine;

public class MouseController : PointerController
{
	bool skill1AxisInUse = false;
	bool skill2AxisInUse = false;
	bool skill3AxisInUse = false;
	
	/// <summary>
	/// Subscriptions here and removals in OnDisable keep handlers from piling up across enable
	/// cycles.
	/// </summary>
	void OnEnable()
	{
		base.eventPointerUp += OnMouseUp;
		base.eventPointerDown += OnMouseDown;
		base.eventPointerHold += OnMouseHold;
	}

	void OnDisable()
	{
		base.eventPointerUp -= OnMouseUp;
		base.eventPointerDown -= OnMouseDown;
		base.eventPointerHold -= OnMouseHold;
	}

	/// <summary>
	/// Forwards to the base handler, dropping the pointer id.
	/// </summary>
	private void OnMouseUp(int pointerID, Vector2 position)
	{
		base.OnPointerUp(position);
	}

	private void OnMouseDown(int pointerID, Vector2 position)
	{
		base.OnPointerDown(position);
	}
	
	private void OnMouseHold(int pointerID, Vector2 position)
	{
		base.OnPointerHold(position);
	}
	
	/// <summary>
	/// Scrolling is intentionally empty for mouse input.
	/// </summary>
	public override void CalculateScroll()
	{
	}
	
	// Update is called once per frame
	protected override void Update ()
	{
		base.Update();
		Vector2 mousePosition = Vector2.zero;

		mousePosition = Input.mousePosition;

		if (Input.GetMouseButtonDown(0))
		{
			if ((bool)PointerRecorder.instance)
				PointerRecorder.instance.RecordEvent(PointerPhase.Began, mousePosition);

			base.OnPhaseBegan(0, mousePosition);
		}
		
		if (Input.GetMouseButton(0))
		{
			if((bool)PointerRecorder.instance)
				PointerRecorder.instance.RecordEvent(PointerPhase.Moved, mousePosition);

			base.OnPhaseMoved(0, mousePosition);
		}

		if (Input.GetMouseButtonUp(0))
		{
			if ((bool)PointerRecorder.instance)
				PointerRecorder.instance.RecordEvent(PointerPhase.Ended, mousePosition);

			base.OnPhaseEnded(0, mousePosition);
		}

		// HACK : OnPointerHold event is checked from this script when it is detected that currentPointers[index] finger is down and not dragging 
		//        after some period of time
		PointerController.Pointer p = (PointerController.Pointer)base.currentPointers[0];
		// While pointer 0 is tracked, hold is raised every frame. Drag start is raised once, after
		// more than 0.5 s without dragging. For example, a press at 10.0 s starts the drag at 10.6
		// s, and setting isDragging stops it repeating.
		if (p != null)
		{
			base.RaiseEventPointerHold(0, mousePosition);
			
			if (p.isDragging == false && Time.time - p.timeDown > 0.5f)
			{

				base.RaiseEventPointerDragStart(0, mousePosition);
				p.isDragging = true;
			}
		}

		// Left Shift with Q, W or E upgrades slots 0 to 2, and the key alone activates that slot.
		// Right Shift is not checked.
		if (Input.GetKeyDown(KeyCode.Q))
		{
			if (Input.GetKey(KeyCode.LeftShift))
			{
				base.UpgradeSkill(0);
			}
			else
			{
				base.ActivateSkill(0);
			}
		}
		
		
		if (Input.GetKeyDown(KeyCode.W))
		{
			if (Input.GetKey(KeyCode.LeftShift))
			{
				base.UpgradeSkill(1);
			}
			else
			{
				base.ActivateSkill(1);
			}
		}
		
		if (Input.GetKeyDown(KeyCode.E))
		{
			if (Input.GetKey(KeyCode.LeftShift))
			{
				base.UpgradeSkill(2);
			}
			else
			{
				base.ActivateSkill(2);
			}
		}

		// Consumables
		if (Input.GetKeyDown(KeyCode.A))
		{
            UseConsumable(0);
		}

		if (Input.GetKeyDown(KeyCode.S))
		{
            UseConsumable(1);
		}

		// Cast target skills
		if (Input.GetKeyDown(KeyCode.Return))
		{
			// Enter hands any pending target skill to the draw catcher's automatic draw.
			DrawSkillCatcher.instance.AutoDraw();
		}
	}
}
