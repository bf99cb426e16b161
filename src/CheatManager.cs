/*
 * Keeps a static Instance set in Awake, so other code calls AddCheat after that point; Update
 * checks every registered cheat each frame, logs its name and runs its action, and cheats sharing
 * a key all fire in the order they were added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug cheats bound to keys: pressing a cheat's key runs its action.
/// </summary>
public class CheatManager : MonoBehaviour
{
    public static CheatManager Instance;

    private struct Cheat
    {
        public string name;
        public KeyCode key;
        public Action action;
    }

    private List<Cheat> cheats = new List<Cheat>();

    private void Awake()
    {
        Instance = this;
    }

    public void AddCheat(string name, KeyCode key, Action action)
    {
        cheats.Add(new Cheat { name = name, key = key, action = action });
    }

    /// <summary>
    /// The list is read by index each frame, so a cheat added from inside an action is checked
    /// within the same loop.
    /// </summary>
    private void Update()
    {
        for (int i = 0; i < cheats.Count; i++)
        {
            if (Input.GetKeyDown(cheats[i].key))
            {
                LogController.Log("Cheat " + cheats[i].name, LogController.LogType.Info);
                cheats[i].action();
            }
        }
    }
}
