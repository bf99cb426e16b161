/*
 * Pre-battle window that shows the player and the opponent side by side. OpenWindow fills both
 * panels, shows league data only for non-clan fights and remembers the mode, which StartFight uses
 * to choose the battle type.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PVPEnemyWindow : MonoBehaviour {
    [Serializable]
    public struct UserData {
        [SerializeField]
        private TextMeshProUGUI userName;
        [SerializeField]
        private TextMeshProUGUI level;
        [SerializeField]
        private TextMeshProUGUI rank;
        [SerializeField]
        private FlagItem flag;

        /// <summary>
        /// The rank label shows the user's glory, and the flag is set from the given clan.
        /// </summary>
        public void UpdateData(User user, Clan clan) {
            userName.text = user.name;
            level.text = user.level.ToString();
            rank.text = user.glory.ToString();
            flag.SetFlagData(clan);
        }
    }

    [SerializeField]
    private UserData myData;
    [SerializeField]
    private UserData otherData;

    [SerializeField]
    private GameObject leagueContainer;
    [SerializeField]
    private TextMeshProUGUI division;
    [SerializeField]
    private Image leagueIco;

    bool isClan;

    public void OpenWindow(bool isClan) {
        // Kept for StartFight, where true gives ClanBattle and false gives PVPBattle.
        this.isClan = isClan;
        myData.UpdateData(PlayerData.Instance, ClanController.Instance.Get.userClan);
        otherData.UpdateData(PlayerData.Instance.otherUser.userData, PlayerData.Instance.otherUser.clanData);
        // The league icon and division come from the player's own data, not from the opponent's.
        leagueContainer.SetActive(!isClan);
        if(!isClan) {
            MainSceneStorage.SetLeagueIco(PlayerData.Instance.leagueDivision, leagueIco, WindowNames.PVP_ENEMY);
            division.text = LeagueController.DivisionToString(PlayerData.Instance.leagueDivision);
        }
    }

    public void StartFight() {
        ServerController.OnBattleStart(isClan ? BattleType.ClanBattle : BattleType.PVPBattle);
    }
}
