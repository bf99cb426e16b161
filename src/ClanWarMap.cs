/*
 * The clan war map screen. It shows daily and accumulated tax income, the reward for the next
 * zone, the versus score, the phase name and timers, and drives the start or table button. When
 * enabled it either asks the server to refresh the war, with the redraw arriving through
 * OnClanWarMapUpdate, or redraws at once if there is no war. Each redraw restarts both timer
 * coroutines and activates the city view, and disabling stops them and turns the city camera off.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;

public class ClanWarMap : MonoBehaviour {

    [SerializeField]
    private TextMeshProUGUI startButton;

    [SerializeField]
    private ClanWarCity clanWarCity;

    #region ClanWarIncomeClass
    [Header("Прибыль с кланваров")]
    [SerializeField]
    private TextMeshProUGUI incomeGoldPerDay;
    [SerializeField]
    private TextMeshProUGUI incomeCrystalsPerDay;

    [SerializeField]
    private TextMeshProUGUI incomeGoldTotal;
    [SerializeField]
    private TextMeshProUGUI incomeCrystalsTotal;
    #endregion

    #region NextCollectClass
    [Header("Панель следующих сборов")]
    [SerializeField]
    private TextMeshProUGUI nextCollectTime;
    [SerializeField]
    private Image nextCollectFill;
    #endregion

    #region ClanWarInfoClass
    [Header("Нижняя панель")]
    [SerializeField]
    private GameObject clanWarInfoPanel;

    [SerializeField]
    private GameObject warForObj;
    [SerializeField]
    private TextMeshProUGUI warForGold;
    [SerializeField]
    private TextMeshProUGUI warForCrystals;

    [SerializeField]
    private TextMeshProUGUI curStageName;
    [SerializeField]
    private TextMeshProUGUI curStageTime;
    #endregion

    #region ClanWarVSPanelClass
    [Header("Верхняя панель")]
    [SerializeField]
    private GameObject clanWarVSPanel;

    [SerializeField]
    private TextMeshProUGUI clan1Name;
    [SerializeField]
    private TextMeshProUGUI clan2Name;
    [SerializeField]
    private TextMeshProUGUI score;
    #endregion

    private void Awake()
    {
        ServerController.OnClanWarMapUpdate += UpdateWindow;
    }

    private void OnDestroy()
    {
        ServerController.OnClanWarMapUpdate -= UpdateWindow;
    }

    private void OnEnable()
    {
        if (ClanWarController.IsHaveClanWar)
            ServerController.Instance.Get.UpdateClanWar();
        else
            UpdateWindow();
    }

    private void OnDisable()
    {
        // The timers are stopped and the city camera turned off so neither keeps running while the
        // map is hidden.
        base.StopAllCoroutines();
        clanWarCity.Activate(false);
    }

    private void UpdateWindow()
    {
        // The handler stays subscribed for the object's lifetime, so updates that arrive while
        // hidden are dropped, and OnEnable triggers a fresh one.
        if (!gameObject.activeInHierarchy)
            return;

        curStageName.text = LocalizationController.Instance.GetText(ClanWarController.GetCurPhaseLabel());
        UpdateIncomePerDay();
        UpdateWarFor();
        UpdateVS();
        UpdateFightButton();

        // Stopping first keeps repeated updates from stacking duplicate timers.
        base.StopAllCoroutines();
        base.StartCoroutine(UpdateTimer());
        base.StartCoroutine(UpdateStageTimer());

        clanWarCity.Activate(true);
    }

    private void UpdateIncomePerDay()
    {
		int incomeGoldPerDayInt, incomeCrystalsPerDayInt;
        // The leader bonus comes from the clan level data for the player's role and is applied
        // below to gold only.
        float leaderBonus = StaticData.Instance.Get.GetClanLevelInfo(ClanController.Instance.Get.userClan.level).GetLeaderBonus(PlayerData.Instance.clanRole);
        // This is the number of whole days since the last tax collection.
        int numOfDays = TimeController.SubstacFromCurrent(PlayerData.Instance.taxData.lastClanTax).Days;
        // When lastClanTax is 0, the day count is capped at 1.
        if(PlayerData.Instance.taxData.lastClanTax == 0 && numOfDays > 1)
            numOfDays = 1;
        ClanWarController.GetTotaIncome(out incomeGoldPerDayInt, out incomeCrystalsPerDayInt);

        // For example, 200 gold with a bonus of 0.1 gives 220; the fraction is truncated.
        incomeGoldPerDayInt = (int)(incomeGoldPerDayInt * (1 + leaderBonus));

        incomeGoldPerDay.text = incomeGoldPerDayInt + " в день";
        incomeCrystalsPerDay.text = incomeCrystalsPerDayInt + " в день";
        // The total is the daily amount times the days, so 220 gold over 3 days shows 660.
        incomeGoldTotal.text = (incomeGoldPerDayInt * numOfDays).ToString();
        incomeCrystalsTotal.text = (incomeCrystalsPerDayInt * numOfDays).ToString();
    }

    private void UpdateWarFor()
    {
        clanWarInfoPanel.SetActiveSafe(ClanWarController.IsHaveClanWar);

        // The reward block appears only during a war whose phase is above 1.
        var isWarFor = ClanWarController.IsHaveClanWar && ClanWarController.Phase > 1;
        warForObj.SetActiveSafe(isWarFor);

        if (isWarFor)
        {
            // The reward is looked up for one past the clan's current zone count at its level; a
            // null result leaves the previous text on screen.
            var warbonus = StaticData.Instance.Get.GetClanWarZoneBonus(ClanController.Instance.Get.userClan.clanWarZones + 1, ClanController.Instance.Get.userClan.level);
            if (warbonus != null)
            {
                warForGold.text = warbonus.gold_min.ToString();
                warForCrystals.text = warbonus.gems_min.ToString();
            }
        }
    }

    private void UpdateVS()
    {
        clanWarVSPanel.SetActiveSafe(ClanWarController.IsHaveClanWar);

        if (ClanWarController.IsHaveClanWar)
        {
            var war = ClanWarController.Instance.Get.UserClanWar;
            clan1Name.text = ClanController.Instance.Get.userClan.clanName;
            clan2Name.text = ClanWarController.Instance.Get.EnemyClan.clanName;
            score.text = MutableString.Start.Add(war.clan_1_score).Add(" : ").Add(war.clan_2_score).ToString();
        }
    }

    private void UpdateFightButton()
    {
        startButton.text = LocalizationController.Instance.GetText(ClanWarController.IsHaveClanWar ? "L_ClanWarTable" : "L_StartClanWar");
        // The button is clickable with no war, to join one, or in phase 2, to open the war table;
        // in any other phase it is disabled.
        startButton.GetComponentInParent<Button>().interactable = !ClanWarController.IsHaveClanWar || (ClanWarController.IsHaveClanWar && ClanWarController.Phase == 2);
    }

    IEnumerator UpdateTimer()
    {
        // This is evaluated once: if the last collection was today the loop runs until the
        // coroutine is stopped, otherwise the bar is shown full with a zero time.
        bool isCollectToday = TimeController.GetTimeSpan(TimeController.Timestamp - PlayerData.Instance.taxData.lastClanTax).Days == 0;

        while (isCollectToday)
        {
            var curTime = TimeController.CurDayLeftTime();
            nextCollectTime.text = TimeController.TSToString(curTime, TimeController.TimeFormat.HOURS); 
            // The bar fills over the day; with 6 hours left it shows 1 - 0.25 = 0.75.
            nextCollectFill.fillAmount = 1f - (float)TimeController.CurDayLeftTime().TotalDays;
            yield return TimeController.WaitOneSecond;
        }

        nextCollectFill.fillAmount = 1;
        nextCollectTime.text = "00:00:00";
    }

    IEnumerator UpdateStageTimer()
    {
        if (!ClanWarController.IsHaveClanWar)
            yield break;

        // The remaining time is computed once and then counted down locally by one second each
        // tick, without reading the clock again.
        var stageTime = TimeController.GetTimeSpan(ClanWarController.Instance.Get.UserClanWar.timestamp - TimeController.Timestamp);

        while (true)
        {
            curStageTime.text = TimeController.TSToString(stageTime, TimeController.TimeFormat.HOURS);
            yield return TimeController.WaitOneSecond;
            stageTime = stageTime.Subtract(TimeController.OneSecond);
        }
    }

    public void ClanWarStart()
    {
        // With no war this joins one; in phase 2 it opens the war window; in any other phase it
        // does nothing.
        if (!ClanWarController.IsHaveClanWar)
            ServerController.Instance.Get.JoinClanWar();
        else if (ClanWarController.Phase == 2)
            UIController.Instance.Get.ActiveWindow(WindowNames.CLAN_WAR);
    }

    public void CollectTax()
    {
        ServerController.Instance.Get.CollectClanTax();
    }
}
