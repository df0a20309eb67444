/*
 * Makes deep copies by reflection. DeepCopy starts Copy with a map, keyed by reference identity,
 * from each source object to its copy, so shared references and cycles come out as one shared
 * copy. Copy returns primitives, strings, engine objects, delegates and types as they are. It
 * clones arrays and fills their elements through CopyArray. Any other object is shallow-cloned,
 * then each field that is not primitive, enum or string, across the whole base-type chain, gets
 * its own copy.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

/// <summary>
/// Deep copies of serializable data objects: every field is copied, nested objects and arrays
/// included. Engine objects (textures, prefabs...) are shared, not copied.
/// </summary>
public static class ObjectCopier
{
	private static readonly MethodInfo memberwiseClone =
		typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

	public static object DeepCopy(object source)
	{
		// Reference comparison keeps two equal but distinct objects from collapsing into one copy.
		return Copy(source, new Dictionary<object, object>(ReferenceComparer.Instance));
	}

	private static object Copy(object source, Dictionary<object, object> copied)
	{
		if (source == null)
			return null;
		Type type = source.GetType();
		if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
			|| source is UnityEngine.Object || source is Delegate || source is Type)
			return source;

		object done;
		if (copied.TryGetValue(source, out done))
			return done;

		Array array = source as Array;
		if (array != null)
		{
			Array arrayCopy = (Array)array.Clone();
			// The copy is recorded before its elements are copied, so an element that points back
			// to this array gets arrayCopy.
			copied[source] = arrayCopy;
			Type elementType = type.GetElementType();
			if (!elementType.IsPrimitive && !elementType.IsEnum && elementType != typeof(string))
			{
				// The same index buffer is reused across the recursion, one slot per dimension.
				int[] index = new int[array.Rank];
				CopyArray(array, arrayCopy, 0, index, copied);
			}
			return arrayCopy;
		}

		object copy = memberwiseClone.Invoke(source, null);
		// Boxed value types are not recorded, so each one gets its own copy.
		if (!type.IsValueType)
			copied[source] = copy;
		// DeclaredOnly with this loop reaches private fields of base classes, which GetFields on
		// the derived type would miss.
		for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type fieldType = field.FieldType;
				if (fieldType.IsPrimitive || fieldType.IsEnum || fieldType == typeof(string))
					continue;
				field.SetValue(copy, Copy(field.GetValue(source), copied));
			}
		}
		return copy;
	}

	private static void CopyArray(Array source, Array copy, int dimension, int[] index, Dictionary<object, object> copied)
	{
		// Honours non-zero lower bounds; a 2x3 array is visited [0,0],[0,1],[0,2],[1,0] and so on
		// to [1,2].
		int lower = source.GetLowerBound(dimension);
		int upper = source.GetUpperBound(dimension);
		for (int i = lower; i <= upper; i++)
		{
			index[dimension] = i;
			if (dimension + 1 < source.Rank)
				CopyArray(source, copy, dimension + 1, index, copied);
			else
				copy.SetValue(Copy(source.GetValue(index), copied), index);
		}
	}

	private class ReferenceComparer : IEqualityComparer<object>
	{
		public static readonly ReferenceComparer Instance = new ReferenceComparer();

		public new bool Equals(object x, object y)
		{
			return ReferenceEquals(x, y);
		}

		public int GetHashCode(object obj)
		{
			// Identity hash, ignoring any GetHashCode override, matching Equals above.
			return RuntimeHelpers.GetHashCode(obj);
		}
	}
}
