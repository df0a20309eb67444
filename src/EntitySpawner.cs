/*
 * Runs timed wave spawning once the game starts. Start subscribes StartSpawn to GameManager's
 * game-start event, and Warmup then waits out warmupTimer, measured from the game start time on
 * the server clock. After that, only on the game master, Warmup links each trigger to its
 * predecessor by name and runs one WaveSpawner coroutine per active trigger. Each trigger repeats
 * on its timer and starts a SpawnWave coroutine per wave, and SpawnLocalEntity routes each unit by
 * skin type to worker, chest or cached minion spawning. The static instance points to the most
 * recently awakened spawner.
 */
using System;
using System.Collections;
using System.Linq;
using Assets._Controllable.BasicEntity;
using Assets._Controller;
using Assets.game;
using JetBrains.Annotations;
using UnityEngine;

internal class EntitySpawner : MonoBehaviour, ITestable
{
    public delegate void WaveEvent();
    public event WaveEvent WaveSpawnCallback;
	public float warmupTimer = 30;

	private State state;
	private float warmupStarted;

	public float WarmUpTimeLeft {
		// Example: warmupTimer 30, warmup started at 100 and server time 112 gives 18; the result
		// is clamped so it never goes below 0.
		get { return Mathf.Max(warmupTimer + warmupStarted - NetworkManager.instance.ServerTimeInSeconds, 0); }
	}

	public State InState {
		get { return state; }
	}

	[Serializable]
    public class WaveTrigger
    {
        public string triggerName;
        public float timer = 30;
        public EntityWave[] waves;
        public int count;
        public bool infinite = true;
        public bool ignoreFirstTriggerTimer;
        public bool isActive = true;
        public string previousTriggerName;
        /// <summary>
        /// Resolved from previousTriggerName in Warmup; when it is set, this trigger waits until
        /// that one has completed count runs.
        /// </summary>
        public WaveTrigger previousTrigger;
        internal bool isRunning;
        /// <summary>
        /// Counts finished spawn cycles; WaveSpawner compares it with count, and any following
        /// trigger waits on it.
        /// </summary>
        internal int runCount;
    }

	internal enum State
	{
		Inactive,
		Warmup,
		Spawning
	}

	public WaveTrigger[] waveTriggers;
	private int numberOfUnitsSpawned;

	public static EntitySpawner instance;

	void Awake()
	{
		instance = this;
	}

	protected void OnDestroy()
	{
		if (GameManager.instance)
			GameManager.instance.onGameStartEvent -= StartSpawn;
		
		// Clears the static reference only if no other spawner has replaced it since.
		if (instance == this)
			instance = null;
	}

	public void Start()
	{
		GameManager.instance.onGameStartEvent += StartSpawn;
	}

	public void StartSpawn()
	{
		Debug.Log("Starting Entity Spawn counter.. 1.. 2.. 3.. GO!");

		StartCoroutine(Warmup());
	}

	private IEnumerator Warmup()
	{
		state = State.Warmup;
		// Uses the game start time rather than the current time, so a client that starts late
		// waits only the remaining part; with nothing left it goes straight on.
		warmupStarted = GameManager.instance.GameStartTime;

		var wait = warmupTimer - (NetworkManager.instance.ServerTimeInSeconds - warmupStarted);
		if (wait > 0)
			yield return new WaitForSeconds(wait);

		if (NetworkManager.IsGameMaster)
		{
			foreach (var trigger in waveTriggers)
			{
				if (!string.IsNullOrEmpty(trigger.previousTriggerName))
				{
					// SingleOrDefault gives null when no trigger has that name and throws when two
					// triggers share it.
					trigger.previousTrigger =
						waveTriggers.SingleOrDefault(waveTrigger => waveTrigger.triggerName == trigger.previousTriggerName);
				}

				if (trigger.isActive)
				{
					StartCoroutine(WaveSpawner(trigger));
				}
			}
		}

		// Set on every client, even though only the game master starts the spawning coroutines.
		state = State.Spawning;
	}

