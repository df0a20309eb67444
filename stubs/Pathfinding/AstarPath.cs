// Stand-in for AstarPath (A* Pathfinding Project): one flat grid graph of 1x1 cells on the ground plane (y = 0), every cell walkable until a graph update changes it.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    /// <summary>How many cells away GetNearest looks for a walkable node.</summary>
    public float maxNearestNodeDistance = 100f;

    private readonly Dictionary<long, GraphNode> nodes = new Dictionary<long, GraphNode>();

    private void Awake()
    {
        active = this;
    }

    private void OnDestroy()
    {
        if (active == this)
        {
            active = null;
        }
    }

    /// <summary>
    /// The walkable node nearest to position and the point of that node's cell closest to it.
    /// When no walkable cell lies within maxNearestNodeDistance, node is null and
    /// clampedPosition is zero.
    /// </summary>
    public NNInfo GetNearest(Vector3 position)
    {
        int cx = Mathf.FloorToInt(position.x);
        int cz = Mathf.FloorToInt(position.z);
        int maxRing = Mathf.CeilToInt(maxNearestNodeDistance);
        for (int ring = 0; ring <= maxRing; ring++)
        {
            GraphNode best = null;
            Vector3 bestPoint = Vector3.zero;
            float bestDistance = float.MaxValue;
            for (int x = cx - ring; x <= cx + ring; x++)
            {
                for (int z = cz - ring; z <= cz + ring; z++)
                {
                    if (Mathf.Abs(x - cx) != ring && Mathf.Abs(z - cz) != ring)
                    {
                        continue;
                    }
                    GraphNode node = GetNode(x, z);
                    if (!node.Walkable)
                    {
                        continue;
                    }
                    Vector3 point = new Vector3(Mathf.Clamp(position.x, x, x + 1f), 0f, Mathf.Clamp(position.z, z, z + 1f));
                    float distance = (new Vector3(position.x, 0f, position.z) - point).sqrMagnitude;
                    if (distance < bestDistance)
                    {
                        bestDistance = distance;
                        best = node;
                        bestPoint = point;
                    }
                }
            }
            if (best != null)
            {
                return new NNInfo(best, bestPoint);
            }
        }
        return new NNInfo(null, Vector3.zero);
    }

    /// <summary>Applies the update at once to every cell whose centre lies inside it.</summary>
    public void UpdateGraphs(GraphUpdateObject ob)
    {
        if (ob == null || !ob.modifyWalkability)
        {
            return;
        }
        Vector3 min = ob.bounds.center - ob.bounds.extents;
        Vector3 max = ob.bounds.center + ob.bounds.extents;
        for (int x = Mathf.FloorToInt(min.x); x <= Mathf.FloorToInt(max.x); x++)
        {
            for (int z = Mathf.FloorToInt(min.z); z <= Mathf.FloorToInt(max.z); z++)
            {
                Vector3 centre = new Vector3(x + 0.5f, 0f, z + 0.5f);
                if (ob.Contains(centre))
                {
                    GetNode(x, z).Walkable = ob.setWalkability;
                }
            }
        }
    }

    private GraphNode GetNode(int x, int z)
    {
        long key = ((long)x << 32) ^ (uint)z;
        GraphNode node;
        if (!nodes.TryGetValue(key, out node))
        {
            node = new GraphNode(new Vector3(x + 0.5f, 0f, z + 0.5f));
            nodes.Add(key, node);
        }
        return node;
    }
}
