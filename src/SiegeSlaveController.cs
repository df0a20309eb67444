/*
 * Mirrors a siege unit. PlayAction logs every incoming action. A SKILL1 action that carries a
 * POSITION casts the siege skill at that point and returns without calling the base. A SKILL1
 * without a position, and every other action, goes to base.PlayAction.
 */
using Assets._Controllable.BasicEntity;
using Assets._Network;
using ExitGames.Client.Photon;
using UnityEngine;

internal class SiegeSlaveController : AttackerSlaveController {
    public SiegeSlaveController() {
    }

    protected ISiegeControllable Siege { get; set; }

    public override IEntityControllable Entity {
        get {
            return this.Siege;
        }
    }

    protected override IAttackerControllable Attacker {
        get {
            return this.Siege;
        }
    }

    public override void Initialize() {
        this.Siege = GetEntityComponent<Siege>();
        base.Initialize();
    }

    protected override Hashtable PlayAction(Hashtable hashtable) {
        Debug.Log("Siege Action: " + SyncTools.FormatAction(hashtable));
        if (hashtable.Contains((byte)Action.KEY)) {
            if ((byte)hashtable[(byte)Action.KEY] == (byte)Action.SKILL1) {
                if (hashtable.ContainsKey((byte)Property.POSITION)) {
                    Debug.Log("Siege Skill Cast!");
                    Vector3 position = (Vector3)hashtable[(byte)Property.POSITION];
                    // The target point is taken directly from the action's POSITION entry.
                    this.Siege.UseSkill(position);

                    return hashtable;
                }
            }
        }

        return base.PlayAction(hashtable);
    }
}
