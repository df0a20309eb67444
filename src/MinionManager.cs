using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Controller;
using Assets._Controller.Minion;
using Assets._Maps;
using Assets._Pathfinding;
using UnityEngine;

/// <summary>
/// Spawns the lane minions from the entity pool and sets the level they come at, which rises
/// with the time played.
/// </summary>
public class MinionManager : Singleton<MinionManager>
{
	/// <summary>
	/// Seconds of play for each minion level.
	/// </summary>
	public float levelUpInterval = 120f;
	public int maxMinionLvl = 18;

	/// <summary>
	/// Ids of minions start here, above the heroes' and the map's own entities.
	/// </summary>
	public int firstMinionId = 100000;

	private int nextMinionId;
	private float startTime;

	protected override void Awake()
	{
		base.Awake();
		nextMinionId = firstMinionId;
		startTime = Time.time;
	}

	/// <summary>
	/// 1 at the start, one more for every levelUpInterval seconds, up to maxMinionLvl.
	/// </summary>
	public int RequestedMinionLvl
	{
		get { return Mathf.Clamp(1 + (int)((Time.time - startTime) / levelUpInterval), 1, maxMinionLvl); }
	}

	/// <summary>
	/// Takes a minion from the pool and sends it along the lane's waypoints.
	/// </summary>
	public Minion SpawnCachedMinion(Minion prefab, Transform point, Team team, bool isMaster, Lane lane, Waypoints waypoints, int id = -1)
	{
		Minion minion = (Minion)PersistentSingleton<PoolForEnTities>.instance.TakeOne(prefab);
		minion.transform.position = point.position;
		minion.transform.rotation = point.rotation;
		minion.SpawnPoint = point.position;
		minion.Active = true;

		IEntityController controller = isMaster ?
			(IEntityController)minion.GetComponentInChildren<MinionMasterController>() :
			minion.GetComponentInChildren<MinionSlaveController>();
		if (controller == null && isMaster)
			controller = minion.gameObject.AddComponent<MinionMasterController>();

		bool ranged = prefab.SkinType == SkinType.MinionRangeWest || prefab.SkinType == SkinType.MinionRangeEast;
		EntityInitValues initValues = ranged ? InitDataManager.instance.MinionRange : InitDataManager.instance.MinionMelee;

		minion.Initialize(controller, initValues, team, id < 0 ? nextMinionId++ : id);
		minion.MinionLane = lane;

		MinionMasterController master = controller as MinionMasterController;
		if (master != null)
			master.SetWaypoints(waypoints);

		controller.Initialize();
		if (isMaster && NetworkManager.instance.isMultiplayer)
			NetworkManager.instance.SendSpawnMinion(new ExitGames.Client.Photon.Hashtable
			{
				{ (byte)0, prefab.name }, { (byte)1, point.position }, { (byte)2, point.rotation }, { (byte)3, (byte)team }, { (byte)4, (byte)lane }, { (byte)5, minion.Id }
			});

		while (minion.Lvl < RequestedMinionLvl)
		{
			int before = minion.Lvl;
			minion.Exp = minion.NextLevelExp + 1;
			if (minion.Lvl == before)
				break;
		}
		return minion;
	}

	/// <summary>
	/// On the other peers, the copy of a minion the game master spawned (see SendSpawnMinion): the
	/// same prefab, place, team, lane and id, driven by its slave controller.
	/// </summary>
	public Minion SpawnRemoteMinion(ExitGames.Client.Photon.Hashtable data)
	{
		GameObject prefab = (GameObject)Resources.Load((string)data[(byte)0]);
		Transform point = new GameObject("MinionSpawnPoint").transform;
		point.position = (Vector3)data[(byte)1];
		point.rotation = (Quaternion)data[(byte)2];
		Minion minion = SpawnCachedMinion(prefab.GetComponent<Minion>(), point, (Team)(byte)data[(byte)3], false, (Lane)(byte)data[(byte)4], null, (int)data[(byte)5]);
		Destroy(point.gameObject);
		return minion;
	}
}
