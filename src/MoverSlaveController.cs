/*
 * Base class for slave controllers of moving entities. It keeps a time-ordered queue of server
 * positions, shared with a NetworkEntityPath component that reads it. It copies movement
 * properties (target, joystick direction, slide, bind, fly) onto the mover, and each update
 * decides whether the path may move. Subclasses supply Mover and must assign their component
 * before calling base.Initialize. Initialize must also run before any queue or property update,
 * because the queue and the path are created there. UpdateFly and UpdateSlide compute flying and
 * sliding positions from server time.
 */
using Assets._Controllable.BasicEntity;
using Assets._Debug;
using Assets._Manager;
using Assets._Maps;
using Assets._Network;
using System.Collections.Generic;
using UnityEngine;

internal abstract class MoverSlaveController : AttackerSlaveController {
    /// <summary>
    /// Entries are (server time, position), kept in ascending time with no repeated times. The same
    /// list instance is handed to entityPath, so inserts here are visible to it.
    /// </summary>
    private LinkedList<KeyValuePair<int, Vector3>> positionQueue;
    protected abstract IMoverControllable Mover { get; }
    private NetworkEntityPath entityPath;
    private Vector3 lastMoverPosOnSlide;

    protected MoverSlaveController() {
    }

    public override void Initialize() {
        positionQueue = new LinkedList<KeyValuePair<int, Vector3>>();
        // Reuses an existing NetworkEntityPath or adds one. It is initialized with Mover, which
        // therefore has to be set already.
        entityPath = GetEntityComponent<NetworkEntityPath>() ?? gameObject.AddComponent<NetworkEntityPath>();
        entityPath.Initialize(Mover, positionQueue);
        base.Initialize();
    }

    public override void Respawn(Vector3 pos) {
        // Clears the move target, predicted path and path progress before the base respawn, so no
        // old route carries over.
        Mover.MoveTargetPosition = pos;
        Mover.PredictedPath = null;
        entityPath.Reset();

        base.Respawn(pos);
    }

    public override void UpdateQueues(ExitGames.Client.Photon.Hashtable hashtable, bool containsAllEntities = false) {
        if (hashtable.ContainsKey((byte)Property.PREDICTED_PATH)) {
            Mover.PredictedPath = (Vector3[])hashtable[(byte)Property.PREDICTED_PATH];
            // A new predicted path restarts waypoint following from its first point.
            entityPath.currentWaypointIndex = 0;
        }

        // A plain POSITION is queued and then removed from the hashtable, so the base class never
        // sees it. When POSITION_TELEPORT_END is present it takes priority: the path state is
        // reset, the end position is queued, and POSITION is left in the hashtable.
        if (hashtable.ContainsKey((byte)Property.POSITION) && !hashtable.ContainsKey((byte)Property.POSITION_TELEPORT_END)) {
            int time = (int)hashtable[(byte)Property.SERVER_TIME];
            Vector3 position = (Vector3)hashtable[(byte)Property.POSITION];
            InsertPositionIntoQueue(time, position);

            hashtable.Remove((byte)Property.POSITION);
        } else if (hashtable.ContainsKey((byte)Property.POSITION_TELEPORT_END)) {
            entityPath.Reset();
            int time = (int)hashtable[(byte)Property.SERVER_TIME];
            Vector3 position = (Vector3)hashtable[(byte)Property.POSITION_TELEPORT_END];
            InsertPositionIntoQueue(time, position);
        }

        base.UpdateQueues(hashtable, containsAllEntities);
    }

    private void InsertPositionIntoQueue(int time, Vector3 position) {
        // Fast path: a time newer than the last entry, or an empty queue, is simply appended.
        if (positionQueue.Count == 0 || positionQueue.Last.Value.Key < time) {
            if (PlayerManager.instance.LocalHero != null && Mover.Id == PlayerManager.instance.LocalHero.Id && DebugManager.options[DebugOption.pathlog]) {
                DebugManager.Log("InsertPositionIntoQueue, time: " + time + ", position: " + position);
            }

            this.positionQueue.AddLast(new KeyValuePair<int, Vector3>(time, position));
        } else {
            // Walks back to the first node whose predecessor is not later than time. For times 10,
            // 20, 30, inserting 15 stops at 20 and goes before it, giving 10, 15, 20, 30.
            // Inserting 20 or 30 matches an existing time and is dropped. A time earlier than all
            // others reaches the head and goes first.
            LinkedListNode<KeyValuePair<int, Vector3>> current = this.positionQueue.Last;

            while (current.Previous != null && current.Previous.Value.Key > time) {
                current = current.Previous;
            }

            if (current.Value.Key != time && (current.Previous == null || current.Previous.Value.Key != time)) {
                if (PlayerManager.instance.LocalHero != null && Mover.Id == PlayerManager.instance.LocalHero.Id && DebugManager.options[DebugOption.pathlog]) {
                    DebugManager.Log("InsertPositionIntoQueue (out of order), time: " + time + ", position: " + position);
                }

                this.positionQueue.AddBefore(current, new KeyValuePair<int, Vector3>(time, position));
            }
        }
    }

