/*
 * Two list helpers: swapping two entries in place, and picking one entry at random.
 */
using System.Collections.Generic;

public static class ListExtensions
{
	public static void Swap<T>(this IList<T> list, int i, int j)
	{
		T tmp = list[i];
		list[i] = list[j];
		list[j] = tmp;
	}

	public static T randomElement<T>(this IList<T> list)
	{
		// Integer Random.Range excludes its upper bound, so each index from 0 to Count-1 can come
		// up.
		return list[UnityEngine.Random.Range(0, list.Count)];
	}
}
