/*
 * Sends the tournament join request and then opens the tournament statistics window without
 * waiting for a reply.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LeagueJoin : MonoBehaviour
{

    private void OnEnable()
    {

    }

    public void JoinLeague()
    {
        ServerController.Instance.Get.TournamentAction("tournament_join");
        UIController.Instance.Get.ActiveWindow(WindowNames.TOURNAMENT_STATISTICS);
    }
}
