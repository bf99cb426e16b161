/*
 * Argument kind for a persistent listener: none, bool, int, float, string or object.
 */
using System;
using UnityEngine;

namespace LunarConsolePluginInternal
{
    public enum LunarPersistentListenerMode
    {
        Void,
        Bool,
        Int,
        Float,
        String,
        Object
    }
}
