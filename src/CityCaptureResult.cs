/*
 * Result panel for the battle types listed on it. On a loss it shows a random localized message,
 * and on a win it shows the gold and crystals gained. OK closes the window and moves to the global
 * camera.
 */
using UnityEngine;
using TMPro;

public class CityCaptureResult : ResultPanel
{
    [SerializeField]
    private TextMeshProUGUI coins;
    [SerializeField]
    private TextMeshProUGUI crystals;
    [SerializeField]
    private GameObject looseTextContent;
    [SerializeField]
    private TextMeshProUGUI looseText;
    [SerializeField]
    private GameObject[] rewardCount;


    public override void OnAction(BattleType battleType)
    {
        UIController.Instance.Get.CloseWindow();
        // false ends the toggle on globalCam.
        CamerasController.Instance.SwitchLocation(false);
    }

    public override void UpdateResult(bool isWin, BattleType battleType)
    {
        if (IsCurrentRewardPanel(battleType))
        {
            rewardCount[0].SetActive(!isWin);
            rewardCount[1].SetActive(isWin);
            looseTextContent.SetActive(!isWin);
            // Integer Random.Range excludes its upper bound, so the key suffix runs from 1 to 7.
            // The text is set on wins too, while it is hidden.
            looseText.text = LocalizationController.Instance.GetText("L_City_Loose" + Random.Range(1, 8));
            if (isWin)
            {
                PlayerData.ResAmount res = PlayerData.Instance.GetResDifference();
                coins.text = res.gold.ToString();
                crystals.text = res.crystals.ToString();
            }
        }
    }
}
