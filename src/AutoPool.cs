using System;
using UnityEngine;

/// <summary>
/// Pool with a refill callback that fills pool[i] for every data item; indexing grows the pool as
/// needed.
/// </summary>
public class AutoPool<T> : Pool<T> where T : Component
{
    private readonly Action onUpdate;

    public AutoPool(Action onUpdate, GameObject prefab, Transform container, int startCount = 0) : base(prefab, container, startCount)
    {
        this.onUpdate = onUpdate;
    }

    public AutoPool(Action onUpdate, ref T[] items) : base(ref items)
    {
        this.onUpdate = onUpdate;
    }

    public int Length { get { return items.Count; } }

    public override T this[int index]
    {
        get
        {
            CheckSize(index + 1);
            return base[index];
        }
    }

    /// <summary>
    /// Runs the refill; with deactivateUnused the elements it did not touch are hidden.
    /// </summary>
    public void UpdatePool(bool deactivateUnused)
    {
        usedCount = 0;
        onUpdate();
        if (deactivateUnused)
            DeactNonActive();
    }

    public void UpdatePool(int count, bool deactivateUnused)
    {
        CheckSize(count);
        UpdatePool(deactivateUnused);
    }
}
