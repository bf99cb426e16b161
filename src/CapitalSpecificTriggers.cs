/*
 * Opens the player's clan profile when the player has a clan, and the clan search window
 * otherwise.
 */
using UnityEngine;

public class CapitalSpecificTriggers : MonoBehaviour 
{

	public void OpenClanCapitaButton()
    {
        if (ClanController.IsUserHaveClan)
            UIController.Instance.Get.OpenClanProfile(ClanController.Instance.Get.userClan.ID);
        else
            UIController.Instance.Get.ActiveWindow(WindowNames.CLAN_SEARCH);
    }
}
