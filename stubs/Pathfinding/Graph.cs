// Stand-in for A* Pathfinding Project's graph types: GraphNode, NNInfo and GraphUpdateObject.
using UnityEngine;

namespace Pathfinding
{
    public class GraphNode
    {
        public GraphNode(Vector3 position)
        {
            this.position = position;
            Walkable = true;
        }

        /// <summary>
        /// Position is a Vector3 in this stub; in the A* Pathfinding Project, GraphNode.position is
        /// an Int3.
        /// </summary>
        public Vector3 position { get; private set; }

        public bool Walkable { get; set; }
    }

    public struct NNInfo
    {
        public GraphNode node;
        public Vector3 clampedPosition;

        public NNInfo(GraphNode node, Vector3 clampedPosition)
        {
            this.node = node;
            this.clampedPosition = clampedPosition;
        }
    }

    /// <summary>A region of the graph and what to change inside it; with shape points set, only the part inside that polygon (on x/z).</summary>
    public class GraphUpdateObject
    {
        public Bounds bounds;
        public bool modifyWalkability;
        public bool setWalkability;
        public Vector3[] shape;

        public GraphUpdateObject()
        {
        }

        public GraphUpdateObject(Bounds b)
        {
            bounds = b;
        }

        public bool Contains(Vector3 point)
        {
            Vector3 min = bounds.center - bounds.extents;
            Vector3 max = bounds.center + bounds.extents;
            if (point.x < min.x || point.x > max.x || point.z < min.z || point.z > max.z)
            {
                return false;
            }
            if (shape == null || shape.Length < 3)
            {
                return true;
            }
            bool inside = false;
            for (int i = 0, j = shape.Length - 1; i < shape.Length; j = i++)
            {
                if ((shape[i].z > point.z) != (shape[j].z > point.z)
                    && point.x < (shape[j].x - shape[i].x) * (point.z - shape[i].z) / (shape[j].z - shape[i].z) + shape[i].x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }
}
