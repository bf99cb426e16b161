/*
 * Tracks a 3×3 placement grid where cell index = 3·row + column, and checks or marks rectangular
 * footprints anchored at a pivot cell. Each method turns the pivot into a front line (row+1) and a
 * left line (3−column). The footprint spans WidthX front lines back from the pivot and WidthY left
 * lines up from it, and each pair maps back with 3·front − left, so the pivot is the highest index
 * of its block. GetFreeSpots and HasEmpty scan every pivot, IsSpotIsFree tests one, and
 * UpdateGridState marks the footprint free or taken.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BattleGrid
{
    public List<GridCell> cells = new List<GridCell>(9);

    public List<int> GetFreeSpots(int WidthX, int WidthY)
    {
        WidthX = Mathf.Max(1, WidthX);
        WidthY = Mathf.Max(1, WidthY);

        List<int> Spots = new List<int>();

        for (int i = 0; i < cells.Count; i++)
        {
            int frontLineNum = i / 3 + 1;
            int leftLineNum = 3 - i % 3;

            // The footprint fits only if the pivot's row is at least WidthX−1 and its column at
            // least WidthY−1. For example, pivot 4 with a 2×2 size covers cells 0, 1, 3 and 4,
            // while pivot 3 (column 0) is skipped.
            if (frontLineNum - (WidthX - 1) > 0 && leftLineNum + (WidthY - 1) <= 3)
            {
                int minFrontLine = frontLineNum - (WidthX - 1);
                bool spotIsFree = true;
                for (int frontL = minFrontLine; frontLineNum >= frontL; frontL++)
                {
                    int maxLeftLine = leftLineNum + (WidthY - 1);
                    for (; leftLineNum <= maxLeftLine; maxLeftLine--)
                    {
                        int cellIndex = 3 * frontL - maxLeftLine;
                        if (!cells[cellIndex].isFree)
                        {
                            spotIsFree = false;
                        }
                    }
                }
                if (spotIsFree)
                {
                    Spots.Add(i);
                }
            }
        }

        return Spots;
    }

    public bool HasEmpty(int w, int h)
    {
        return (GetFreeSpots(w, h).Count > 0);
    }

    public bool IsSpotIsFree(int pivotIndex, int WidthX, int WidthY, GridMask mask = null)
    {
        WidthX = Mathf.Max(1, WidthX);
        WidthY = Mathf.Max(1, WidthY);

        int frontLineNum = pivotIndex / 3 + 1;
        int leftLineNum = 3 - pivotIndex % 3;

        if (frontLineNum - (WidthX - 1) > 0 && leftLineNum + (WidthY - 1) <= 3)
        {
            int minFrontLine = frontLineNum - (WidthX - 1);
            bool spotIsFree = true;
            for (int frontL = minFrontLine; frontLineNum >= frontL; frontL++)
            {
                int maxLeftLine = leftLineNum + (WidthY - 1);
                for (; leftLineNum <= maxLeftLine; maxLeftLine--)
                {
                    int cellIndex = 3 * frontL - maxLeftLine;

                    // Indices outside 0–8 are treated as occupied rather than read.
                    if (cellIndex >= 0 && cellIndex <= 8)
                    {
                        if (!cells[cellIndex].isFree)
                        {
                            spotIsFree = false;
                        }
                    }
                    else
                    {
                        spotIsFree = false;
                    }
                }
            }

            return spotIsFree;
        }

        return false;
    }

    public void UpdateGridState(bool isFree, int pivotIndex, int WidthX, int WidthY)
    {
        WidthX = Mathf.Max(1, WidthX);
        WidthY = Mathf.Max(1, WidthY);

        int frontLineNum = pivotIndex / 3 + 1;
        int leftLineNum = 3 - pivotIndex % 3;

        // A footprint that does not fit leaves every cell unchanged. One that fits has all its
        // cells overwritten with isFree, whatever they held before.
        if (frontLineNum - (WidthX - 1) > 0 && leftLineNum + (WidthY - 1) <= 3)
        {
            for (int i = frontLineNum - (WidthX - 1); frontLineNum >= i; i++)
            {
                for (int j = leftLineNum + (WidthY - 1); leftLineNum <= j; j--)
                {
                    int cellIndex = 3 * i - j;

                    cells[cellIndex].isFree = isFree;
                }
            }
        }
    }

    public void ResetCells()
    {
        for (int i = 0; i < cells.Count; i++)
        {
            cells[i].isFree = true;
        }
    }
}

[System.Serializable]
public class GridCell
{
    public HeroAI refHero = null;
    public bool isFree = true;
}

public class GridMask
{
    private List<bool> Mask = new List<bool>(9);
}
