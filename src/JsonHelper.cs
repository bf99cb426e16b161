using System;
using UnityEngine;

/// <summary>
/// Reads a top-level JSON array with JsonUtility, which only reads objects, by wrapping it.
/// </summary>
public static class JsonHelper
{
    [Serializable]
    private class Wrapper<T>
    {
        public T[] Items;
    }

    public static T[] FromJson<T>(string json)
    {
        return JsonUtility.FromJson<Wrapper<T>>("{\"Items\":" + json + "}").Items;
    }
}