    protected override ExitGames.Client.Photon.Hashtable UpdateProperties(ExitGames.Client.Photon.Hashtable hashtable, bool overdue) {
        hashtable = base.UpdateProperties(hashtable, overdue);

        if (hashtable.ContainsKey((byte)Property.MOVE_TARGET_POSITION)) {
            this.Mover.MoveTargetPosition = (Vector3)hashtable[(byte)Property.MOVE_TARGET_POSITION];
        }

        if (hashtable.ContainsKey((byte)Property.DIRECTION_OF_JOY)) {
            this.Mover.DirectionOfJoy = (Vector3)hashtable[(byte)Property.DIRECTION_OF_JOY];
        }

        if (hashtable.ContainsKey((byte)Property.SLIDE_POSITION)) {
            this.Mover.SlidePosition = (Vector3)hashtable[(byte)Property.SLIDE_POSITION];
        }

        if (hashtable.ContainsKey((byte)Property.SLIDE_VELOCITY)) {
            this.Mover.SlideV = (Vector3)hashtable[(byte)Property.SLIDE_VELOCITY];
        }

        if (hashtable.ContainsKey((byte)Property.SLIDE_MAX_TIME)) {
            this.Mover.MaxSlideTime = (float)hashtable[(byte)Property.SLIDE_MAX_TIME];
        }

        if (hashtable.ContainsKey((byte)Property.SLIDE_TIME)) {
            this.Mover.TimeToStopSlide = (float)hashtable[(byte)Property.SLIDE_TIME];

            // -1 means no active timer. Any other value is shifted by the network lag; for
            // example, 12.0 with 0.15 s lag becomes 12.15. The bind and fly timers below follow
            // the same rule.
            if (Mover.TimeToStopSlide != -1) {
                Mover.TimeToStopSlide += NetworkManager.TimeLagInSeconds;
            }
        }

        if (hashtable.ContainsKey((byte)Property.TIE_POSITION)) {
            this.Mover.BindPosition = (Vector3)hashtable[(byte)Property.TIE_POSITION];
        }

        if (hashtable.ContainsKey((byte)Property.TIE_TIME)) {
            this.Mover.TimeToStopBind = (float)hashtable[(byte)Property.TIE_TIME];

            if (Mover.TimeToStopBind != -1) {
                Mover.TimeToStopBind += NetworkManager.TimeLagInSeconds;
            }
        }

        if (hashtable.ContainsKey((byte)Property.TIME_TO_FLY)) {
            this.Mover.TimeToStopFly = (float)hashtable[(byte)Property.TIME_TO_FLY];

            if (Mover.TimeToStopFly != -1) {
                Mover.TimeToStopFly += NetworkManager.TimeLagInSeconds;
            }
        }

        if (hashtable.ContainsKey((byte)Property.FLY_START_TIME)) {
            this.Mover.FlyStartTime = (float)hashtable[(byte)Property.FLY_START_TIME];

            if (Mover.FlyStartTime != -1) {
                Mover.FlyStartTime += NetworkManager.TimeLagInSeconds;
            }
        }

        if (hashtable.ContainsKey((byte)Property.FLY_OFFSET)) {
            this.Mover.FlyOffset = (float)hashtable[(byte)Property.FLY_OFFSET];
        }

        return hashtable;
    }

    public void UpdatePosition(Vector3 position, int time) {
        if (!isInitialized) return;
    }

