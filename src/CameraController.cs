using Assets._Controllable.BasicEntity;
using Assets._Manager;
using UnityEngine;

/// <summary>
/// The game camera: looks down at a point of the map from a zoomable distance, follows an entity
/// while centering is on, and stays inside the map limits when they are on.
/// </summary>
public class CameraController : Singleton<CameraController>
{
	public Transform trans;

	/// <summary>
	/// Distance from the looked-at point at zoom 0 and at zoom 1.
	/// </summary>
	public float minDistance = 10f;
	public float maxDistance = 20f;

	/// <summary>
	/// View direction: degrees down from the horizon and around the vertical axis.
	/// </summary>
	public float pitch = 55f;
	public float yaw = 0f;

	/// <summary>
	/// How fast SmoothLookAtPoint and centering catch up, per second.
	/// </summary>
	public float smoothSpeed = 5f;

	/// <summary>
	/// The area the looked-at point may move in while LimitCamera is on (x, z).
	/// </summary>
	public Rect mapLimits = new Rect(-500f, -500f, 1000f, 1000f);

	private Vector3 lookPoint;
	private Vector3 smoothTarget;
	private bool smoothing;
	private float zoomProgress;
	private IEntityControllable centeredEntity;
	private float centeringDelay;
	private float centeringStart;
	private bool characterCentering;
	private bool limitCamera = true;
	private InputType registeredInput;

	protected override void Awake()
	{
		base.Awake();
		trans = transform;
		lookPoint = trans.position;
	}

	public bool CharacterCentering
	{
		get { return characterCentering; }
		set { characterCentering = value; }
	}

	public bool LimitCamera
	{
		get { return limitCamera; }
		set { limitCamera = value; }
	}

	public void RegisterEvents(InputType inputType)
	{
		registeredInput = inputType;
	}

	public void UnregisterEvents(InputType inputType)
	{
	}

	/// <summary>
	/// 0 is the nearest zoom, 1 the farthest.
	/// </summary>
	public void SetZoomProgress(float progress)
	{
		zoomProgress = Mathf.Clamp01(progress);
		UpdateCameraTransform();
	}

	/// <summary>
	/// Jumps to the point at once.
	/// </summary>
	public void LookAtPoint(Vector3 point)
	{
		smoothing = false;
		lookPoint = Clamp(point);
		UpdateCameraTransform();
	}

	public void SmoothLookAtPoint(Vector3 point)
	{
		smoothTarget = Clamp(point);
		smoothing = true;
	}

	/// <summary>
	/// Follows the entity from delay seconds from now on.
	/// </summary>
	public void SetCenteringOnEntity(IEntityControllable entity, float delay)
	{
		centeredEntity = entity;
		centeringDelay = delay;
		centeringStart = Time.time;
		characterCentering = entity != null;
	}

	private void LateUpdate()
	{
		if (characterCentering && centeredEntity != null && Time.time >= centeringStart + centeringDelay)
		{
			smoothTarget = Clamp(centeredEntity.Position);
			smoothing = true;
		}

		if (smoothing)
		{
			lookPoint = Vector3.Lerp(lookPoint, smoothTarget, Mathf.Clamp01(smoothSpeed * Time.deltaTime));
			if ((lookPoint - smoothTarget).sqrMagnitude < 0.0001f)
			{
				lookPoint = smoothTarget;
				smoothing = characterCentering;
			}
		}
		UpdateCameraTransform();
	}

	private Vector3 Clamp(Vector3 point)
	{
		if (!limitCamera)
			return point;
		point.x = Mathf.Clamp(point.x, mapLimits.xMin, mapLimits.xMax);
		point.z = Mathf.Clamp(point.z, mapLimits.yMin, mapLimits.yMax);
		return point;
	}

	private void UpdateCameraTransform()
	{
		if (trans == null)
			trans = transform;
		float distance = Mathf.Lerp(minDistance, maxDistance, zoomProgress);
		Quaternion rotation = Quaternion.Euler(pitch, yaw, 0);
		trans.rotation = rotation;
		trans.position = lookPoint - rotation * Vector3.forward * distance;
	}

	/// <summary>
	/// Console command: centers the camera on the local hero.
	/// </summary>
	public static object CMDLookAtPlayer(params string[] args)
	{
		if (instance == null || PlayerManager.instance == null || PlayerManager.instance.LocalHero == null)
			return "No local hero";
		instance.LookAtPoint(PlayerManager.instance.LocalHero.Position);
		instance.SetCenteringOnEntity(PlayerManager.instance.LocalHero, 0f);
		return "Camera on player";
	}
}
