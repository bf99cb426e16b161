/*
 * Combinable variable flags (Hidden is 2, NoArchive is 4) and a gesture choice of None or
 * SwipeDown.
 */
using System;
using UnityEngine;

namespace LunarConsolePlugin
{
    [Flags]
    public enum CFlags
    {
        None    = 0,
        Hidden  = 1 << 1,
        NoArchive = 1 << 2
    }

    public enum Gesture
    {
        None,
        SwipeDown
    }
}
