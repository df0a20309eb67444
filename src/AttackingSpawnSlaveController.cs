/*
 * Mirrors an attacking spawn on a client that follows server state. Initialize caches the
 * AttackingSpawn component as Spawn. PlayAction takes over the first skill action and hands every
 * other action to the base class. UpdateProperties lets the base class apply the shared properties
 * first, then copies the spawn's commands, owner and look-at position. Attacker looks the
 * component up again on each access instead of reading Spawn.
 */
using Assets._Controllable.BasicEntity;
using ExitGames.Client.Photon;
using UnityEngine;

class AttackingSpawnSlaveController : AttackerSlaveController {
    public AttackingSpawnSlaveController() {
    }

    public override IEntityControllable Entity {
        get {
            return Spawn;
        }
    }

    protected override IAttackerControllable Attacker {
        get {
            return GetEntityComponent<AttackingSpawn>();
        }
    }

    protected ISpawnControllable Spawn { get; set; }

    public override void Initialize() {
        // Spawn is assigned before base.Initialize runs, so Entity already returns the component
        // while the base class sets itself up.
        Spawn = GetEntityComponent<AttackingSpawn>();
        base.Initialize();
    }

    protected override Hashtable PlayAction(Hashtable hashtable) {
        if (hashtable.Contains((byte)Action.KEY)) {
            // SKILL1 is handled entirely here and returns without calling base.PlayAction. The
            // spawn is made visible to enemies and its fog-of-war component is refreshed before
            // the skill fires.
            if ((byte)hashtable[(byte)Action.KEY] == (byte)Action.SKILL1) {
                Spawn.IsVisibleForEnemies = true;
                Spawn.Cast<Entity>().EntityVisual.UpdateFowComponent(true);
                Spawn.Cast<AttackingSpawn>().UseSkill();
                return hashtable;
            }
        }

        return base.PlayAction(hashtable);
    }

    protected override Hashtable UpdateProperties(Hashtable hashtable, bool overdue) {
        hashtable = base.UpdateProperties(hashtable, overdue);

        if (hashtable.ContainsKey((byte)Property.COMMANDS)) {
            Spawn.Commands = (string[])hashtable[(byte)Property.COMMANDS];
        }

        if (hashtable.ContainsKey((byte)Property.SPAWN_OWNER)) {
            int ownerId = (int)hashtable[(byte)Property.SPAWN_OWNER];
            // An owner id of -1 clears SpawnOwner; any other id is resolved through EntityManager.
            Spawn.SpawnOwner = ownerId == -1 ? null : EntityManager.instance.GetEntity(ownerId);
        }

        if (hashtable.ContainsKey((byte)Property.LOOK_AT_POSITION)) {
            Spawn.LookAtPosition = (Vector3)hashtable[(byte)Property.LOOK_AT_POSITION];
        }

        return hashtable;
    }
}
