/*
 * Auto is the first value (zero), so it is the default.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// Mode of the Tabbing selector script - manual or automatic
    /// </summary>
    public enum NavigationMode
    {
        Auto,
        Manual
    }
}
