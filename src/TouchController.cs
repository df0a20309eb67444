/*
 * Each frame feeds every touch's phase, finger id and position to the base class's phase handlers,
 * and passes the base pointer events on to OnPointerUp, OnPointerDown and OnPointerHold without
 * the finger id.
 */
using UnityEngine;

/// <summary>
/// Pointer input from the touch screen; each finger is one pointer.
/// </summary>
public class TouchController : PointerController
{
	private void OnEnable()
	{
		// Subscribed here and removed in OnDisable, so enabling the component again does not add
		// the handlers a second time.
		eventPointerUp += OnTouchUp;
		eventPointerDown += OnTouchDown;
		eventPointerHold += OnTouchHold;
	}

	private void OnDisable()
	{
		eventPointerUp -= OnTouchUp;
		eventPointerDown -= OnTouchDown;
		eventPointerHold -= OnTouchHold;
	}

	private void OnTouchUp(int pointerID, Vector2 position)
	{
		OnPointerUp(position);
	}

	private void OnTouchDown(int pointerID, Vector2 position)
	{
		OnPointerDown(position);
	}

	private void OnTouchHold(int pointerID, Vector2 position)
	{
		OnPointerHold(position);
	}

	public override void CalculateScroll()
	{
	}

	protected override void Update()
	{
		base.Update();

		foreach (Touch touch in Input.touches)
		{
			switch (touch.phase)
			{
				case TouchPhase.Began:
					OnPhaseBegan(touch.fingerId, touch.position);
					break;
				case TouchPhase.Moved:
				// A finger held still counts the same as a moving one, so hold events go out every
				// frame the finger is down.
				case TouchPhase.Stationary:
					OnPhaseMoved(touch.fingerId, touch.position);
					RaiseEventPointerHold(touch.fingerId, touch.position);
					break;
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					OnPhaseEnded(touch.fingerId, touch.position);
					break;
			}
		}
	}
}
