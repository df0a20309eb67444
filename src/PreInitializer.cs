using System;
using System.Linq;
using Assets._Controllable.BasicEntity;
using Assets._Controllable.HealingTower;
using Assets._Controllable.Tower;
using Assets._Controller;
using UnityEngine;

/// <summary>
/// Lives on a map scene and reports when the scene's objects are initialized: at this object's
/// first Update, after every object of the scene has run its Start, it initializes the map's own
/// entities (towers, bases, conquest points, ...) from the init data, then reports. A handler
/// added after that is called at once.
/// </summary>
public class PreInitializer : MonoBehaviour
{
    /// <summary>
    /// Ids of the map's entities start here, above the heroes' and below the minions'.
    /// </summary>
    public const int FirstMapEntityId = 1000;

    public static PreInitializer instance;

    private Action onAllInitialized;
    private bool allInitialized;

    public event Action OnAllInitialized
    {
        add
        {
            if (allInitialized)
            {
                if (value != null)
                    value();
                return;
            }
            onAllInitialized += value;
        }
        remove { onAllInitialized -= value; }
    }

    private void Awake()
    {
        instance = this;
    }

    private void Update()
    {
        if (allInitialized)
            return;
        InitializeMapEntities();
        allInitialized = true;
        Action handlers = onAllInitialized;
        onAllInitialized = null;
        if (handlers != null)
            handlers();
    }

    /// <summary>
    /// Each entity of the scene gets its values and its team, and the controller of this peer: the
    /// master one on the game master, where the entity has one, else the slave one. The scene is
    /// built alike on every peer, so the ids agree.
    /// </summary>
    private void InitializeMapEntities()
    {
        int id = FirstMapEntityId;
        foreach (Entity entity in FindObjectsOfType<Entity>())
        {
            EntityInitValues values = InitValuesOf(entity);
            if (entity.Inited || values == null)
                continue;
            IEntityController controller = NetworkManager.IsGameMaster ? entity.GetComponentInChildren<EntityMasterController>() : null;
            if (controller == null)
                controller = entity.GetComponentInChildren<EntitySlaveController>();
            entity.SpawnPoint = entity.Position;
            entity.Initialize(controller, values, entity.awakeTeam, id++);
            controller.Initialize();
        }
    }

    private static EntityInitValues InitValuesOf(Entity entity)
    {
        InitDataManager data = InitDataManager.instance;
        if (entity is Tower)
            return data.Towers[((Tower)entity).towerInitId];
        if (entity is HealingTower)
            return data.HealingTower;
        if (entity is ConquestPoint)
            return data.ConquestPoint;
        if (entity is Assets._Controllable.Base.Base)
            return data.BaseBuilding;
        if (entity is Chest)
            return data.Chest;
        if (entity is VendorEntity || entity is ChestVendor)
            return data.Vendor;
        if (entity is Siege)
            return data.Siege;
        if (entity is Commander)
            return entity.awakeTeam == Assets._Client.Team.East ? data.CommanderEast : data.CommanderWest;
        if (entity is BridgeSupport)
            return ((BridgeSupport)entity).initData;
        if (entity is Monster)
        {
            QQMonsterInitValues own = entity.GetComponent<QQMonsterInitValues>();
            if (own != null)
                return own.InitValues;
            return data.Monsters.FirstOrDefault(monster => monster.entityName == ((Monster)entity).baseName);
        }
        if (entity is EntityActivator)
            return data.EntityActivators.FirstOrDefault(activator => activator.entityName == ((EntityActivator)entity).baseName);
        return null;
    }

    private void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
}
