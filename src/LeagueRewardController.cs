/*
 * Reward screen for a finished tournament. On enable it hides the league content, fills in the
 * place and reward from the player's position in the member list, and asks the server to finish
 * the tournament. When the server raises OnEndedLeagueUpdate, it shows the content with the
 * player's league icon, name and division.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ServerResponces;
using StaticClasses;

public class LeagueRewardController : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI goldAmount;
    [SerializeField]
    private TextMeshProUGUI crystalsAmount;
    [SerializeField]
    private TextMeshProUGUI curPlaceNumber;
    [SerializeField]
    private TextMeshProUGUI curPlaceName;
    [SerializeField]
    private Image placeBorder;
    [Header("Left")]
    [SerializeField]
    private TextMeshProUGUI division;
    [SerializeField]
    private TextMeshProUGUI leagueName;
    [SerializeField]
    private Image ico;
    [SerializeField]
    private GameObject content;

    private void Awake()
    {
        ServerController.OnEndedLeagueUpdate += UpdateLeague;
    }

    private void OnDestroy()
    {
        ServerController.OnEndedLeagueUpdate -= UpdateLeague;
    }

    private void OnEnable()
    {
        // The content stays hidden until the finish response arrives, and the league then shown
        // comes from the updated division.
        content.SetActive(false);
        UpdateReward();

        ServerController.Instance.Get.FinishTournament();
    }

    public void UpdateReward()
    {
        int placeGold, placeGems;

        int place = FindMyPlace();
        // The reward table is chosen by the tournament's league_id, not by the player's division.
        var lg = StaticData.Instance.Get.leagues[LeagueController.Instance.Get.userTournament.league_id];

        placeGold = lg.GetTournamentGold(place);
        placeGems = lg.GetTournamentGems(place);

        curPlaceNumber.text = place.ToString();
        // The place name key is built from the place number, for example L_PosNum2 for second
        // place.
        curPlaceName.text = LocalizationController.Instance.GetText("L_PosNum" + place);
        goldAmount.text = placeGold.ToString();
        crystalsAmount.text = placeGems.ToString();
        placeBorder.sprite = MainSceneStorage.GetLeaguePlaceBorder(place);
        // The border sprite depends on the place, and it is resized to the sprite's own size.
        placeBorder.SetNativeSize();
    }

    private void UpdateLeague()
    {
        content.SetActive(true);
        MainSceneStorage.SetLeagueIco(PlayerData.Instance.leagueDivision, ico, WindowNames.TOURNAMENT_ALL_LEAGUES);
        leagueName.text = LocalizationController.Instance.GetText("N_League_" + LeagueController.DivisionToLeague(PlayerData.Instance.leagueDivision), TextDecorator.TextMods.FIRST_WORD);
        division.text = LeagueController.DivisionToString(PlayerData.Instance.leagueDivision);
    }

    private int FindMyPlace()
    {
        // Finds the index of the first member with the player's ID and adds one for a 1-based
        // place. If the player is not listed, the loop stops at the member count, giving count +
        // 1.
        int res = 0;
        for (; res < LeagueController.Instance.Get.userTournament.members.Length; res++)
        {
            if (LeagueController.Instance.Get.userTournament.members[res].user_id == PlayerData.Instance.ID)
                break;
        }
        return res + 1;
    }

    public void CloseWindow()
    {
        UIController.Instance.Get.CloseWindow();
    }
}
