/*
 * Result panel that shows the gold and crystals gained, from PlayerData's resource difference, and
 * opens the quest window on OK.
 */
using UnityEngine;
using TMPro;

public class QuestFinishResult : ResultPanel
{
    [SerializeField]
    private TextMeshProUGUI coins;
    [SerializeField]
    private TextMeshProUGUI crystals;

    public override void OnAction(BattleType battleType)
    {
        UIController.Instance.Get.ActiveWindow(WindowNames.QUESTS);
    }

    public override void UpdateResult(bool isWin, BattleType battleType)
    {
        // When the battle type is not listed the labels stay untouched, and IsCurrentRewardPanel
        // hides the panel.
        if (IsCurrentRewardPanel(battleType))
        {
            PlayerData.ResAmount res = PlayerData.Instance.GetResDifference();
            coins.text = res.gold.ToString();
            crystals.text = res.crystals.ToString();
        }
    }
}
