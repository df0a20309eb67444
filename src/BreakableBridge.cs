/*
 * Ties a bridge's animation and pathfinding walkability to the life of either one tower or a set
 * of bridge supports. Awake subscribes to the tower's hit and state events when a tower is
 * assigned, and otherwise to each support's state event. Each hit on the tower sends a health
 * fraction to the bridge animator. The first death marks the bridge destroyed, blocks its navmesh
 * area, kills the other supports, plays the destroyed animation and drops every targetable entity
 * inside the graph-update polygon. When the death was a support's, the supports are respawned
 * after 60 seconds, the animation is reset, and walkability returns one second later.
 */
using Assets._Controllable._EntityPreferences;
using System;

using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Assets._Controllable.BasicEntity;
using Assets._Controllable.Tower;
using Assets._Debug;

using Pathfinding;

using QTree;

public class BreakableBridge : MonoBehaviour, ITestable {
	
	public AstarPath astar;
	public Tower tower;
	public BridgeSupport[] supports;
	public string BridgeObjectName;
	/// <summary>
	/// Looked up lazily by BridgeObjectName and cached, so both handlers retry the lookup while it
	/// is still null.
	/// </summary>
	private GameObject BridgeObject;
	private Animator bridgeAnimator;

	public GraphUpdateScene updateGraphObject;

	private Vector3 fallDownVector = new Vector3(0, -9, 0);

	/// <summary>
	/// Set on the first death and cleared only by SetMesh, so further deaths while the bridge is
	/// broken are ignored.
	/// </summary>
	bool isDestroyed;

	private EntityBoost antyResist;

	private void Awake()
	{
		// The two sources exclude each other: with a tower assigned, the supports are never
		// subscribed.
		if (tower != null)
		{
			tower.onStateChanged += new OnEntityStateChangedHandler(tower_OnEntityStateChange);
			tower.onRecieveHit += new Action<IEntityControllable, float, IAttackerControllable, Skill>(tower_onRecieveHit);
		}
		else
			for (int i = 0; i < supports.Length; i++)
			{
				supports[i].onStateChanged += new OnEntityStateChangedHandler(tower_OnEntityStateChange);
			}
	}

	private void tower_onRecieveHit(IEntityControllable me, float dmg, IAttackerControllable attacker, Skill skill)
	{
		if (bridgeAnimator == null)
		{
			if (BridgeObject == null)
			{
				BridgeObject = GameObject.Find(BridgeObjectName);
			}

			if (BridgeObject != null)
			{
				bridgeAnimator = BridgeObject.GetComponent(typeof(Animator)) as Animator;
				if (bridgeAnimator == null)
				{
					return;
				}
			}
			else
			{
				return;
			}
		}

		// Uses life before this hit is applied. For example, Life 500, dmg 100 and MaxLife 1000
		// give (500-100)/1000 = 0.4. The value goes below zero when dmg exceeds Life.
		bridgeAnimator.SetFloat("Health", (me.Life - dmg) / me.MaxLife);
	}

    private void Start()
    {
		// Huge negative armor boost, applied to each falling entity just before its lethal hit.
		antyResist = new EntityBoost(-100000, false, BoostType.Armor, 1, tower, null, string.Empty, -1, 1); 
	}

