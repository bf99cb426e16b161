/*
 * Result panel for arena-style battles. It fills gold, glory and rush rating from the resource
 * difference, shows glory only for league battles and rating only for rush battles, and shows the
 * new-items panel when items were gained. OK opens the tournament for league, the clan profile for
 * clan war, and the arena for any other type.
 */
using TMPro;
using UnityEngine;

public class PVPResult : ResultPanel
{
    [SerializeField]
    private TextMeshProUGUI coins;
    [SerializeField]
    private TextMeshProUGUI glory;
    [SerializeField]
    private TextMeshProUGUI rushRating;

    [Header("Панель новых вещей")]
    [SerializeField]
    private TextMeshProUGUI newItemsCountLabel;
    [SerializeField]
    private GameObject newItemsPanel;

    public override void OnAction(BattleType battleType)
    {
        if (battleType == BattleType.LEAGUE)
            UIController.Instance.Get.TournamentOpen();
        else
            UIController.Instance.Get.ActiveWindow(battleType == BattleType.CLAN_WAR ? 
                WindowNames.CLAN_PROFILE : WindowNames.ARENA_PANEL);
    }

    public override void UpdateResult(bool isWin, BattleType battleType)
    {
        if (IsCurrentRewardPanel(battleType))
        {
            PlayerData.ResAmount res = PlayerData.Instance.GetResDifference();
            coins.text = res.gold.ToString();
            glory.text = res.glory.ToString();
            rushRating.text = res.rushRating.ToString();
            // The parent object is hidden, not just the label.
            glory.transform.parent.gameObject.SetActive(battleType == BattleType.LEAGUE);
            rushRating.transform.parent.gameObject.SetActive(battleType == BattleType.RUSH);
            newItemsPanel.SetActiveSafe(res.itemsCount > 0);
            // The count is written even when its panel stays hidden.
            newItemsCountLabel.text = res.itemsCount.ToString();
        }
    }
}
