/*
 * Fills the all-leagues window from the player's division each time it is enabled. It sets the
 * division label, the top tournament gold for that division, the league icon and name, the glory
 * points and each league row's minimum rating. The division marker panel is moved onto the current
 * league's row, and the current sub-division icon is highlighted. ToTournament sends the join
 * request to the server.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AllLeaguesScript : MonoBehaviour
{
    [Header("Right Info")]
    [SerializeField]
    private TextMeshProUGUI curPoints;
    [SerializeField]
    private AllLeagueInfo[] leagueInfos;

    [Header("Left info")]
    [SerializeField]
    private TextMeshProUGUI curDivMaxReward;
    [SerializeField]
    private TextMeshProUGUI division;
    [SerializeField]
    private Image leagueIco;
    [SerializeField]
    private TextMeshProUGUI yourLeagueName;

    [Header("Divisions")]
    [SerializeField]
    private RectTransform divisionPanel;
    [SerializeField]
    private Image[] divisionsIco;
    [SerializeField]
    private Color[] divisionsIcosColor;

    private void OnEnable()
    {
        division.text = LeagueController.DivisionToString(PlayerData.Instance.leagueDivision);

        // GetLeague is indexed from 0 while the division is 1-based, so one is subtracted.
        curDivMaxReward.text = StaticData.Instance.Get.GetLeague(PlayerData.Instance.leagueDivision - 1).tourn_win_1_gold.ToString();

        int currentLeague = LeagueController.DivisionToLeague(PlayerData.Instance.leagueDivision) - 1;
        int curDivision = LeagueController.DivisionToLeagueDivision(PlayerData.Instance.leagueDivision) - 1;

        for (int i = 0; i < divisionsIco.Length; i++)
        {
            // Index 1 of the color array is the highlight color and index 0 the normal one; only
            // the icon matching the current sub-division gets index 1.
            divisionsIco[i].color = divisionsIcosColor[i == curDivision ? 1 : 0];
        }
        divisionPanel.position = leagueInfos[currentLeague].connectPos.position;

        yourLeagueName.text = LocalizationController.Instance.GetText("N_League_" + (currentLeague + 1), TextDecorator.TextMods.FIRST_WORD);

        curPoints.text = PlayerData.Instance.glory.ToString();

        MainSceneStorage.SetLeagueIco(PlayerData.Instance.leagueDivision, leagueIco, WindowNames.TOURNAMENT_ALL_LEAGUES);

        // j advances by 3 per row, so row i reads the static league entry at index 3*i: rows 0, 1
        // and 2 read entries 0, 3 and 6.
        for (int i = 0, j = 0; i < leagueInfos.Length; i++, j += 3)
        {
            leagueInfos[i].UpdateInfo(j);
        }
    }

    public void ToTournament()
    {
        ServerController.Instance.Get.TournamentAction("tournament_join");
    }
}
