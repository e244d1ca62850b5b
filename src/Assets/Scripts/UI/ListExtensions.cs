/*
 * In-place Fisher–Yates shuffle; integer Random.Range excludes its upper bound, so position i
 * swaps with an index from i to the last.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ListExtensions
{
    public static void Shuffle<T>(this List<T> list)
    {
        int n = list.Count;
        for (int i = 0; i < n - 1; i++)
        {
            int r = i + Random.Range(0, n - i);
            T t = list[i];
            list[i] = list[r];
            list[r] = t;
        }
    }
}
