/*
 * Mirrors a moving spawn. The mover base class handles path and movement, and UpdateProperties
 * adds the spawn's commands, owner and look-at position. Spawn is cached in Initialize, while
 * Attacker and Mover look up the MovingSpawn component on every access, so base.Initialize can use
 * Mover without depending on that cache.
 */
using Assets._Common;
using Assets._Controllable.BasicEntity;
using ExitGames.Client.Photon;
using UnityEngine;

class MovingSpawnSlaveController : MoverSlaveController {
    public MovingSpawnSlaveController() {
    }

    public override IEntityControllable Entity {
        get {
            return Spawn;
        }
    }

    protected override IAttackerControllable Attacker {
        get {
            return this.GetEntityComponent<MovingSpawn>();
        }
    }

    protected override IMoverControllable Mover {
        get {
            return this.GetEntityComponent<MovingSpawn>();
        }
    }

    protected ISpawnControllable Spawn { get; set; }

    public override void Initialize() {
        // Spawn is set before base.Initialize, so Entity is already valid during base setup.
        Spawn = GetEntityComponent<MovingSpawn>();
        base.Initialize();
    }

    protected override Hashtable PlayAction(Hashtable hashtable) {
        return base.PlayAction(hashtable);
    }

    protected override Hashtable UpdateProperties(Hashtable hashtable, bool overdue) {
        hashtable = base.UpdateProperties(hashtable, overdue);

        if (hashtable.ContainsKey((byte)Property.COMMANDS)) {
            Spawn.Commands = (string[])hashtable[(byte)Property.COMMANDS];
        }

        if (hashtable.ContainsKey((byte)Property.SPAWN_OWNER)) {
            int ownerId = (int)hashtable[(byte)Property.SPAWN_OWNER];
            // An owner id of -1 clears SpawnOwner; any other id is looked up through
            // EntityManager.
            Spawn.SpawnOwner = ownerId == -1 ? null : EntityManager.instance.GetEntity(ownerId);
        }

        if (hashtable.ContainsKey((byte)Property.LOOK_AT_POSITION)) {
            Spawn.LookAtPosition = (Vector3)hashtable[(byte)Property.LOOK_AT_POSITION];
        }

        return hashtable;
    }
}
