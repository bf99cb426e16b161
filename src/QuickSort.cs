/*
 * Sorts with a recursive Hoare-style quicksort: the middle element is the pivot, and i and j move
 * toward each other, swapping out-of-place pairs.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// In-place quicksort of a list between two inclusive indices.
/// </summary>
public static class QuickSort
{
    public static void SortList<T>(ref List<T> list, int left, int right) where T : IComparable<T>
    {
        if (left >= right)
            return;
        T pivot = list[(left + right) / 2];
        int i = left, j = right;
        while (i <= j)
        {
            while (list[i].CompareTo(pivot) < 0) i++;
            while (list[j].CompareTo(pivot) > 0) j--;
            if (i <= j)
            {
                T temp = list[i];
                list[i++] = list[j];
                list[j--] = temp;
            }
        }
        // After the sweep j < i, so the ranges left..j and i..right never overlap, and any
        // elements between them equal the pivot.
        SortList(ref list, left, j);
        SortList(ref list, i, right);
    }
}
