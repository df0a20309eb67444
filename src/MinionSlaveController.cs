/*
 * Mirrors a minion on a client. Initialize caches the Minion component, UpdateProperties adds lane
 * and current waypoint to the mover properties, and Update returns a dead minion's entity to the
 * pool after its hiding time.
 */
using Assets._Controllable.BasicEntity;
using Assets._Controllable.Minion;
using Assets._Debug;
using Assets._Maps;
using ExitGames.Client.Photon;
using UnityEngine;

internal class MinionSlaveController : MoverSlaveController {
    public MinionSlaveController() {
    }

    protected IMinionControllable Minion { get; set; }

    public override IEntityControllable Entity {
        get {
            return this.Minion;
        }
    }

    protected override IAttackerControllable Attacker {
        get {
            return this.Minion;
        }
    }

    protected override IMoverControllable Mover {
        get {
            return this.Minion;
        }
    }

    public override void Initialize() {
        this.Minion = GetEntityComponent<Minion>();
        
        base.Initialize();
    }

    /// <summary>
    /// A dead minion's copy goes back to its pool once its body has been hidden, as on the master.
    /// </summary>
    protected override void Update() {
        // For example, with a last state change at 10 s and deadHidingEnd of 3, the minion goes
        // back to the pool on the first frame after 13 s. The return skips base.Update for that
        // frame.
        if (isInitialized && this.Minion != null && this.Minion.State == EntityState.Dead && Time.time - this.Minion.LastStateChangeTime > this.Minion.LocalEntity.deadHidingEnd) {
            PersistentSingleton<PoolForEnTities>.instance.PutBack(this.Minion.LocalEntity);
            return;
        }
        base.Update();
    }

    public override void Respawn(Vector3 pos) {
        base.Respawn(pos);
    }

    protected override Hashtable UpdateProperties(Hashtable hashtable, bool overdue) {
        hashtable = base.UpdateProperties(hashtable, overdue);

        if (hashtable.ContainsKey((byte)Property.LANE)) {
            // The lane arrives as a boxed byte, so it is unboxed as byte first and then converted
            // to Lane.
            this.Minion.MinionLane = (Lane)(byte)hashtable[(byte)Property.LANE];
        }
        
        if (hashtable.ContainsKey((byte)Property.CURRENT_WAYPOINT)) {
            this.Minion.CurrentWaypoint = (Vector3)hashtable[(byte)Property.CURRENT_WAYPOINT];
        }

        return hashtable;
    }
}
