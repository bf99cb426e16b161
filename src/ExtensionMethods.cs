using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Null-tolerant helpers: "Safe" methods accept null objects, missing keys and out-of-range
/// indices.
/// </summary>
public static class ExtensionMethods
{
    private static readonly ConditionalWeakTable<MonoBehaviour, Coroutine> restarted = new ConditionalWeakTable<MonoBehaviour, Coroutine>();

    public static void SetActiveSafe(this GameObject go, bool isActive)
    {
        if (go != null && go.activeSelf != isActive)
            go.SetActive(isActive);
    }

    public static void InvokeSafe(this Action action) { action?.Invoke(); }

    public static void InvokeSafe<T>(this Action<T> action, T arg) { action?.Invoke(arg); }

    /// <summary>
    /// True for a missing key or a JSON null.
    /// </summary>
    public static bool IsNull(this SimpleJSON.JSONNode node) { return node == null || node.Value == "null"; }

    /// <summary>
    /// Adds the key or overwrites its value.
    /// </summary>
    public static void AddSafe<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue value) { dict[key] = value; }

    public static TValue GetSafe<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key)
    {
        TValue value;
        dict.TryGetValue(key, out value);
        return value;
    }

    /// <summary>
    /// First key holding the value, or default when none does.
    /// </summary>
    public static TKey KeyByValue<TKey, TValue>(this Dictionary<TKey, TValue> dict, TValue value)
    {
        foreach (var pair in dict)
            if (EqualityComparer<TValue>.Default.Equals(pair.Value, value))
                return pair.Key;
        return default(TKey);
    }

    public static void AddToList<TKey, TValue>(this Dictionary<TKey, List<TValue>> dict, TKey key, TValue value)
    {
        List<TValue> list;
        if (!dict.TryGetValue(key, out list))
            dict[key] = list = new List<TValue>();
        list.Add(value);
    }

    /// <summary>
    /// Adds the item unless the list already holds it.
    /// </summary>
    public static void AddSafe<T>(this List<T> list, T item)
    {
        if (!list.Contains(item))
            list.Add(item);
    }

    /// <summary>
    /// Puts the item at index, growing the list with defaults when it is shorter.
    /// </summary>
    public static void AddSafe<T>(this List<T> list, T item, int index)
    {
        while (list.Count <= index)
            list.Add(default(T));
        list[index] = item;
    }

    public static T GetSafe<T>(this List<T> list, int index)
    {
        return index >= 0 && index < list.Count ? list[index] : default(T);
    }

    /// <summary>
    /// Stops the coroutine this behaviour last started here, then starts the new one.
    /// </summary>
    public static Coroutine RestartCoroutine(this MonoBehaviour mb, IEnumerator routine)
    {
        Coroutine last;
        if (restarted.TryGetValue(mb, out last) && last != null)
            mb.StopCoroutine(last);
        Coroutine started = mb.StartCoroutine(routine);
        restarted.AddOrUpdate(mb, started);
        return started;
    }

    /// <summary>
    /// x, y become the anchored position and width, height the size.
    /// </summary>
    public static void SetRect(this RectTransform rt, Rect rect)
    {
        rt.anchoredPosition = rect.position;
        rt.sizeDelta = rect.size;
    }
}

// Imported by the battle scripts; the helpers above stay global because most callers import nothing.
namespace Extensions { }
