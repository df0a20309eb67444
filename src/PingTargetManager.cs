using Assets._Manager;
using UnityEngine;

/// <summary>
/// The ping: while it catches a target, the next tap marks that spot for the team. A ping can be
/// sent once every cooldown seconds.
/// </summary>
public class PingTargetManager : Singleton<PingTargetManager>
{
	public Transform pingMinimapPrefab;

	/// <summary>
	/// Seconds between two pings.
	/// </summary>
	public float cooldown = 6f;

	private bool isCatchingTarget;
	private float activationTime = -999f;
	private PointerController registeredPointer;

	/// <summary>
	/// When the last ping was sent.
	/// </summary>
	public float ActivationTime
	{
		get { return activationTime; }
	}

	public bool IsActivable
	{
		get { return Time.time >= activationTime + cooldown; }
	}

	public bool IsCatchingTarget
	{
		get { return isCatchingTarget; }
		set { isCatchingTarget = value; }
	}

	public void RegisterEvents(InputType inputType)
	{
		UnregisterEvents(inputType);
		registeredPointer = InputManager.PointerController;
		if (registeredPointer != null)
			registeredPointer.eventPointerUp += OnPointerUp;
	}

	public void UnregisterEvents(InputType inputType)
	{
		if (registeredPointer != null)
		{
			registeredPointer.eventPointerUp -= OnPointerUp;
			registeredPointer = null;
		}
	}

	private void OnPointerUp(int pointerID, Vector2 position)
	{
		if (!isCatchingTarget || !IsActivable)
			return;
		isCatchingTarget = false;
		activationTime = Time.time;

		Camera cam = Camera.main;
		if (cam == null || MinimapScreener.instance == null || MinimapScreener.instance.effectDrawer == null || pingMinimapPrefab == null)
			return;
		Ray ray = cam.ScreenPointToRay(new Vector3(position.x, position.y, 0));
		float t = Mathf.Abs(ray.direction.y) > 0.0001f ? -ray.origin.y / ray.direction.y : 0;
		GameObject marker = new GameObject("Ping");
		marker.transform.position = ray.origin + ray.direction * Mathf.Max(t, 0);
		MinimapScreener.instance.effectDrawer.CreateMinimapEffect(pingMinimapPrefab, marker.transform, 3f);
		Destroy(marker, 3f);
	}
}
