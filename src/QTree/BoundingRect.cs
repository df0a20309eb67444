using UnityEngine;

namespace QTree
{
	/// <summary>
	/// An axis-aligned rectangle on the map plane (x, z of the world).
	/// </summary>
	public struct BoundingRect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public BoundingRect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }
		public Vector2 Center { get { return new Vector2(x + width * 0.5f, y + height * 0.5f); } }

		public bool Intersects(BoundingRect other)
		{
			return x <= other.xMax && other.x <= xMax && y <= other.yMax && other.y <= yMax;
		}
	}
}
