/*
 * Base for battle result panels. Each panel lists the battle types it serves, and
 * IsCurrentRewardPanel shows or hides it to match and returns whether the type was listed.
 */
using UnityEngine;

public abstract class ResultPanel : MonoBehaviour
{
    public BattleType[] curBattleType;

    public abstract void UpdateResult(bool isWin, BattleType battleType);
    public abstract void OnAction(BattleType battleType);

    public bool IsCurrentRewardPanel(BattleType battleType)
    {
        bool isListed = false;
        for (int i = 0; i < curBattleType.Length; i++)
        {
            isListed = battleType == curBattleType[i];
            if (isListed)
                break;
        }
        gameObject.SetActive(isListed);
        return isListed;        
    }
}