    public override void UpdateController() {
        // The path may move while the mover runs, or while it casts a run-castable skill started
        // from running, and it is not stunned, snared or world-banned. Since && binds tighter than
        // ||, IsForcedToMove allows movement regardless of all of these.
        this.entityPath.CanMove = ((this.Mover.State == EntityState.Run) || (this.Mover.State == EntityState.Cast && this.Mover.LastCastedSkill != null && this.Mover.LastCastedSkill.CanBeCastedInRun && this.Mover.LastState == EntityState.Run)) && (!this.Mover.IsStunned && !this.Mover.IsSnared && !this.Mover.IsWorldBaned) || this.Mover.IsForcedToMove;

        base.UpdateController();
    }
    protected void UpdateFly() {
        // A TimeToStopFly of -1 means the mover is not flying, and its height is left untouched.
        if (this.Mover.TimeToStopFly == -1f) {
            return;
        }

        // After the flight ends, y snaps to the terrain. During the flight, height is terrain plus
        // FlyOffset × |sin(180° × elapsed / duration)|. For start 10 and end 12, time 11 gives the
        // full offset, while times 10 and 12 give none.
        if (this.Mover.TimeToStopFly < NetworkManager.instance.ServerTimeInSeconds) {
            this.Mover.Position = new Vector3(this.Mover.Position.x, HeightMap.GetHeight(this.Mover.Position), this.Mover.Position.z);
        } else {
            this.Mover.Position = new Vector3(this.Mover.Position.x, HeightMap.GetHeight(this.Mover.Position) + this.Mover.FlyOffset * Mathf.Abs(Mathf.Sin((((NetworkManager.instance.ServerTimeInSeconds - this.Mover.FlyStartTime) * 180f) / (this.Mover.TimeToStopFly - this.Mover.FlyStartTime)) * (Mathf.Deg2Rad))), this.Mover.Position.z);
        }
    }

    protected void UpdateSlide() {
        float serverTimeInSeconds = NetworkManager.instance.ServerTimeInSeconds;
        // Nothing happens without an active slide, after it expires, while server time is still 0,
        // or when MaxSlideTime is too small to divide by.
        if (this.Mover.TimeToStopSlide == -1 || this.Mover.TimeToStopSlide < serverTimeInSeconds || serverTimeInSeconds == 0 || this.Mover.MaxSlideTime < 0.0001f) {
            return;
        }
        // Per-frame step is SlideV × deltaTime / MaxSlideTime. A SlideV of length 6, MaxSlideTime
        // 0.5 and deltaTime 0.02 moves 0.24 units.
        Vector3 newPosVectorShifted = ((this.Mover.SlideV * Time.deltaTime) / (this.Mover.MaxSlideTime));
        float resultingPosOffset = newPosVectorShifted.magnitude;
        this.Mover.SlideRangeLeft = (this.Mover.SlidePosition - this.Mover.Position).magnitude;
        if (this.Mover.SlideRangeLeft < 0) {
            newPosVectorShifted = newPosVectorShifted.normalized * (resultingPosOffset + this.Mover.SlideRangeLeft);
        }
        Vector3 slideTargetPosition = this.Mover.Position + newPosVectorShifted;
        Vector3 nearestNodePosition = AstarPath.active.GetNearest(slideTargetPosition).clampedPosition;
        // Targets more than 0.1 units (squared 0.01) from the nearest pathfinding node are pulled
        // onto that node.
        if ((slideTargetPosition - nearestNodePosition).sqrMagnitude > 0.01f) {
            slideTargetPosition = nearestNodePosition; //HACK to prevent holes 
        }
        // The height follows the terrain but never drops more than 2 units below the current y in
        // one step. A flying mover keeps its current y instead.
        slideTargetPosition.y = Mathf.Max(HeightMap.GetHeight(slideTargetPosition), this.Mover.Position.y - 2f);
        if (this.Mover.IsFlying) {
            slideTargetPosition.y = this.Mover.Position.y;
        }
        Vector3 deltaPos = slideTargetPosition - this.Mover.Position;
        // Rotation uses only the horizontal part of the step.
        deltaPos.y = 0;
        ((Mover)this.Mover.LocalEntity).RotateTowardsNow(deltaPos);
        Mover.Position = slideTargetPosition;
        // The move target is set to the new position, so it follows the slide instead of pointing
        // elsewhere.
        Mover.MoveTargetPosition = Mover.Position;
    }

    public Vector3 TargetPosition {
        get {
            // Returns the attack target's position while there is one, otherwise the move target.
            if (Mover.AttackTarget == null) {
                return Mover.MoveTargetPosition;
            } else {
                return Mover.AttackTarget.Position;
            }
        }
    }

    /// <summary>
    /// Slide, bind and fly requests are forwarded to the mover's own handlers.
    /// </summary>
    public override void SlideToPosition(Vector3 pos, float slideTime = 0.5f) {
        Mover.OnSlideToPosition(pos, slideTime);
    }

    public override void BindToPos(Vector3 pos, float range, float slideSpeed, float time) {
        Mover.OnBindToPos(pos, range, slideSpeed, time);
    }

    public override void FlyOverGround(float yOffset, float time) {
        Mover.OnFlyOverGround(yOffset, time);
    }

    public void OnDrawGizmos() {
    }
}
