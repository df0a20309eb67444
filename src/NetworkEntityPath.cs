/*
 * Moves a networked entity from a queue of time-stamped samples, each pairing a server time in
 * milliseconds with a position. Initialize takes the mover, which also serves as attacker, and the
 * queue. Each frame, Update calls UpdatePositionInterpolated, applies any position it returns, and
 * turns the entity toward targetDirection. Positions are interpolated between samples at a render
 * time that lags server time. When samples run out, the entity is extrapolated along
 * mover.PredictedPath for a short window through CalculateVelocity and CalculateTargetPoint, and
 * the buffer state is reported for the local hero.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Manager;
using Assets._Network.Tools;
using Assets._Debug;


public class NetworkEntityPath : Assets._Network.BaseEntityPath
{
    #region fields

    private const float endReachedDistance = 0.1f;

    private bool isInitialized = false;
    private Vector3 dir;

    private Vector3 targetPoint;

    /// <summary>
    /// Oldest sample first; UpdatePositionInterpolated removes outdated entries from the front and
    /// reads the newest from the back.
    /// </summary>
    private LinkedList<KeyValuePair<int, Vector3>> positionQueue;
    /// <summary>
    /// Set once extrapolation gives up, and it blocks further extrapolation until a sample ahead of
    /// the render time clears it.
    /// </summary>
    private bool bufferEnded;
    #endregion
    #region functions

    public void Initialize(Assets._Controllable.BasicEntity.IMoverControllable controller,
        LinkedList<KeyValuePair<int, Vector3>> queue)
    {

        this.mover = controller;
        // The one controller is assigned to both fields, so TargetPosition also reads its attack
        // target.
        this.attacker = controller;

        positionQueue = queue;

        if (mover == null || attacker == null)
        {
            Debug.LogWarning("Mover or Attacker is null!");
        }
        // Update does no work until this flag is set.
        isInitialized = true;
        OnEnable();
    }



    // Use this for initialization

    void Start()
    {

    }

    /** Called when the script is enabled. */
    void OnEnable()
    {
        if (isInitialized)
        {

        }
    }



    public void Update()
    {

        if (isInitialized == false || mover.Active == false)
        {

            return;
        }

        var pos = UpdatePositionInterpolated(mover.Position);
        if (pos.HasValue)
        {
            mover.Position = pos.Value;

        }

        if (CanMove == false)
        {
            return;
        }

        if (DebugManager.options[DebugOption.avoid])
        {
        }


        // The zero check keeps LookRotation from receiving a zero vector.
        if (targetDirection != Vector3.zero)
        {
            targetDirection.y = mover.Position.y;
            RotateTowardsSmooth(targetDirection);
        }
    }

    /// <summary>
    /// Also clears the queue object passed to Initialize, which the caller holds as well.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        positionQueue.Clear();
    }

    public Vector3? UpdatePositionInterpolated(Vector3 position)
    {
        if (positionQueue.Count == 0)
        {
            return null;
        }

        // Render time runs behind server time by the interpolation lag, so that a later sample
        // usually already exists to interpolate toward.
        var timeNow = NetworkManager.instance.ServerTimeInMilliSeconds - NetworkManager.InterpolationTimeLagInMilliseconds;

        // Drops the head while the second entry is older than the render time. First then becomes
        // the latest sample before that time when one exists, and Next, if any, is at or after it.
        while (positionQueue.First.Next != null && positionQueue.First.Next.Value.Key < timeNow)
        {
            positionQueue.RemoveFirst();
        }


        var futureTime = positionQueue.Last.Value.Key;
        Vector3 newestPosition = positionQueue.Last.Value.Value;

        // Interpolates only while the entity may move or its newest sample lies within 0.3 squared
        // units of TargetPosition.
        if (CanMove || IsTargetAlmostReached(newestPosition))
        {
            if (futureTime > timeNow)
            {
                bufferEnded = false;

                // buffer code
                if (PlayerManager.instance.LocalHero != null && mover.Id == PlayerManager.instance.LocalHero.Id)
                {
                    NetworkManager.connectionQuality.Buffer = BufferState.Good;
                }

                var currentPontAndTime = positionQueue.First.Value;
                var nextPontAndTime = 
                    positionQueue.First.Next != null ? positionQueue.First.Next.Value : currentPontAndTime;
                 
                var nextMov = nextPontAndTime.Value;
                int futureTimeNext = nextPontAndTime.Key;

                int curTime =  currentPontAndTime.Key;
                Vector3 curMove = currentPontAndTime.Value;

                // Example: samples at 1000 ms (0,0,0) and 1100 ms (1,0,0) with render time 1050
                // give t = 0.5 and position (0.5,0,0). With no second sample, timeDelta is 0 and t
                // stays 0.
                double timeDelta = futureTimeNext - curTime;
                float t = 0;
                if (timeDelta > 0.0001)
                    t = (timeNow - curTime) / (float)timeDelta;


                var lerpPosition = Vector3.Lerp(curMove, nextMov, t);
                targetDirection = nextMov - curMove;

                var delta = lerpPosition - this.mover.Position;
                var distance = delta.magnitude;
                // Beyond VisibilityRange, the entity jumps straight to the point instead of easing
                // toward it.
                if (distance > mover.VisibilityRange)
                    return lerpPosition;


                // Vector3.Lerp clamps t to 0..1, so each frame covers deltaTime * 10 of the
                // remaining gap: about 0.17 at 60 fps, or all of it once deltaTime reaches 0.1 s.
                return Vector3.Lerp(mover.Position, lerpPosition, Time.deltaTime * 10);
            }

        }

        // With CanMove set, this is reached only after the newest sample is at or before render
        // time. Extrapolation lasts while that sample is under 350 ms old; e.g. a newest sample at
        // 2000 ms keeps it going up to render time 2349.
        if (CanMove && bufferEnded == false && futureTime + 350 > timeNow)
        {

            // buffer code
            if (PlayerManager.instance.LocalHero != null && mover.Id == PlayerManager.instance.LocalHero.Id)
            {
                NetworkManager.connectionQuality.Buffer = BufferState.Extrapolate;
            }


            //Move in last direction
            dir = CalculateVelocity(newestPosition) * Time.deltaTime;


            // dir is one frame's velocity step, added to the newest sample before easing.
            return Vector3.Lerp(mover.Position, newestPosition + dir, Time.deltaTime * 10);
        }
        else
        {
            if (CanMove)
            {
                //buffer code
                if (PlayerManager.instance.LocalHero != null && mover.Id == PlayerManager.instance.LocalHero.Id)
                {
                    NetworkManager.connectionQuality.Buffer = BufferState.NoBuffer;
                }

                // Gives up until a sample newer than the render time arrives; returning null
                // leaves the position untouched.
                bufferEnded = true;
                return null;
            }

            // With CanMove false, the entity is eased onto its last sample once that sample's time
            // has passed, and is otherwise left where it is.
            if (futureTime <= timeNow)
            {
                targetDirection = newestPosition - mover.Position;
                return Vector3.Lerp(mover.Position, newestPosition, Time.deltaTime * 10);
            }
            else
            {
                return null;
            }
        }

    }

    bool IsTargetAlmostReached(Vector3 newestPosition)
    {
        // The 0.3 threshold is compared with the squared distance, so it equals roughly 0.55
        // units.
        return (newestPosition - TargetPosition).sqrMagnitude <= 0.3;
    }
    public bool CanMove { get; set; }

    #region movment

    /// <summary>
    /// A non-zero joystick direction takes priority over the path. Otherwise the result is the
    /// direction to the next waypoint scaled to MoveSpeed. It is zero when there is no path or the
    /// last waypoint is within endReachedDistance.
    /// </summary>
    protected Vector3 CalculateVelocity(Vector3 currentPosition)
    {
        if (mover.DirectionOfJoy != Vector3.zero)
        {
            targetDirection = mover.DirectionOfJoy;
            targetPoint = mover.Position + mover.DirectionOfJoy;
        }
        else
        {
            //Calculate the next target point to which the AI is heading.
            targetPoint = CalculateTargetPoint(currentPosition);

            if (targetPoint == Vector3.zero)
            {

                // Assigns and returns zero in one step, which also stops Update from rotating.
                return targetDirection = Vector3.zero;
            }

            // direction to the next waypoint
            targetDirection = targetPoint - currentPosition;

            float distance = targetDirection.magnitude;

            if (currentWaypointIndex == vPath.Count - 1 && distance <= endReachedDistance)
            {
                targetDirection = Vector3.zero;
                return Vector3.zero;
            }
        }
        return targetDirection.normalized * mover.MoveSpeed;
    }


    ///// Returns Vector3.zero if waypoint not found
    protected Vector3 CalculateTargetPoint(Vector3 currentPosition)
    {
        // Returns zero as the "no waypoint" signal that CalculateVelocity checks for.
        if (mover.PredictedPath == null || mover.PredictedPath.Length == 0)
        {
            return Vector3.zero;
        }


        //Make Deep copy
        vPath = mover.PredictedPath.ToList();

        //If waypoint is only 1 it is not replanning -> go directly prev waypoint
        if (vPath.Count == 1)
        {
            // Prepending the current position makes a two-point path, so index 1 is the single
            // predicted point.
            vPath.Insert(0, currentPosition);
        }

        //Clamp the waypoint index
        if (currentWaypointIndex >= vPath.Count)
        {
            // Clamps the index to 1..Count-1; e.g. index 5 on a 3-point path becomes 2, and index
            // 0 becomes 1.
            currentWaypointIndex = vPath.Count - 1;
        }
        if (currentWaypointIndex <= 1)
        {
            currentWaypointIndex = 1;
        }

        // Advances while the position lies within pickNextWaypointDist of the current waypoint on
        // the XZ plane, and never goes past the last index.
        while (true)
        {
            //Increase Waypoint if reached
            if (currentWaypointIndex < vPath.Count - 1)
            {
                // if the current position is witin the next pathline
                float d = XZSqrMagnitude(vPath[currentWaypointIndex], currentPosition);
                if (d < pickNextWaypointDist * pickNextWaypointDist)
                {
                    currentWaypointIndex++;
                }
                else
                {
                    break;
                }
            }
            else
            {
                break;
            }
        }

        return vPath[currentWaypointIndex];
    }

    #endregion movement

    #region rotation

    /// <summary>
    /// Sets the rotation at once, keeping only the yaw.
    /// </summary>
    protected void RotateTowards(Vector3 dir)
    {
        Quaternion targetRotation = Quaternion.LookRotation(dir);

        Vector3 euler = targetRotation.eulerAngles;
        euler.z = 0;
        euler.x = 0;
        targetRotation = Quaternion.Euler(euler);
        mover.Rotation = targetRotation;
    }

    protected void RotateTowardsSmooth(Vector3 dir)
    {
        Quaternion newRotation = mover.Rotation;
        Quaternion targetRotation = Quaternion.LookRotation(dir);

        // Slerp by TurnSpeed * deltaTime moves only part of the way each frame. Pitch and roll are
        // then zeroed, so the entity turns only about the vertical axis.
        newRotation = Quaternion.Slerp(newRotation, targetRotation, mover.TurnSpeed * Time.deltaTime);
        Vector3 euler = newRotation.eulerAngles;
        euler.z = 0;
        euler.x = 0; 
        newRotation = Quaternion.Euler(euler);

        mover.Rotation = newRotation;
    }

    #endregion rotation

    #region D.O.T.

    /// <summary>
    /// Draws the copied path from the mover's position through each waypoint; nothing is drawn
    /// until CalculateTargetPoint has filled vPath.
    /// </summary>
    public void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        if (vPath == null) return;

        Vector3 prev = mover.Position;
        for (int i = 0; i < vPath.Count; i++)
        {
            Gizmos.DrawSphere(vPath[i], endReachedDistance);
            Gizmos.DrawLine(vPath[i], prev);
            prev = vPath[i];
        }
    }

    #endregion D.O.T.

    #endregion
}
