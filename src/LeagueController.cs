using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeagueController : MonoBehaviour {
    public ServerResponces.TournamentData userTournament;
    public static Action OnTimerUpdate;

    private TimeSpan leagueTimer;
    private int endTimerTime;

    /// <summary>
    /// Phase lengths indexed by phase - 1; both stay 0 until UpdateConst runs, and StartTimer and
    /// LeagueTimerPercents need them filled first.
    /// </summary>
    private int[] tournamentCooldowns = new int[2];
    private WaitForSeconds oneSecond = new WaitForSeconds(1);

    public TimeSpan LeagueTimer
    {
        get
        {
            return leagueTimer;
        }
    }
    public int LeagueTimerPercents
    {
        get
        {
            int res = 0;

            if(userTournament.phase == 1 || userTournament.phase == 2)
            {
                int secondsLeft = endTimerTime - TimeController.Timestamp;
                // Integer math on the elapsed share: a cooldown of 3600 with 900 left gives 100 -
                // 25 = 75; phases other than 1 and 2 return 0.
                res = 100 - (100 * secondsLeft / tournamentCooldowns[userTournament.phase - 1]);
            }
            return res;
        }
    }

    private void Awake()
    {
        StaticData.OnStaticParsed += UpdateConst;
        ServerController.OnLeaguesUpdated += StartTimer;
    }

    private void OnDestroy()
    {
        StaticData.OnStaticParsed -= UpdateConst;
        ServerController.OnLeaguesUpdated -= StartTimer;
    }

    private void UpdateConst()
    {
        tournamentCooldowns[0] = (int)StaticData.Instance.Get.GetConst("TOURNAMENT_FIRST_PHASE_COOLDOWN");
        tournamentCooldowns[1] = (int)StaticData.Instance.Get.GetConst("TOURNAMENT_SECOND_PHASE_COOLDOWN");
    }

    private void StartTimer()
    {
        if(userTournament.phase == 1 || userTournament.phase == 2)
        {
            // The shown timer starts as phase end minus now, while endTimerTime keeps the end as a
            // raw timestamp for LeagueTimerPercents.
            leagueTimer = TimeController.TimestampDT(userTournament.start_timestamp + tournamentCooldowns[userTournament.phase - 1])
                - TimeController.TimestampDT(TimeController.Timestamp);
            endTimerTime = userTournament.start_timestamp + tournamentCooldowns[userTournament.phase - 1];
            
            this.RestartCoroutine(UpdateTimer());
        }
    }

    public bool IsCanFight
    {
        get
        {
            // Fighting is allowed from phase 2 on, as long as at least one other member has not
            // had a fight performed.
            return userTournament.phase > 1 && !IsFightAllMembers();
        }
    }

    private IEnumerator UpdateTimer()
    {
        // The loop has no exit; it keeps subtracting one second per tick, past zero too, until the
        // coroutine is stopped or restarted by the next StartTimer.
        while (true)
        {
            leagueTimer = leagueTimer.Add(new TimeSpan(0, 0, -1));
            OnTimerUpdate.InvokeSafe();
            yield return oneSecond;
        }
    }

    private bool IsFightAllMembers()
    {
        // The player's own entry is skipped, and an empty member list returns true.
        for(int i = 0; i < userTournament.members.Length; i++)
        {
            if(userTournament.members[i].user_id != PlayerData.Instance.ID &&
                !userTournament.members[i].is_fight_performed)
            {
                return false;
            }
        }
        return true;
    }

    public static Singleton<LeagueController> Instance = new Singleton<LeagueController>();

    #region TournamentsFunctions
    public static int DivisionToLeague(int division)
    {
        // Divisions come in groups of three: 1 to 3 map to league 1, 4 to 6 to league 2, and 7 to
        // league 3.
        return (division - 1) / 3 + 1;
    }

    public static int DivisionToLeagueDivision(int division)
    {
        // Gives the position inside the league, 1 to 3: division 5 is in league 2, which begins
        // after 3 divisions, so the result is 2.
        int curLeague = DivisionToLeague(division) - 1;
        int leagueStartedDivisionsCount = curLeague * 3;
        return division - leagueStartedDivisionsCount;
    }

    public static string DivisionToString(int division)
    {
        int leagueDivCount = DivisionToLeagueDivision(division);
        for (int i = 0; i < leagueDivCount; i++)
            MutableString.Start.Add("I");
        return MutableString.Start.ToString();
    }

    public static void SetDivision(TextMeshProUGUI yourLeague, Image ico, TextMeshProUGUI div)
    {
    }
    #endregion
}

[System.Serializable]
public struct LeagueIcoWithName
{
    public TextMeshProUGUI leagueName;
    public TextMeshProUGUI division;
    public Image ico;

    public void SetData()
    {
        // The league number is made zero-based here and shifted back for the text key: division 4
        // gives leagueId 1 and the key N_League_2.
        int leagueId = LeagueController.DivisionToLeague(PlayerData.Instance.leagueDivision) - 1;
        leagueName.text = LocalizationController.Instance.GetText("N_League_" + (leagueId + 1), TextDecorator.TextMods.TO_UPPER);
        division.text = LeagueController.DivisionToString(PlayerData.Instance.leagueDivision);
        MainSceneStorage.SetLeagueIco(PlayerData.Instance.leagueDivision, ico, WindowNames.TOURNAMENT_ALL_LEAGUES);
    }
}
