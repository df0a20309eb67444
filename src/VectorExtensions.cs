using UnityEngine;

public static class VectorExtensions
{
	/// <summary>
	/// The 2D vector laid on the ground plane: (x, y) becomes (x, 0, y).
	/// </summary>
	public static Vector3 ToVec3xz(this Vector2 vector)
	{
		return new Vector3(vector.x, 0f, vector.y);
	}
}
