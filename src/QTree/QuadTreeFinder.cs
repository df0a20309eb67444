using System.Collections.Generic;
using Assets._Controllable.BasicEntity;
using UnityEngine;

namespace QTree
{
	/// <summary>
	/// Finds the live entities in an area of the map plane. Entities register themselves while they
	/// are initialized; the search is by their bounding rectangle.
	/// </summary>
	public static class QuadTreeFinder
	{
		private static readonly List<Entity> entities = new List<Entity>();

		public static void Add(Entity entity)
		{
			if (entity != null && !entities.Contains(entity))
				entities.Add(entity);
		}

		public static void Remove(Entity entity)
		{
			entities.Remove(entity);
		}

		private static List<Entity> Find(System.Func<Entity, bool> match)
		{
			List<Entity> result = new List<Entity>();
			for (int i = entities.Count - 1; i >= 0; i--)
			{
				Entity e = entities[i];
				if (e == null)
				{
					entities.RemoveAt(i);
					continue;
				}
				if (e.Active && match(e))
					result.Add(e);
			}
			result.Reverse();
			return result;
		}

		public static List<Entity> FindRect(float x, float y, float width, float height)
		{
			BoundingRect rect = new BoundingRect(x, y, width, height);
			return Find(e => e.BoundingRectangle.Intersects(rect));
		}

		/// <summary>
		/// A square of side 2 * halfSize around center.
		/// </summary>
		public static List<Entity> FindRect(Vector2 center, float halfSize)
		{
			return FindRect(center.x - halfSize, center.y - halfSize, halfSize * 2, halfSize * 2);
		}

		/// <summary>
		/// Entities whose circle touches the given circle.
		/// </summary>
		public static List<Entity> FindCircle(Vector2 center, float range)
		{
			return Find(e =>
			{
				float r = range + e.Radius;
				return (e.QuadTreePosition - center).sqrMagnitude <= r * r;
			});
		}

		/// <summary>
		/// Entities whose circle touches the segment from start to end widened by width on each side.
		/// </summary>
		public static List<Entity> FindInLine(Vector2 start, Vector2 end, float width)
		{
			return Find(e =>
			{
				float r = width + e.Radius;
				return DistanceToSegmentSqr(e.QuadTreePosition, start, end) <= r * r;
			});
		}

		public static List<Entity> FindInPoly(IList<Vector2> polygon)
		{
			return Find(e => polygon != null && IsInPolygon(e.QuadTreePosition, polygon));
		}

		private static float DistanceToSegmentSqr(Vector2 p, Vector2 a, Vector2 b)
		{
			Vector2 ab = b - a;
			float len = ab.sqrMagnitude;
			float t = len < 0.0001f ? 0f : Mathf.Clamp01(Vector2.Dot(p - a, ab) / len);
			return (a + ab * t - p).sqrMagnitude;
		}

		private static bool IsInPolygon(Vector2 p, IList<Vector2> poly)
		{
			bool inside = false;
			for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
			{
				if (((poly[i].y > p.y) != (poly[j].y > p.y)) &&
					(p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x))
					inside = !inside;
			}
			return inside;
		}
	}
}
