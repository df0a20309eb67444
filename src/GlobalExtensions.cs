/*
 * Adds LINQ-based extension helpers that check for null or empty sequences and strip null elements
 * from arrays.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public static class GlobalExtensions {
	public static bool IsEmptyOrNull<T>(this IEnumerable<T> source) {
		return source == null || !source.Any();
	}


	public static T[] RemoveNulls<T>(this T[] source) where T: class {
		int removed = 0;
		foreach(T element in source) {
			if(element == null) removed++;
		}

		//no nulls found, return original
		if(removed == 0) return source;

		// Builds a new array, so {a, null, b} becomes {a, b}.
		return source.Where(t => t != null).ToArray();
	}
}
