/*
 * Runs the UnityEvent assigned in the inspector when the object is clicked.
 */
using UnityEngine;
using UnityEngine.Events;

public class CapitalBuildingTrigger : MonoBehaviour, IObjectClick
{
    [SerializeField]
    private UnityEvent action;
    public void Pressed()
    {
        action.Invoke();       
    }
}
