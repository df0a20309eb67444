/*
 * Mirrors a spawn that neither attacks nor moves, so it derives from the plain entity slave
 * controller. Initialize caches the SimpleSpawn component, which Entity returns. UpdateProperties
 * applies commands, owner and look-at position after the base entity properties; an owner id of -1
 * clears the owner.
 */
using Assets._Controllable.BasicEntity;
using ExitGames.Client.Photon;
using UnityEngine;

class SimpleSpawnSlaveController : EntitySlaveController {
    public SimpleSpawnSlaveController() {
    }

    public override IEntityControllable Entity {
        get {
            return Spawn;
        }
    }

    protected ISpawnControllable Spawn { get; set; }

    public override void Initialize() {
        // Assigned before base.Initialize, so Entity is non-null while the base class sets up.
        Spawn = GetEntityComponent<SimpleSpawn>();

        base.Initialize();
    }

    protected override Hashtable UpdateProperties(Hashtable hashtable, bool overdue) {
        hashtable = base.UpdateProperties(hashtable, overdue);

        if (hashtable.ContainsKey((byte)Property.COMMANDS)) {
            Spawn.Commands = (string[])hashtable[(byte)Property.COMMANDS];
        }

        if (hashtable.ContainsKey((byte)Property.SPAWN_OWNER)) {
            int ownerId = (int)hashtable[(byte)Property.SPAWN_OWNER];
            Spawn.SpawnOwner = ownerId == -1 ? null : EntityManager.instance.GetEntity(ownerId);
        }

        if (hashtable.ContainsKey((byte)Property.LOOK_AT_POSITION)) {
            Spawn.LookAtPosition = (Vector3)hashtable[(byte)Property.LOOK_AT_POSITION];
        }

        return hashtable;
    }
}
