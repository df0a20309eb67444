/*
 * Mirrors a conquest point's capture state on a client. Entity and Attacker both expose the same
 * conquest point component. Each property update applies the base attacker fields first, then
 * copies whichever capture fields the table carries onto the point.
 */
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Network.Codes;
using ExitGames.Client.Photon;

/// <summary>
/// Client copy of a conquest point: the attacker sync, and the capture state the point's sender
/// sends.
/// </summary>
internal class ConquestPointSlaveController : AttackerSlaveController {
    public override IEntityControllable Entity {
        get {
            return this.ConquestPoint;
        }
    }

    protected override IAttackerControllable Attacker {
        get {
            return this.ConquestPoint;
        }
    }

    protected IConquestPointControllable ConquestPoint { get; set; }

    /// <summary>
    /// The bare local component is used here, not wrapped in a sender as the master controller
    /// does, so setting these values does not send them on.
    /// </summary>
    public override void Initialize() {
        ConquestPoint = GetEntityComponent<ConquestPoint>();
        base.Initialize();
    }

    /// <summary>
    /// A key that is absent leaves that value unchanged. Team values arrive boxed as byte, so they
    /// are unboxed as byte before the cast to Team. Progress and time are unboxed as float.
    /// </summary>
    protected override Hashtable UpdateProperties(Hashtable hashtable, bool overdue) {
        hashtable = base.UpdateProperties(hashtable, overdue);
        if (hashtable.ContainsKey((byte)EntityProperty.CaptureProgress))
            ConquestPoint.CaptureProgress = (float)hashtable[(byte)EntityProperty.CaptureProgress];
        if (hashtable.ContainsKey((byte)EntityProperty.CurrentTeamColor))
            ConquestPoint.CurrentTeamColor = (Team)(byte)hashtable[(byte)EntityProperty.CurrentTeamColor];
        if (hashtable.ContainsKey((byte)EntityProperty.CapturingTeam))
            ConquestPoint.CapturingTeam = (Team)(byte)hashtable[(byte)EntityProperty.CapturingTeam];
        if (hashtable.ContainsKey((byte)EntityProperty.LastCaptureTeam))
            ConquestPoint.LastCaptureTeam = (Team)(byte)hashtable[(byte)EntityProperty.LastCaptureTeam];
        if (hashtable.ContainsKey((byte)EntityProperty.LastCaptureTime))
            ConquestPoint.LastCaptureTime = (float)hashtable[(byte)EntityProperty.LastCaptureTime];
        return hashtable;
    }
}
