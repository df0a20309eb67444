/*
 * Holds the shared state of an entity's path follower: the mover and attacker interfaces, the
 * current direction, a waypoint list with its index, and avoidance timing fields. TargetPosition
 * returns the attack target's position when one exists and the move target otherwise. Subclasses
 * fill vPath and advance currentWaypointIndex, and Reset returns them to the start.
 */
using Assets._Controllable.BasicEntity;
using Assets._Tween.Core;
using System.Collections.Generic;
using UnityEngine;
namespace Assets._Network
{
    public class BaseEntityPath : MonoBehaviour
    {
        protected IMoverControllable mover;
        protected IAttackerControllable attacker;
        public Vector3 TargetPosition
        {
            get
            {
                return attacker.AttackTarget != null ? attacker.AttackTarget.Position
                    : mover.MoveTargetPosition;
            }
        }

        //The direction that the agent is moving in
        protected Vector3 targetDirection;

        protected float lastAvoidCheck;
        protected float avoidCheckInterval = 0.1f;

        protected Vector3 avoidDir;
        protected float lastAvoidTime;
        protected int lastAvoidRot;

        protected float moveDistanceSqr;

        protected float expectedSqr;
        protected float expectedDistance;
        public float expectedMin;
        public float expectedMax = 1;

        protected float pickNextWaypointDist;
        public int currentWaypointIndex;

        protected List<Vector3> vPath;


        /// <summary>
        /// Squared distance on the XZ plane, ignoring height; e.g. (0,5,0) to (3,0,4) gives 9 + 16
        /// = 25.
        /// </summary>
        protected float XZSqrMagnitude(Vector3 a, Vector3 b)
        {
            float num = b.x - a.x;
            float num2 = b.z - a.z;
            return num * num + num2 * num2;
        }

        /// <summary>
        /// Hides Component.GetComponent: it looks on this object first and, on a miss, on the
        /// direct parent only, never further up the hierarchy.
        /// </summary>
        public new T GetComponent<T>() where T : Component
        {
            T temp = gameObject.GetComponent<T>();
            if (temp == null && transform.parent != null && transform.parent.gameObject != null)
            {
                temp = transform.parent.gameObject.GetComponent<T>();
            }
            return temp;
        }

        public virtual void Reset()
        {
            vPath = null;
            targetDirection = Vector3.zero;
            // Index 1 rather than 0 because index 0 of a path is the starting point;
            // CalculateTargetPoint in the subclass also clamps to at least 1.
            currentWaypointIndex = 1;
        }
    }
}
