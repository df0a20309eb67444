// Stand-in for AstarPath (A* Pathfinding Project): one flat grid graph of 1x1 cells on the ground
// plane (y = 0), every cell walkable until a graph update changes it. A path is searched at once,
// by A* over each cell's eight neighbours (no corner cut), and kept as its corners only: a
// straight stretch over walkable ground is one segment.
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

    /// <summary>How many cells a search looks at before it gives up (error).</summary>
    private const int maxSearchedCells = 20000;

    /// <summary>Searches the path (ABPath) on the active graph; it is done when this returns.</summary>
    public static void StartPath(Path p)
    {
        active.Search((ABPath)p);
    }

    private void Search(ABPath p)
    {
        p.vectorPath.Clear();
        p.error = false;
        Vector3 start = new Vector3(p.startPoint.x, 0f, p.startPoint.z);
        Vector3 end = new Vector3(p.endPoint.x, 0f, p.endPoint.z);
        if (IsClear(start, end))
        {
            p.vectorPath.Add(start);
            p.vectorPath.Add(end);
            return;
        }
        NNInfo goal = GetNearest(end);
        if (goal.node == null)
        {
            p.error = true;
            return;
        }
        end = goal.clampedPosition;
        long first = Key(Mathf.FloorToInt(start.x), Mathf.FloorToInt(start.z));
        long last = Key(Mathf.FloorToInt(end.x), Mathf.FloorToInt(end.z));
        var cost = new Dictionary<long, float> { { first, 0f } };
        var from = new Dictionary<long, long>();
        var open = new SortedSet<KeyValuePair<float, long>>(Comparer<KeyValuePair<float, long>>.Create((a, b) => a.Key != b.Key ? a.Key.CompareTo(b.Key) : a.Value.CompareTo(b.Value)));
        open.Add(new KeyValuePair<float, long>(0f, first));
        while (open.Count > 0 && cost.Count < maxSearchedCells)
        {
            long cell = open.Min.Value;
            open.Remove(open.Min);
            if (cell == last)
            {
                p.vectorPath.AddRange(Corners(start, end, cell, first, from));
                return;
            }
            int cx = (int)(cell >> 32), cz = (int)(uint)cell;
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dz = -1; dz <= 1; dz++)
                {
                    if ((dx == 0 && dz == 0) || !GetNode(cx + dx, cz + dz).Walkable || !GetNode(cx + dx, cz).Walkable || !GetNode(cx, cz + dz).Walkable)
                    {
                        continue;
                    }
                    long next = Key(cx + dx, cz + dz);
                    float nextCost = cost[cell] + (dx != 0 && dz != 0 ? 1.4142f : 1f);
                    float known;
                    if (cost.TryGetValue(next, out known))
                    {
                        if (known <= nextCost)
                        {
                            continue;
                        }
                        open.Remove(new KeyValuePair<float, long>(known + Distance(next, last), next));
                    }
                    cost[next] = nextCost;
                    from[next] = cell;
                    open.Add(new KeyValuePair<float, long>(nextCost + Distance(next, last), next));
                }
            }
        }
        p.error = true;
    }

    /// <summary>The cells' centres from the start to the end, with each corner that a straight walkable line can skip left out.</summary>
    private List<Vector3> Corners(Vector3 start, Vector3 end, long cell, long first, Dictionary<long, long> from)
    {
        var points = new List<Vector3> { end };
        for (; cell != first; cell = from[cell])
        {
            points.Add(GetNode((int)(cell >> 32), (int)(uint)cell).position);
        }
        points.Add(start);
        points.Reverse();
        var corners = new List<Vector3> { start };
        for (int i = 0; i < points.Count - 1;)
        {
            int j = points.Count - 1;
            while (j > i + 1 && !IsClear(points[i], points[j]))
            {
                j--;
            }
            corners.Add(points[j]);
            i = j;
        }
        return corners;
    }

    /// <summary>Whether every cell a straight line crosses (looked at every quarter cell) is walkable.</summary>
    private bool IsClear(Vector3 a, Vector3 b)
    {
        int steps = Mathf.CeilToInt(Vector3.Distance(a, b) * 4f);
        for (int i = 0; i <= steps; i++)
        {
            Vector3 point = steps == 0 ? a : Vector3.Lerp(a, b, i / (float)steps);
            if (!GetNode(Mathf.FloorToInt(point.x), Mathf.FloorToInt(point.z)).Walkable)
            {
                return false;
            }
        }
        return true;
    }

    private float Distance(long a, long b)
    {
        int ax = (int)(a >> 32), az = (int)(uint)a, bx = (int)(b >> 32), bz = (int)(uint)b;
        return Mathf.Sqrt((ax - bx) * (ax - bx) + (az - bz) * (az - bz));
    }

    private static long Key(int x, int z)
    {
        return ((long)x << 32) ^ (uint)z;
    }

    private GraphNode GetNode(int x, int z)
    {
        long key = Key(x, z);
        GraphNode node;
        if (!nodes.TryGetValue(key, out node))
        {
            node = new GraphNode(new Vector3(x + 0.5f, 0f, z + 0.5f));
            nodes.Add(key, node);
        }
        return node;
    }
}