	public IEnumerator WaveSpawner(WaveTrigger trigger)
	{
		if (trigger.previousTrigger != null)
		{
			// An infinite predecessor never reaches its count, so waiting for it would never end.
			if (trigger.previousTrigger.infinite)
			{
				Debug.LogWarning("Previous trigger is infinite, trigger " + trigger.triggerName + " will never run!");
				yield break;
			}

			while (trigger.previousTrigger.runCount < trigger.previousTrigger.count)
				yield return null;
		}

		trigger.isRunning = true;

		while (true)
		{
			// With ignoreFirstTriggerTimer the first cycle spawns at once; later cycles always
			// wait the timer.
			if (!trigger.ignoreFirstTriggerTimer || trigger.runCount > 0)
				yield return new WaitForSeconds(trigger.timer);

			foreach (var childlist in trigger.waves)
			{
				// Each wave runs as its own coroutine, so all waves of this trigger spawn at the
				// same time rather than one after another.
				StartCoroutine(SpawnWave(childlist));
			}

			if (WaveSpawnCallback != null)
				WaveSpawnCallback();

			trigger.runCount++;
			// The check comes after the increment, so a finite trigger runs count times, and at
			// least once even with count 0.
			if (!trigger.infinite && trigger.runCount >= trigger.count)
				break;
		}
		trigger.isRunning = false;
	}

	public IEnumerator SpawnWave(EntityWave wave)
	{
		if (wave == null)
		{
			Debug.LogWarning("[SPAWNER] Missing wave detected!");
			yield break;
		}

		foreach (var entity in wave.entities)
		{
			// Each pass spawns one unit at every spawn point; for example, count 3 with 2 points
			// gives 6 units and three waits of entitySpawnInterval.
			for (var i = 0; i < entity.count; i++)
			{
				foreach (var spawn in entity.spawnPoints)
				{
					numberOfUnitsSpawned++;

					SpawnLocalEntity(entity.prefab, spawn);
				}

				if (entity.waitAfterSpawn)
					yield return new WaitForSeconds(wave.entitySpawnInterval);
			}
		}
	}

	private void SpawnLocalEntity(Entity prefab, EntityWave.SpawnPoint spawn)
	{
		if (prefab == null)
		{
			Debug.LogError("Null prefab in spawner " + spawn.point, spawn.point);
			return;
		}

		// Skin types not listed here are skipped without a message.
		switch (prefab.SkinType)
		{
			case SkinType.Worker:
				SpawnWorker(prefab, spawn);
				break;
			case SkinType.Chest:
				SpawnChest(prefab, spawn);
				break;
			case SkinType.MinionRangeWest:
			case SkinType.MinionRangeEast:
			case SkinType.MinionMeeleEast:
			case SkinType.MinionMeeleWest:
				MinionManager.instance.SpawnCachedMinion((Minion)prefab, spawn.point, prefab.awakeTeam, true, spawn.lane, spawn.waypoints);
				break;
		}
	}

	private void SpawnChest(Entity prefab, EntityWave.SpawnPoint spawn)
	{
		Chest chest = null;
		if (spawn.gameObject != null)
		{
			chest = spawn.gameObject.GetComponent<Chest>();
		}

		if (chest == null)
		{
			Debug.LogWarning("[SPAWNER] Chest not connected!");
			return;
		}

		// A chest is respawned only after more than 300 seconds have passed since its last state
		// change.
		if (Time.time - chest.LastStateChangeTime > 300f)
		{
			chest.Controller.Respawn(chest.SpawnPoint);
			// Each pass raises Exp just past the next-level threshold, until the chest reaches the
			// level that minions are requested at.
			while (chest.Lvl < MinionManager.instance.RequestedMinionLvl)
				chest.Controller.Entity.Exp = chest.NextLevelExp + 1;
		}
	}

	private void SpawnWorker(Entity prefab, EntityWave.SpawnPoint spawnPoint)
	{
		var workerNum =
			EntityManager.instance.GetEntitiesOfType(prefab.awakeTeam, EType.Worker)
			.Count(entity => entity.IsAlive);
		// At most 2 living workers per team; further spawns are skipped.
		if (workerNum >= 2)
			return;

		var worker = (Worker)Instantiate(prefab, spawnPoint.point.position, spawnPoint.point.rotation);
		// A scene object named _workers must exist to act as the parent.
		worker.transform.parent = GameObject.Find("_workers").transform;
		var workerGO = worker.gameObject;
		var controller = (IEntityController)workerGO.GetComponent(typeof(WorkerMasterController));

		worker.SpawnPoint = spawnPoint.point.position;
		// Workers are set up from InitDataManager's MinionMelee values.
		worker.Initialize(controller, InitDataManager.instance.MinionMelee, prefab.awakeTeam, 0);
		worker.Active = true;
		worker.workStation = spawnPoint.workplace;

		controller.Initialize();
	}

	/// <summary>
	/// Logs an error for each null wave in any trigger.
	/// </summary>
	public void TestMe()
	{
		foreach (var waveTrigger in waveTriggers)
		{
			foreach (EntityWave wave in waveTrigger.waves)
				if (wave == null)
				{
					Debug.LogError("Null EntityWave in WaveTrigger in EntitySpawner", transform);
				}
		}
	}
}
