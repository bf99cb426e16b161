/*
 * Switches the war map camera on and off and shows as many stage objects as ClanWarController
 * reports zones.
 */
using UnityEngine;

public class ClanWarCity : MonoBehaviour {

    [SerializeField]
    private GameObject[] stages;
    [SerializeField]
    private Camera cam;

    public void Activate(bool isActive)
    {
        cam.enabled = isActive;
        if (isActive)
            UpdateMap();
    }

    public void UpdateMap()
    {
        for (int i = 0; i < stages.Length; i++)
            stages[i].SetActiveSafe(i < ClanWarController.ZonesCount);
    }
}
