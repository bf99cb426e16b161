/*
 * CapitalTrigges accepts a 2D raycast hit and takes no action.
 */
using UnityEngine;

public class CapitalTriggerController : MonoBehaviour 
{

	public void CapitalTrigges(RaycastHit2D hit)
    {
    }
}
