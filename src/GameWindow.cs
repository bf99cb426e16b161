/*
 * Serializable entry for one UI window, set in the inspector: its WindowNames value, its
 * GameObject and the names listed as previous windows. Windows compare by their WindowNames value.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GameWindow : IComparable<GameWindow>
{
    [SerializeField] private WindowNames curWindowName;
    [SerializeField] private GameObject windowObj;
    [SerializeField] private WindowNames[] prevWindows;

    public WindowNames CurWindowName { get { return curWindowName; } }
    public WindowNames[] PrewWindows { get { return prevWindows; } }

    public void SetActive(bool isActive)
    {
        windowObj.SetActiveSafe(isActive);
    }

    public int CompareTo(GameWindow other)
    {
        return curWindowName.CompareTo(other.curWindowName);
    }
}
