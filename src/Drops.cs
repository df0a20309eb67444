/*
 * Spawns a chest where its entity dies. On death it writes itemName into the chest prefab. On the
 * game master only, it then spawns that prefab at the entity's cached position and rotation.
 */
using System;
using Assets._Controllable.BasicEntity;
using Assets._Controller;
using UnityEngine;

public class Drops : MonoBehaviour
{
    private Entity entity;
	public string itemName;
	public Drop chestPrefab;
    
	private IEntityController controller;
    /// <summary>
    /// This field hides Component.transform. CacheTransform fills it in Start, so Position and
    /// Rotation are usable only after Start has run.
    /// </summary>
    private Transform transform;

	private Vector3 Position
    {
        get { return transform.position; }
	}

    private Quaternion Rotation
    {
        get { return transform.rotation; }
    }

    private void Start()
    {
        entity = GetComponent<Entity>();
        entity.onDeath += entity_OnDeath;

        CacheTransform();
    }

    private void entity_OnDeath(IEntityControllable entity)
    {
        try
        {
            // The name is written to the prefab itself before spawning.
            chestPrefab.dropName = itemName;

            if (NetworkManager.IsGameMaster)
            {
                EntityManager.instance.SpawnMasterEntity(chestPrefab, Position, Rotation);
            }
        }
        catch (NullReferenceException e)
        {
            Debug.LogError("Drops component not set up properly. Maybe no Chest Prefab is set?" + e, this);
        }
    }

    private void CacheTransform()
    {
        transform = base.transform;
    }
}
