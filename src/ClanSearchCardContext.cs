/*
 * A popup placed over a pressed search card that can open the clan's profile or send a join
 * request, both for the clan given in the last SetPos.
 */
using UnityEngine;

public class ClanSearchCardContext : MonoBehaviour
{
    [SerializeField]
    private GameObject joinButton;

    private Clan curClan;
    public void SetPos(RectTransform target, bool isJoinActive, Clan clan)
    {
        curClan = clan;
        gameObject.SetActive(true);
        GetComponent<RectTransform>().position = target.position;
        // The join button follows the permission the card computed.
        joinButton.SetActive(isJoinActive);
    }

    public void ToClanProfile()
    {
        UIController.Instance.Get.OpenClanProfile(curClan.ID);
    }

    public void JoinClan()
    {
        ServerController.Instance.Get.ClanJoin(curClan.ID);
    }
}
