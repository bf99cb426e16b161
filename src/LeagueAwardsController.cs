/*
 * Shows the current tournament's timer, stage text, league info, and gold and gem rewards per
 * rank. OnEnable refreshes everything. After Start subscribes, the timer label also follows
 * LeagueController's timer event.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LeagueAwardsController : MonoBehaviour
{
    [SerializeField]
    private LeagueIcoWithName info;
    public RankItem[] ranks;
    public TextMeshProUGUI timer;
    public TextMeshProUGUI tournamentStage;

    private void OnEnable()
    {
        OnTimerUpdate();
        UpdateRewardsInfo();
    }

    private void Start()
    {
        // Subscribed on Start and removed on destroy.
        LeagueController.OnTimerUpdate += OnTimerUpdate;
    }

    private void OnDestroy()
    {
        LeagueController.OnTimerUpdate -= OnTimerUpdate;
    }

    private void OnTimerUpdate()
    {
        timer.text = TimeController.TSToString(LeagueController.Instance.Get.LeagueTimer, TimeController.TimeFormat.HOURS);
    }

    public void UpdateRewardsInfo()
    {
        // Phase 1 shows the waiting-for-opponents text, and any other phase shows the
        // tournament-ended text.
        tournamentStage.text = LocalizationController.Instance.GetText(LeagueController.Instance.Get.userTournament.phase == 1 ? "L_Wait_Opponents" : "L_Tourn_End");
        info.SetData();

        foreach (RankItem rank in ranks)
        {
            var lg = PlayerData.Instance.leagueDivision;
            // Rewards come from the static league entry indexed directly by the player's division,
            // read once for each rank order.
            var lgStat = StaticData.Instance.Get.leagues[lg];

            rank.SetGems(lgStat.GetTournamentGems(rank.order));
            rank.SetGold(lgStat.GetTournamentGold(rank.order));
        }
    }
}
