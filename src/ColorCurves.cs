using UnityEngine;

/// <summary>
/// A colour over a 0..1 time: colour keys at given times, blended linearly between neighbours and
/// held before the first and after the last. With no keys the colour is white.
/// </summary>
[System.Serializable]
public class ColorCurves
{
	[System.Serializable]
	public class ColorKey
	{
		public float time;
		public Color color = Color.white;
	}

	/// <summary>
	/// Ordered by time.
	/// </summary>
	public ColorKey[] keys = new ColorKey[0];

	public Color GetColor(float time)
	{
		if (keys == null || keys.Length == 0)
			return Color.white;
		if (time <= keys[0].time)
			return keys[0].color;
		for (int i = 1; i < keys.Length; i++)
		{
			if (time <= keys[i].time)
			{
				ColorKey from = keys[i - 1];
				ColorKey to = keys[i];
				float span = to.time - from.time;
				float t = span > 0 ? (time - from.time) / span : 1f;
				return Color.Lerp(from.color, to.color, t);
			}
		}
		return keys[keys.Length - 1].color;
	}
}