    private void tower_OnEntityStateChange(EntityState before, EntityState after, IEntityControllable entity)
	{
		if (after == EntityState.Dead && !isDestroyed)
		{
			isDestroyed = true;
			// Blocks the graph first, so paths stop crossing the bridge before anything else
			// happens.
			SetNavmeshWaklable(false);

			if (entity.EntityType == EType.BridgeSupport)
			{
				// The respawn is scheduled only for a support death. After a tower death nothing
				// here clears isDestroyed.
				StartCoroutine(RespawnCorutine());
				foreach (BridgeSupport bs in supports)
				{
					if (bs.Id != entity.Id)
					{
						// If these forced hits raise further state changes, the isDestroyed flag
						// set above makes this handler ignore them.
						bs.Controller.HandleHit(100000, entity.ComputeLastKiller());
					}
				}
			}

			if (BridgeObject == null)
			{
				BridgeObject = GameObject.Find(BridgeObjectName);
			}

			if (BridgeObject != null)
			{
				if (bridgeAnimator == null)
				{
					bridgeAnimator = BridgeObject.GetComponent(typeof(Animator)) as Animator;
				}

				if (bridgeAnimator != null)
				{
					bridgeAnimator.SetBool("Destroyed", isDestroyed);
				}
			}
			else
			{
				DebugManager.LogError("BridgeObject not found");
			}

			// Uses the same polygon that SetNavmeshWaklable applies, so exactly the blocked area
			// is swept.
			List<Entity> entitesToFallDown = QuadTreeFinder.FindInPoly(updateGraphObject.points2D);
			foreach (Entity fallingEntity in entitesToFallDown)
            {
				if (fallingEntity.IsTargetable)
                {
					fallingEntity.Controller.HandleEntityBoost(antyResist);   //znizenie armoru
					fallingEntity.Controller.HandleHit(1000000, entity.ComputeLastKiller());   //zasahy
					fallingEntity.gameObject.AddComponent<TimedTransformMove>().Init(fallDownVector,1);   //pad
				}
			}
			
		}
	}

	//Zcreate it to recreate bridges
	IEnumerator RespawnCorutine()
	{
		// The supports stay down for 60 seconds before being restored.
		yield return new WaitForSeconds(60);

		foreach (BridgeSupport bridgeSupport in supports)
		{
			// Only supports whose controller reports IsEntityMaster are respawned here.
			if (bridgeSupport.Controller.IsEntityMaster)
				bridgeSupport.Controller.Respawn(bridgeSupport.SpawnPoint);
		}
		RestoreBridge();
	}

	void RestoreBridge()
	{
		if (BridgeObject != null)
		{
			if (bridgeAnimator != null)
			{
				bridgeAnimator.SetBool("Destroyed", false);

			}
			Debug.Log("Restored");
		}
		else
		{
			DebugManager.LogError("BridgeObject not found");
		}

		// isDestroyed and walkability come back one second after the animation is reset.
		StartCoroutine(SetMesh());
	}

	IEnumerator SetMesh()
	{
		yield return new WaitForSeconds(1);
		isDestroyed = false;
		SetNavmeshWaklable(true);
	}

	void SetNavmeshWaklable(bool walkable)
	{
		updateGraphObject.setWalkability = walkable;
		// The graph update runs while the object is still active. The object is then disabled only
		// when the area is made unwalkable.
		updateGraphObject.Apply(astar);
		updateGraphObject.gameObject.SetActive(walkable);
	}

	public void TestMe()
	{
		foreach (BridgeSupport bs in supports)
		{
			if (bs == null)
			{
				Debug.LogError("Null support in BreakableBridge", transform);
			}
        }

        StaticObjectsManager som = FindObjectOfType<StaticObjectsManager>();

        if (!BridgeObjectName.Contains("#"))
        {
            Debug.LogWarning("BridgeObjectName should contain # if it is part of static prefab, Look at StaticObjectManager", transform);
        }

        if (som.staticObjects != null && som.staticObjects.Length > 0)
        {
            // Strips "#" plus digits before searching, e.g. "Bridge#2" becomes "Bridge".
            if (GameObject.Find(Regex.Replace(BridgeObjectName, "#\\d+", string.Empty)) == null)
            {
                Debug.LogError("Can't find Bridge.", transform);
            }
        }
        else if (som.prefabsInScenes != null && som.prefabsInScenes.Length > 0)
        {
            // Passes if any loaded prefab name appears inside BridgeObjectName.
            if (!som.prefabsInScenes.Any(p => BridgeObjectName.Contains(p)))
            {
                Debug.LogWarning("Won't be able to find Bridge at runtime if it is part of static prefab", transform);
            }
        }
        else
        {
            Debug.LogWarning("Won't be able to find Bridge at runtime.", transform);
        }
    }
}
