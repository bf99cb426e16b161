/*
 * Keeps the user's achievements in a list that callers fill by index, read by index and reorder
 * through QuickSort.SortList. Each Achievment compares itself to another by how much progress it
 * still lacks, targetProgress minus progress, so a smaller remaining amount compares as smaller. A
 * null achievement compares below any real one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievData
{
    public class Achievment : IComparable, IComparable<Achievment>
    {
        public Int32 balanceID, userTaskID, progress, targetProgress;
        public bool  isRewarded;
        
        #region Comparing
        int IComparable<Achievment>.CompareTo(Achievment other) { return CompareTo(other); }
        int IComparable.CompareTo(object obj)                  { return CompareTo(obj as Achievment); }

        private int CompareTo(Achievment achiev)
        {
            if (achiev == null)
            {
                return 1;
            }
            // Remaining progress: for example, target 10 with progress 7 gives 3, which compares
            // below another achievement with target 10 and progress 2 (8 remaining).
            int cur = targetProgress - progress;
            int other = achiev.targetProgress - achiev.progress;
            return cur.CompareTo(other);
        }
        #endregion
    }
    private List<Achievment> userAchiev = new List<Achievment>();
    
    public AchievData() { }

    public void                ResetAchievments() { userAchiev.Clear(); }
    public void                AddAchiev(Achievment achiev, int index) { userAchiev.AddSafe(achiev, index); }
    public Achievment          GetAchievment(int index) { return userAchiev.GetSafe(index); }
    /// <summary>
    /// Sorts the full range 0 to Count - 1, so an empty list passes -1 as the upper bound.
    /// </summary>
    public void                SortAchievents() { QuickSort.SortList(ref userAchiev, 0, userAchiev.Count - 1); }
    public int                 Count { get { return userAchiev.Count; } }
    
}
