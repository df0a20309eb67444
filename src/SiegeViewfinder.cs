using System;
using Assets.terrain;
using UnityEngine;

/// <summary>
/// Aiming of a siege engine: after StartTargeting, the next tap on the ground is the target, handed
/// to the siege's callback once.
/// </summary>
public class SiegeViewfinder : MonoBehaviour
{
	public static SiegeViewfinder instance;

	private Action<Vector3> onTargetChosen;
	private Siege siege;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		StopTargeting();
		if (instance == this)
			instance = null;
	}

	public void StartTargeting(Action<Vector3> onEnd, Siege siege)
	{
		if (onTargetChosen == null)
			TerrainMap.onTerrainClick += OnTerrainClick;
		onTargetChosen = onEnd;
		this.siege = siege;
	}

	public void StopTargeting()
	{
		if (onTargetChosen != null)
			TerrainMap.onTerrainClick -= OnTerrainClick;
		onTargetChosen = null;
		siege = null;
	}

	private void OnTerrainClick(Vector3 position)
	{
		Action<Vector3> callback = onTargetChosen;
		bool siegeGone = siege == null;
		StopTargeting();
		if (callback != null && !siegeGone)
			callback(position);
	}
}
