using System.Linq;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using QTree;
using UnityEngine;

/// <summary>
/// The ping: while it catches a target, the next tap marks that entity or spot for the team. A
/// ping can be sent once every cooldown seconds.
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

	/// <summary>
	/// A ping on an entity marks it for the team (attack an enemy, defend an ally); a ping on the
	/// ground calls the team forward (further from home than the hero) or back, and marks the
	/// spot on the minimap.
	/// </summary>
	private void OnPointerUp(int pointerID, Vector2 position)
	{
		IHeroControllable hero = PlayerManager.instance.LocalHero;
		if (!isCatchingTarget || !IsActivable || hero == null)
			return;
		isCatchingTarget = false;
		activationTime = Time.time;

		Camera cam = Camera.main;
		if (cam == null)
			return;
		Ray ray = cam.ScreenPointToRay(new Vector3(position.x, position.y, 0));
		float t = Mathf.Abs(ray.direction.y) > 0.0001f ? -ray.origin.y / ray.direction.y : 0;
		Vector3 point = ray.origin + ray.direction * Mathf.Max(t, 0);

		Entity pinged = QuadTreeFinder.FindCircle(new Vector2(point.x, point.z), 1f)
			.Where(e => e.IsAlive && e.Id != hero.Id)
			.OrderBy(e => (e.Position - point).sqrMagnitude)
			.FirstOrDefault();
		if (pinged != null)
		{
			pinged.EntityVisual.OnPing(hero.IsEnemy(pinged) ? PingType.Attack : PingType.Defend);
			return;
		}

		bool forward = (point - hero.SpawnPoint).sqrMagnitude > (hero.Position - hero.SpawnPoint).sqrMagnitude;
		_GUI._Daikon.HUD.HUDPings.instance.OnPing(forward ? PingType.Push : PingType.Retreat);
		if (MinimapScreener.instance == null || MinimapScreener.instance.effectDrawer == null || pingMinimapPrefab == null)
			return;
		GameObject marker = new GameObject("Ping");
		marker.transform.position = point;
		MinimapScreener.instance.effectDrawer.CreateMinimapEffect(pingMinimapPrefab, marker.transform, 3f);
		Destroy(marker, 3f);
	}
}
