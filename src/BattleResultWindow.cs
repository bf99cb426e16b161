/*
 * Shows the end-of-battle window. ShowReward plays the victory or defeat sound, switches the win
 * and loss panels, lets every result panel update itself for the battle type, and then opens the
 * window. OnOk later passes the stored battle type to the first result panel that is still active.
 */
using UnityEngine;

public class BattleResultWindow : MonoBehaviour
{
    
    private BattleType curBattle;
    [SerializeField]
    GameObject[] winloosePanels;
    [SerializeField]
    ResultPanel[] resultPanels;

    public static Singleton<BattleResultWindow> Instance = new Singleton<BattleResultWindow>();

    public void ShowReward(BattleType battleType, bool winBattle)
    {
        SetWinLooseState(winBattle);
        curBattle = battleType;
        for (int i = 0; i < resultPanels.Length; i++)
            resultPanels[i].UpdateResult(winBattle, battleType);
        UIController.Instance.Get.ActiveWindow(WindowNames.BATTLE_RESULT);
    }

    void SetWinLooseState(bool winBattle)
    {
        SoundManager.THIS.Get.PlayEffect(winBattle ? SoundEffect.Type.Victory : SoundEffect.Type.Defeat);
        // Index 0 is the loss panel and index 1 is the win panel.
        winloosePanels[0].SetActive(!winBattle);
        winloosePanels[1].SetActive(winBattle);
    }

    public void OnOk()
    {
        for (int i = 0; i < resultPanels.Length; i++)
            if (resultPanels[i].isActiveAndEnabled)
            {
                resultPanels[i].OnAction(curBattle);
                break;
            }
    }
}
