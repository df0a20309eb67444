// Stand-in for the paths of the A* Pathfinding Project: a path from a start point to an end point,
// searched on AstarPath's grid.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class Path
    {
        /// <summary>The path's corners, from the start point to the end point.</summary>
        public List<Vector3> vectorPath = new List<Vector3>();

        /// <summary>True when no walkable way leads from the start to the end.</summary>
        public bool error;
    }

    public class ABPath : Path
    {
        public Vector3 startPoint;
        public Vector3 endPoint;

        public static ABPath Construct(Vector3 start, Vector3 end)
        {
            return new ABPath { startPoint = start, endPoint = end };
        }
    }
}
