/*
 * Sends each message to the Unity console call for its level: Warning and Error get their own
 * calls, while Info or any other value goes to Debug.Log.
 */
using UnityEngine;

/// <summary>
/// Project logger over the Unity console.
/// </summary>
public static class LogController
{
    public enum LogType
    {
        Info,
        Warning,
        Error
    }

    public static void Log(object message, LogType type)
    {
        switch (type)
        {
            case LogType.Warning: Debug.LogWarning(message); break;
            case LogType.Error: Debug.LogError(message); break;
            default: Debug.Log(message); break;
        }
    }
}
