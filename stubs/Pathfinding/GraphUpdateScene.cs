// Stand-in for Pathfinding.GraphUpdateScene (A* Pathfinding Project): a polygon in the scene whose area gets its walkability changed on Apply.
using UnityEngine;

namespace Pathfinding
{
    public class GraphUpdateScene : MonoBehaviour
    {
        /// <summary>Polygon corners, in local space unless useWorldSpace.</summary>
        public Vector3[] points = new Vector3[0];
        public bool useWorldSpace;
        public bool modifyWalkability;
        public bool setWalkability;

        /// <summary>The polygon corners in world space, as (x, z).</summary>
        public Vector2[] points2D
        {
            get
            {
                Vector3[] world = WorldPoints();
                Vector2[] flat = new Vector2[world.Length];
                for (int i = 0; i < world.Length; i++)
                {
                    flat[i] = new Vector2(world[i].x, world[i].z);
                }
                return flat;
            }
        }

        public void Apply(AstarPath active)
        {
            Vector3[] world = WorldPoints();
            // With no points, this stub applies nothing. The A* Pathfinding Project class instead
            // uses the bounds of a collider or renderer on the same GameObject.
            if (active == null || world.Length == 0)
            {
                return;
            }
            Vector3 min = world[0];
            Vector3 max = world[0];
            foreach (Vector3 p in world)
            {
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
            }
            GraphUpdateObject update = new GraphUpdateObject(new Bounds((min + max) * 0.5f, max - min));
            update.shape = world;
            update.modifyWalkability = modifyWalkability;
            update.setWalkability = setWalkability;
            active.UpdateGraphs(update);
        }

        private Vector3[] WorldPoints()
        {
            Vector3[] world = new Vector3[points == null ? 0 : points.Length];
            for (int i = 0; i < world.Length; i++)
            {
                world[i] = useWorldSpace ? points[i] : transform.TransformPoint(points[i]);
            }
            return world;
        }
    }
}
