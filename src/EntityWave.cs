/*
 * Describes one wave: for each prefab entry, how many units to spawn, at which spawn points, and
 * whether to pause for entitySpawnInterval seconds after each pass. EntitySpawner reads it, and
 * TestMe logs missing spawn points and prefabs.
 */
using System;
using Assets._Controllable.BasicEntity;
using Assets._Maps;
using Assets._Pathfinding;
using UnityEngine;

public class EntityWave : MonoBehaviour, ITestable
{
	[Serializable]
	public class Prefabs
	{
		public Assets._Controllable.BasicEntity.Entity prefab;
		public int count;
		public SpawnPoint[] spawnPoints;
		public bool waitAfterSpawn = true;
	}

	[Serializable]
	public class SpawnPoint
	{
		public Transform point;
		public Lane lane;
		public Waypoints waypoints;
		public WorkStation workplace;

		/// <summary>
		/// EntitySpawner looks for a Chest component on this object when spawning a chest.
		/// </summary>
		public GameObject gameObject;
	}

	public Prefabs[] entities;
	/// <summary>
	/// Seconds to pause between passes of an entry whose waitAfterSpawn is set.
	/// </summary>
	public float entitySpawnInterval = 0.7f;

	public void TestMe()
	{
		foreach (var entity in entities)
		{
			foreach (SpawnPoint sp in entity.spawnPoints)
			{
				if (sp.point == null)
				{
					Debug.LogError("Null spawnpoint in EntityWave", transform);
				}
			}
			if (entity.prefab == null)
			{
				Debug.LogError("Null prefab EntityWave", transform);
			}
		}
	}
}
