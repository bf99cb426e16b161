/*
 * Connects battle events to the two team panels. BattleInterface holds the player's and enemy's
 * TeamUI and routes deaths and HP refreshes to them. TeamUI reads its team from BattleController
 * and fills the health bar and raid counters, and TeamHealthBar turns a team HP value into a fill
 * ratio.
 */
using UnityEngine;
using UnityEngine.UI;
using Extensions;
using DG.Tweening;
using Interface;

public class BattleInterface : MonoBehaviour
{
    public static BattleInterface Instance;

    public TeamUI MyTeamUI;
    public TeamUI EnemyTeamUI;

    void Awake()
    {
        Instance = this;
    }

    public void Initialize(BattleMatchType battleType)
    {
        MyTeamUI.InitializeUI(battleType);
        EnemyTeamUI.InitializeUI(battleType);
    }

    public void HeroDeath(HeroAI hero)
    {
        UnitPanel.Instance.RemoveCard(hero);

        // Team 1 is the player's side; any other TeamID maps to the enemy panel.
        TeamUI tUI = (hero.TeamID == 1) ? MyTeamUI : EnemyTeamUI;
        tUI.UpdateRaidPanel();
    }

    public void UpdateHealthBar(int TeamID = 0)
    {
        // 0 refreshes both bars, 1 only the player's and 2 only the enemy's. Any other value also
        // refreshes both.
        if (TeamID != 1)
        {
            EnemyTeamUI.HealthBar.UpdateHealthBar(BattleController.Instance.GetTeam(2).TeamHP);
        }

        if (TeamID != 2)
        {
            MyTeamUI.HealthBar.UpdateHealthBar(BattleController.Instance.GetTeam(1).TeamHP);
        }
    }
}

namespace Interface
{
    [System.Serializable]
    public class TeamUI
    {
        public int TeamID;
        public TeamHealthBar HealthBar;
        public RaidInfoPanel RaidInfoPanel;

        public void UpdateUI()
        {
            HealthBar.UpdateHealthBar(BattleController.Instance.GetTeam(TeamID).TeamHP);

            if (RaidInfoPanel.gameObject.activeInHierarchy)
            {
                var teamInf = BattleController.Instance.GetTeam(TeamID).teamCounter;
                RaidInfoPanel.SetData(teamInf.OnField, teamInf.InHold);
            }
        }

        public void UpdateRaidPanel()
        {
            if (RaidInfoPanel.gameObject.activeInHierarchy)
            {
                var teamInf = BattleController.Instance.GetTeam(TeamID).teamCounter;
                RaidInfoPanel.SetData(teamInf.OnField, teamInf.InHold, teamInf.Dead);
            }
        }

        public void InitializeUI(BattleMatchType battleType)
        {
            // The raid panel is shown only in PvE, and the UpdateUI call right after fills it and
            // the health bar.
            RaidInfoPanel.gameObject.SetActive(battleType == BattleMatchType.PvE);
            UpdateUI();
        }
    }

    [System.Serializable]
    public class TeamHealthBar
    {
        public Image HpBar;
        public Text HpText;
        float TotalHP, CurrentHP;

        public void InitializeHealthBar(float totalHP = 0)
        {
            HpBar.fillAmount = 1;
            TotalHP = totalHP;
        }

        public void UpdateHealthBar(float currentHP)
        {
            // A zero total adopts the current reading, and any higher reading replaces it. After
            // 400, a later 90 fills 22.5% and turns the bar red, since that is below the 25% mark.
            if (TotalHP == 0)
                TotalHP = currentHP;

            if (currentHP > TotalHP)
                TotalHP = currentHP;

            CurrentHP = currentHP;
            float prec = currentHP / TotalHP;
            HpBar.fillAmount = prec;

            if (prec < 0.25f)
                HpBar.color = Color.red;
            else
                HpBar.color = Color.white;
        }
    }
}
