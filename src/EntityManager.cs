using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Controller;
using UnityEngine;

/// <summary>
/// Knows every entity of the match: finds them by id, type and team, keeps the spawn points of
/// each team, and tells listeners about deaths and score changes.
/// </summary>
public class EntityManager : Singleton<EntityManager>
{
	public delegate void DeathNotification(IEntityControllable target, IAttackerControllable attacker, IEnumerable<HitInfo> assisters);

	private static readonly List<Entity> registered = new List<Entity>();
	private static int nextFreeId = 1000000;

	/// <summary>
	/// Spawn points of each team (the named ones and the death match's) and entity type, filled by
	/// the map.
	/// </summary>
	public Dictionary<Team, Dictionary<EType, List<Vector3>>> spawn = CreateSpawnTable();

	public event DeathNotification NotifyAboutDeathCallback;
	public event Action<IHeroControllable> ScoreChangeCallback;

	private static Dictionary<Team, Dictionary<EType, List<Vector3>>> CreateSpawnTable()
	{
		var table = new Dictionary<Team, Dictionary<EType, List<Vector3>>>();
		for (int teamValue = 0; teamValue < TeamExtensions.TeamCount; teamValue++)
		{
			Team team = (Team)teamValue;
			var byType = new Dictionary<EType, List<Vector3>>();
			foreach (EType type in Enum.GetValues(typeof(EType)))
			{
				if (!byType.ContainsKey(type))
					byType[type] = new List<Vector3>();
			}
			table[team] = byType;
		}
		return table;
	}

	/// <summary>
	/// An id above those of the map's entities, the heroes and the minions, given out once.
	/// </summary>
	public static int NextFreeId()
	{
		return nextFreeId++;
	}

	/// <summary>
	/// Entities add themselves when they are initialized.
	/// </summary>
	public static void Register(Entity entity)
	{
		if (entity != null && !registered.Contains(entity))
			registered.Add(entity);
	}

	public static void Unregister(Entity entity)
	{
		registered.Remove(entity);
	}

	/// <summary>
	/// Every entity still in the game; destroyed ones are dropped on the way.
	/// </summary>
	public IEnumerable<Entity> GetAllEntities()
	{
		registered.RemoveAll(e => e == null);
		return registered.ToList();
	}

	/// <summary>
	/// Null when no entity has the id.
	/// </summary>
	public Entity GetEntity(int id)
	{
		return GetAllEntities().FirstOrDefault(e => e.Id == id);
	}

	public IEnumerable<Entity> GetEntitiesOfType(EType type)
	{
		return GetAllEntities().Where(e => e.EntityType == type);
	}

	public IEnumerable<Entity> GetEntitiesOfType(Team team, EType type)
	{
		return GetAllEntities().Where(e => e.EntityTeam == team && e.EntityType == type);
	}

	public IEnumerable<Entity> GetEnemyEntitiesOfType(Team team, EType type)
	{
		return GetAllEntities().Where(e => e.EntityType == type && e.EntityTeam != team && e.EntityTeam != Team.None);
	}

	public IEnumerable<Entity> GetEntitiesOfTeam(Team team)
	{
		return GetAllEntities().Where(e => e.EntityTeam == team);
	}

	/// <summary>
	/// Forgets the entity, so searches no longer return it.
	/// </summary>
	public void RemoveEntityFromList(Entity entity)
	{
		Unregister(entity);
	}

	public void NotifyAboutDeath(IEntityControllable target, IAttackerControllable attacker, IEnumerable<HitInfo> assisters)
	{
		if (NotifyAboutDeathCallback != null)
			NotifyAboutDeathCallback(target, attacker, assisters);
	}

	public void FireScoreChange(IHeroControllable hero)
	{
		if (ScoreChangeCallback != null)
			ScoreChangeCallback(hero);
	}

	/// <summary>
	/// Creates an entity that the game master drives, from a prefab, at the given place.
	/// </summary>
	public Entity SpawnMasterEntity(Entity prefab, Vector3 position, Quaternion rotation)
	{
		Entity entity = (Entity)Instantiate(prefab, position, rotation);
		EntityMasterController controller = entity.GetComponentInChildren<EntityMasterController>();
		EntityInitValues initValues = new EntityInitValues();
		initValues.entityName = prefab.name;
		initValues.maxLife = 1f;
		entity.SpawnPoint = position;
		entity.Initialize(controller, initValues, prefab.awakeTeam, 0);
		if (controller != null)
			controller.Initialize();
		return entity;
	}

	/// <summary>
	/// Destroys the entity after delay seconds, so its effects can finish, unless it has come back
	/// meanwhile or a pool holds it for the next spawn (PoolForEnTities keeps those under it).
	/// </summary>
	public void LateDestroy(float delay, Entity entity)
	{
		StartCoroutine(LateDestroyCoroutine(delay, entity));
	}

	private IEnumerator LateDestroyCoroutine(float delay, Entity entity)
	{
		yield return new WaitForSeconds(delay);
		if (entity != null && !entity.Active && entity.transform.parent != PersistentSingleton<PoolForEnTities>.instance.transform)
		{
			Unregister(entity);
			Destroy(entity.gameObject);
		}
	}
}
