/*
 * Tournament statistics window. On enable it asks the server for a tournament update. When
 * OnLeaguesUpdated arrives, it rebuilds one pooled LeagueItem per member and enables the fight
 * button as LeagueController allows. A slider and a percent label follow the league timer, and
 * SearchFight asks the server for a fight unless the player's wins already equal the number of
 * opponents.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ServerResponces;

public class LeagueStatistics : MonoBehaviour
{
    [SerializeField]
    private GameObject cardPrefab;
    [SerializeField]
    private Transform staticsConatier;

    [Header("UI")]
    [SerializeField]
    private Slider timer;
    [SerializeField]
    private TextMeshProUGUI timerPercents;
    [SerializeField]
    private Button fightButton;

    AutoPool<LeagueItem> autoPool;

    void Awake()
    {
        ServerController.OnLeaguesUpdated += UpdateStatics;

        this.autoPool = new AutoPool<LeagueItem>(() =>
        {
            // Pool entry i gets member i, so the members array order becomes the table order and
            // the place numbers.
            for (int i = 0; i < LeagueController.Instance.Get.userTournament.members.Length; i++)
                autoPool[i].UpdateData(LeagueController.Instance.Get.userTournament.members[i]);
        }, cardPrefab, staticsConatier, 10);

        LeagueController.OnTimerUpdate += UpdateTimer;
    }

    void OnEnable()
    {
        ServerController.Instance.Get.TournamentAction("tournament_update");
        this.UpdateTimer();
    }

    void OnDestroy()
    {
        LeagueController.OnTimerUpdate -= UpdateTimer;
        ServerController.OnLeaguesUpdated -= UpdateStatics;
    }

    void UpdateStatics()
    {
        this.fightButton.interactable = LeagueController.Instance.Get.IsCanFight;
        this.autoPool.UpdatePool(LeagueController.Instance.Get.userTournament.members.Length, true);
    }

    public void SearchFight()
    {
        // Stays 0 when the player is not found in the members.
        int wins = 0;
        for (int i = 0; i < LeagueController.Instance.Get.userTournament.members.Length; i++)
        {
            if (LeagueController.Instance.Get.userTournament.members[i].user_id == PlayerData.Instance.ID)
            {
                wins = LeagueController.Instance.Get.userTournament.members[i].attacks_won;
                break;
            }
        }
        // With 8 members, for example, 7 wins returns without sending a request.
        if (wins >= LeagueController.Instance.Get.userTournament.members.Length - 1)
            return;

        ServerController.Instance.Get.SearchLeagueFight();
    }

    private void UpdateTimer()
    {
        // The percent, 0 to 100, is mapped to 0 to 1 and clamped.
        var lt = Mathf.Clamp01(LeagueController.Instance.Get.LeagueTimerPercents / 100f);
        // Skips work when the value is unchanged; clamped as the slider is, so from 100% on the
        // update request goes out once.
        if (this.timer.value == lt) return;
        this.timer.value = lt;
        // The label shows the unclamped percent value.
        this.timerPercents.text = MutableString.Start.Add(LeagueController.Instance.Get.LeagueTimerPercents).Add("%").ToString();
        if (this.timer.value == 1)
        {
            //get update of rewards
            ServerController.Instance.Get.TournamentAction("tournament_update");
        }
    }
}
