using System;
using System.Collections.Generic;

public static class Utilities
{
	private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Shuffles in place; the same seed gives the same order for the same list.
	/// </summary>
	public static void Shuffle<T>(IList<T> list, int seed)
	{
		Random random = new Random(seed);
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = random.Next(i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}

	/// <summary>
	/// Exchanges the elements at i and j.
	/// </summary>
	public static void Swap<T>(IList<T> list, int i, int j)
	{
		T tmp = list[i];
		list[i] = list[j];
		list[j] = tmp;
	}

	/// <summary>
	/// Whether value occurs in source under the given comparison; a null source contains nothing.
	/// </summary>
	public static bool Contains(string source, string value, StringComparison comparison)
	{
		return source != null && value != null && source.IndexOf(value, comparison) >= 0;
	}

	/// <summary>
	/// Whole seconds since 1970-01-01 UTC.
	/// </summary>
	public static int GetSeconds()
	{
		return (int)(DateTime.UtcNow - Epoch).TotalSeconds;
	}
}
