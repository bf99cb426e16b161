/*
 * Result panel for raids. Damage is always shown as 1000. Clan raids switch to state 0 with an
 * item counter and button, and personal raids switch to state 1 with the gold gained. OK does
 * nothing here.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class RaidFinishResult : ResultPanel
{
    [SerializeField]
    private TextMeshProUGUI damageDealed;
    [SerializeField]
    private TextMeshProUGUI enemiesKilled;
    [SerializeField]
    private TextMeshProUGUI itemsCounter;

    [SerializeField]
    private Sprite[] buttonStates;
    [SerializeField]
    private GameObject itemsButton;

    [SerializeField]
    private TextMeshProUGUI goldAmount;
    [SerializeField]
    private ActiveStateManager stateManager;

    public override void OnAction(BattleType battleType)
    {
    }

    public override void UpdateResult(bool isWin, BattleType battleType)
    {
        if (IsCurrentRewardPanel(battleType))
        {
            damageDealed.text = 1000.ToString();
            if(battleType == BattleType.RAID_CLAN)
            {
                stateManager.ActiveState(0);
                // Integer Random.Range excludes its upper bound, so count is always 0. key is then
                // 0, which picks the first sprite and disables the button.
                int count = Random.Range(0, 1);
                int key = Mathf.Clamp(count, 0, 1);
                itemsCounter.text = count.ToString();
                itemsButton.GetComponent<Image>().sprite = buttonStates[key];
                // Convert.ToBoolean gives true for key 1 and false for key 0.
                itemsButton.GetComponent<Button>().enabled = System.Convert.ToBoolean(key);
            }
            else if(battleType == BattleType.RAID_PERSONAL)
            {
                stateManager.ActiveState(1);
                goldAmount.text = PlayerData.Instance.GetResDifference().gold.ToString();
            }
        }
    }
}
