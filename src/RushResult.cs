/*
 * Result panel that shows the rush rating and gold gained. OK closes the window and ends on
 * capitalCam through SwitchLocation(true).
 */
using TMPro;
using UnityEngine;

public class RushResult : ResultPanel
{
    [SerializeField]
    private TextMeshProUGUI goldReward;
    [SerializeField]
    private TextMeshProUGUI ratingReward;

    public override void OnAction(BattleType battleType)
    {
        UIController.Instance.Get.CloseWindow();
        CamerasController.Instance.SwitchLocation(true);
    }

    public override void UpdateResult(bool isWin, BattleType battleType)
    {
        if (IsCurrentRewardPanel(battleType))
        {
            PlayerData.ResAmount res = PlayerData.Instance.GetResDifference();
            ratingReward.text = res.rushRating.ToString();
            goldReward.text = res.gold.ToString();
        }
    }
}
