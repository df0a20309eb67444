/*
 * Builds spawned entities from registered prefabs and init values on both master and remote
 * clients. Prefabs arrive through AddSpawnToPrefabs. Init values are imported once InitDataManager
 * reports its data loaded, which is polled every five seconds. On a non-master client CreateSpawn
 * builds nothing: it files the onCreate callback under hero id and spawn name, and
 * CreateRemoteSpawn later builds the spawn from a Photon hashtable and fires that callback. On the
 * master, CreateSpawn snaps the position to the pathfinding graph, builds and levels the spawn,
 * and calls onCreate a frame later.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Assets._Controllable;
using Assets._Controllable.BasicEntity;
using Assets._Controller;
using Assets._Debug;
using Assets._Manager;
using Assets.game;

using ExitGames.Client.Photon;

using P31RestKit;

public class SpawnManager : Singleton<SpawnManager>
{
	private Dictionary<string, Entity> allSpawnPrefabs;
	private Dictionary<string, SpawnInitValues> spawnInitVals;

	protected override void Awake ()
	{
		base.Awake ();
		allSpawnPrefabs = new Dictionary<string, Entity>();
		// spawnInitVals stays null until ImportSpawnInitVals runs, so no spawn can be created
		// before init data loads.
		eventList = new Dictionary<int, Dictionary<string, EventData>>();
	}

	private void Start()
	{
		StartCoroutine(CheckInitedData());
		GameManager.instance.onGameQuit += instance_onGameQuit;
	}

	protected override void OnDestroy()
	{
		if (GameManager.instance)
		{
			GameManager.instance.onGameQuit -= instance_onGameQuit;
		}
		base.OnDestroy();
	}

	private void instance_onGameQuit()
	{
		// Only prefabs are cleared on quit; imported init values remain.
		allSpawnPrefabs.Clear();
	}

	public void AddSpawnToPrefabs(Entity entity)
	{
		// Keyed by GameObject name; registering another entity with the same name replaces the
		// earlier one.
		allSpawnPrefabs[entity.name] = entity;
		onEntityLoaded(entity);
	}

	public Entity GetSpawnPrefab(string entity)
	{
		Entity spawnEntity;
		allSpawnPrefabs.TryGetValue(entity, out spawnEntity);

		return spawnEntity;
	}

	public ISpawnControllable CreateSpawn(Skill creatingSkill, Vector3 position, string forceSpawn = "", SpawnCreatedEvent onCreate = null)
	{
		// A zero lookAtPos makes CreateSpawnMethod skip LookAt.
		return CreateSpawn(creatingSkill, position, Vector3.zero, Vector3.one, forceSpawn, onCreate);
	}

	public ISpawnControllable CreateSpawn(Skill creatingSkill, Vector3 position, Vector3 lookAtPos, Vector3 scale, string forceSpawn = "", SpawnCreatedEvent onCreate = null)
	{

		if (!creatingSkill.Sender.Controller.IsEntityMaster)
		{
			if (onCreate == null)
			{
				return null;
			}

			// The id must match the sender id that CreateRemoteSpawn reads, or the callback is
			// never found.
			int creatingHeroId = creatingSkill.TrueSender.Id;
			if(!eventList.ContainsKey(creatingHeroId))
			{
				eventList.Add(creatingHeroId, new Dictionary<string, EventData>());
			}

			string spawnName = forceSpawn.Length == 0 ? creatingSkill.SpawnUnit : forceSpawn;
			if (!eventList[creatingHeroId].ContainsKey(spawnName))
			{
				// coroutineCount tracks pending timeouts. For example, registering the same
				// delegate at t=0 and t=1.5 gives count 2: the t=2 timeout drops it to 1, and the
				// t=3.5 timeout removes the entry.
				eventList[creatingHeroId].Add(spawnName, new EventData(onCreate, 1));
				StartCoroutine(eventTimeoutCoroutine(creatingHeroId, spawnName));
			}
			else if (eventList[creatingHeroId][spawnName].onCreate == onCreate)
			{
				eventList[creatingHeroId][spawnName].coroutineCount++;
			}
			else
			{
				// A different delegate for an existing key is logged and dropped; the first one
				// stays registered.
				DebugManager.LogError("Spawn " + spawnName + " for hero Id: " + creatingHeroId + " already exists with different event !!", this);
			}
			return null;
		}
		Vector3 nearest = AstarPath.active.GetNearest(position).clampedPosition;
		// The threshold 0.01 on squared distance means a gap over 0.1 units triggers the snap. The
		// height is raised to the heightmap when that is higher.
		if ((position - nearest).sqrMagnitude > 0.01f)
		{
			position = nearest;
			position.y = Mathf.Max(nearest.y, HeightMap.GetHeight(nearest));
		}

		ISpawnControllable spawn = CreateSpawnMethod(creatingSkill.TrueSender, position, lookAtPos, scale, forceSpawn.Length == 0 ? creatingSkill.SpawnUnit : forceSpawn, 0);

		if (spawn == null || creatingSkill == null)
		{
			Debug.LogError("Null spawn or creating skill! " + spawn + " " + creatingSkill);
			return null;
		}
		// Relies on setting Exp to NextLevelExp raising Lvl each pass. A level-3 skill on a
		// level-1 spawn takes two passes.
		while (spawn.Lvl < creatingSkill.Level)
		{
			spawn.Exp = spawn.NextLevelExp;
		}

		StartCoroutine(onCreateCoroutine(onCreate, spawn));

		return spawn;
	}

	private IEnumerator onCreateCoroutine(SpawnCreatedEvent onCreate, ISpawnControllable spawn)
	{
		// Waits one frame so onCreate runs after the spawn's first frame.
		yield return null;
		if (onCreate != null)
		{
			onCreate(spawn);
		}
	}


	private IEnumerator eventTimeoutCoroutine(int key, string spawnName, float timeout = 2f)
	{
		yield return new WaitForSeconds(timeout);

		if (eventList.ContainsKey(key) && eventList[key].ContainsKey(spawnName))
		{
			EventData ed = eventList[key][spawnName];
			// The entry is removed only when its last pending timeout expires.
			if (--ed.coroutineCount <= 0)
			{
				eventList[key].Remove(spawnName);
			}
		}
	}

	public IEntityControllable CreateRemoteSpawn(ExitGames.Client.Photon.Hashtable data)
	{
		// The value read into position is what CreateSpawnMethod receives as its spawnId.
		int position = (int)data[(byte)1];
		int itemId = (int)data[(byte)35];
		Entity sender = EntityManager.instance.GetEntity(itemId);
		Vector3 pos = (Vector3)data[(byte)8];
		Vector3 lookAtPos = (Vector3)data[(byte)39];
		Vector3 scale = (Vector3)data[(byte)36];
		string spawnName = (string)data[(byte)5];
		int spawnId = (int)data[(byte)63];

		if (sender.Controller.IsEntityMaster)
		{
			Debug.LogError("Use only for remote spawn creation!");
			return null;
		}
		ISpawnControllable spawn = CreateSpawnMethod(sender, pos, lookAtPos, scale, spawnName, position);

		// Here the callback runs immediately and the entry is removed whatever its coroutineCount;
		// later timeouts then find nothing.
		if (eventList.ContainsKey(itemId) && eventList[itemId].ContainsKey(spawnName))
		{
			SpawnCreatedEvent se = eventList[itemId][spawnName].onCreate;
			if (se != null)
			{
				se(spawn);
			}
			eventList[itemId].Remove(spawnName);
		}
		return spawn;
	}

	private ISpawnControllable CreateSpawnMethod(IEntityControllable sender, Vector3 position, Vector3 lookAtPos, Vector3 scale, string spawnName, int spawnId)
	{
		Entity prefab;
		if(!allSpawnPrefabs.TryGetValue(spawnName, out prefab))
		{
			Debug.LogWarning("Unable to create spawn: " + spawnName + " because theres no connected prefab to SpawnManager with this name");
			return null;
		}

		SpawnInitValues initVals;
		if(!spawnInitVals.TryGetValue(spawnName, out initVals))
		{
			Debug.LogWarning("Unable to create spawn: " + spawnName + " because theres no initValue data connected to this name");
			return null;
		}

		// The instance comes from the entity pool rather than a fresh Instantiate.
		Entity newSpawn = PersistentSingleton<PoolForEnTities>.instance.TakeOne(prefab);
	
		// When bound, position is an offset in the sender's local space and the spawn follows the
		// sender.
		if (initVals.localPositionBound)
		{
			newSpawn.transform.parent = sender.Trans;
			newSpawn.transform.localPosition = position;
		}
		else
		{
			newSpawn.transform.parent = transform;
			newSpawn.transform.position = position;
		}
		newSpawn.transform.localScale = scale;

		if (lookAtPos != Vector3.zero)
		{
			newSpawn.transform.LookAt(lookAtPos);
		}
		// The master or slave controller is picked from the sender's master status, not the local
		// client's.
		IEntityController cont = sender.Controller.IsEntityMaster ?
			(IEntityController)newSpawn.GetComponent<EntityMasterController>() : (IEntityController)newSpawn.GetComponent<EntitySlaveController>();
		try
		{
			newSpawn.Initialize(cont, initVals, sender.EntityTeam, spawnId);
			newSpawn.EntityName = spawnName;
			((ISpawnControllable)newSpawn).SpawnOwner = sender;
			((ISpawnControllable)newSpawn).LookAtPosition = lookAtPos;
			cont.Initialize();
			newSpawn.State = EntityState.Cast;
		}
		catch(System.Exception e)
		{
			// Initialization errors are only logged; the partly initialized spawn is still
			// returned.
			Debug.LogError(e);
		}

		return (ISpawnControllable)cont.Entity;
	}

	private Dictionary<int, Dictionary<string, EventData>> eventList;

	private class EventData
	{
		public SpawnCreatedEvent onCreate;
		public int coroutineCount;

		public EventData(SpawnCreatedEvent spawnCreatedEvent, int i)
		{
			onCreate = spawnCreatedEvent;
			coroutineCount = i;
		}
	}

	private IEnumerator CheckInitedData()
	{
		if (PersistentSingleton<InitDataManager>.instance != null &&
			PersistentSingleton<InitDataManager>.instance.DataLoaded)
		{
			ImportSpawnInitVals();
		}
		else
		{
			yield return new WaitForSeconds(5f);
			// Polls by starting a fresh copy of itself every five seconds until data is loaded.
			StartCoroutine(CheckInitedData());
		}
	}


	private void ImportSpawnInitVals()
	{
		spawnInitVals = new Dictionary<string, SpawnInitValues>();

		if (PersistentSingleton<InitDataManager>.instance.Spawns != null)
		{
			for (int i = 0; i < PersistentSingleton<InitDataManager>.instance.Spawns.Length; i++)
			{
				SpawnInitValues values = PersistentSingleton<InitDataManager>.instance.Spawns[i];
				// Add throws on a duplicate entityName, which stops the import partway.
				spawnInitVals.Add(values.entityName, values);
			}
		}
	}

	public System.Action<Entity> onEntityLoaded;

	public Dictionary<string, Entity> AllSpawnPrefabs
	{
		get
		{
			return allSpawnPrefabs;
		}
	}
}
