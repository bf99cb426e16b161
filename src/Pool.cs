using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reusable UI elements. Indexing hands out and shows element i; DeactNonActive hides the ones not
/// handed out since the last hide. The pool only grows through CheckSize.
/// </summary>
public class Pool<T> where T : Component
{
    protected readonly List<T> items;
    private readonly GameObject prefab;
    private readonly Transform container;
    protected int usedCount;

    public Pool(GameObject prefab, Transform container, int startCount)
    {
        items = new List<T>();
        this.prefab = prefab;
        this.container = container;
        CheckSize(startCount);
    }

    /// <summary>
    /// Wraps elements already in the scene; new ones are cloned from the first.
    /// </summary>
    public Pool(ref T[] items)
    {
        this.items = new List<T>(items);
    }

    public virtual T this[int index]
    {
        get
        {
            T item = items[index];
            item.gameObject.SetActiveSafe(true);
            if (index >= usedCount)
                usedCount = index + 1;
            return item;
        }
    }

    public void CheckSize(int size)
    {
        while (items.Count < size)
        {
            GameObject source = prefab != null ? prefab : items[0].gameObject;
            GameObject go = Object.Instantiate(source, container != null ? container : items[0].transform.parent);
            go.SetActive(false);
            items.Add(go.GetComponent<T>());
        }
    }

    public void DeactNonActive()
    {
        for (int i = usedCount; i < items.Count; i++)
            items[i].gameObject.SetActiveSafe(false);
        usedCount = 0;
    }

    public void DeactiveAll()
    {
        usedCount = 0;
        DeactNonActive();
    }
}
