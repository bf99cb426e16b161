/*
 * Covers joining a tournament, its phase timer, league fights and end-of-tournament rewards
 * through a GameRun, by tapping the tournament building and driving the league windows. Server
 * time is moved with TimeShift to cross phase ends, and one test rewrites the served static data
 * on disk so the waiting phase lasts two seconds. Windows are found by their WindowNames index in
 * the UI controller's private array, and Join is the common setup that leaves the player in a
 * tournament with the table open. The asserts compare window labels with the server's players,
 * tournament members and request log.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // Issue 7: leagues, tournament and league PvP (J44-J50).
    public class LeagueTests
    {
        static GameObject WindowObj(WindowNames w)
        {
            // The enum value indexes the controller's private window array, so both orders must
            // agree.
            return GameRun.Field<GameObject>(GameRun.Field<GameWindow[]>(UIController.Instance.Get, "gameWindows")[(int)w], "windowObj");
        }

        static T Window<T>(WindowNames w) where T : Component
        {
            return WindowObj(w).GetComponent<T>();
        }

        static string Label(object target, string field)
        {
            return GameRun.Field<TextMeshProUGUI>(target, field).text;
        }

        static LeagueController League
        {
            get { return LeagueController.Instance.Get; }
        }

        // A tap on the tournament building in the capital view (the building stands at the view's centre).
        static void TapTournamentBuilding()
        {
            // The building only exists in the capital view, so the camera is switched there first.
            if (!CamerasController.IsCapital)
                Object.FindObjectOfType<CamerasController>().SwitchLocation(true);
            // Pointer position and gesture tap are placed at the same screen point.
            Input.SetMouse(new Vector3(Screen.width / 2, Screen.height / 2, 0), false);
            DigitalRubyShared.FingersScript.Instance.Tap(Screen.width / 2, Screen.height / 2);
        }

        // The served static data with a waiting phase of two seconds.
        static void ShortWaitingPhase(string dir)
        {
            string path = System.IO.Path.Combine(dir, "static.json");
            // string.Replace changes nothing when its text is not found, so both patterns must
            // match the file exactly, spacing included, or the data is served as it was without
            // error.
            System.IO.File.WriteAllText(path, System.IO.File.ReadAllText(path).Replace("{\"static_version\":\"1\",", "{\"static_version\":\"2\",")
                .Replace("\"name\":\"TOURNAMENT_FIRST_PHASE_COOLDOWN\",\"value\":3600", "\"name\":\"TOURNAMENT_FIRST_PHASE_COOLDOWN\",\"value\":2"));
        }

        // J44 + J45 + J46: no tournament opens all leagues; joining opens the table of ten members in rank order with medals;
        // the waiting phase's timer runs to 100 %, which fetches the fighting phase and enables the fight button.
        [Fact]
        public void Tournament_OpenJoinTableAndTimer()
        {
            // The constructor hands the data directory to ShortWaitingPhase.
            using (var run = new GameRun(ShortWaitingPhase))
            {
                run.ToMain();
                run.Frames(1);
                TapTournamentBuilding();
                // With no tournament joined the tap opens the all-leagues window.
                Assert.True(WindowObj(WindowNames.TOURNAMENT_ALL_LEAGUES).activeSelf);
                AllLeaguesScript all = Window<AllLeaguesScript>(WindowNames.TOURNAMENT_ALL_LEAGUES);
                Assert.Equal("I", Label(all, "division"));
                Assert.Equal("500", Label(all, "curDivMaxReward"));
                Assert.Equal("Bronze", Label(all, "yourLeagueName"));
                Assert.Equal(run.Me.Trophies.ToString(), Label(all, "curPoints"));
                Assert.Equal(new[] { "0", "300", "600", "900" }, GameRun.Field<AllLeagueInfo[]>(all, "leagueInfos").Select(i => Label(i, "leagueMinimum")));

                all.ToTournament();
                // Waits for both the table window and a non-zero tournament id, since the join
                // answer arrives after the window may open.
                run.RunUntil(() => WindowObj(WindowNames.TOURNAMENT_STATISTICS).activeSelf && League.userTournament.id != 0, "joined, table open");
                // Twenty frames let the table fill its pooled rows.
                run.Frames(20);
                GameServer.Tournament t = run.Me.Tournament;
                Assert.Equal(t.Id, League.userTournament.id);
                Assert.Equal(1, League.userTournament.phase);
                LeagueStatistics stats = Window<LeagueStatistics>(WindowNames.TOURNAMENT_STATISTICS);
                var pool = GameRun.Field<AutoPool<LeagueItem>>(stats, "autoPool");
                // Row i of the pool must show the member the server ranks at position i.
                var ranked = run.Server.Ranked(t);
                Assert.Equal(10, ranked.Count);
                for (int i = 0; i < ranked.Count; i++)
                {
                    Assert.Equal(run.Server.Players[ranked[i].UserId].Name, pool[i].name.text);
                    Assert.Equal((i + 1).ToString(), pool[i].position.text);
                    if (i < 3)
                        Assert.Same(Storage.Instance.Get.circleSprites[i], pool[i].circel.sprite);
                    // The first three rows get medal sprites and a fully opaque circle; the rest
                    // are transparent.
                    Assert.Equal(i < 3 ? 1f : 0f, pool[i].circel.color.a);
                }
                Button fight = GameRun.Field<Button>(stats, "fightButton");
                Slider timer = GameRun.Field<Slider>(stats, "timer");
                // During the waiting phase the fight button is off and the timer short of full.
                Assert.False(fight.interactable);
                Assert.True(timer.value < 1);

                // Sleeping 2 ms per poll lets real time pass for the two-second waiting phase.
                run.RunUntil(() => { System.Threading.Thread.Sleep(2); return League.userTournament.phase == 2; }, "waiting phase over", 20000);
                Assert.Equal(2, t.Phase);
                Assert.Contains(run.Log, l => l.StartsWith("tournament_update\n") && l.Contains("\"phase\":2"));
                Assert.True(fight.interactable);
                // The slider holds the same percentage the label shows, divided by 100.
                Assert.Equal(League.LeagueTimerPercents / 100f, timer.value);
                Assert.Equal(League.LeagueTimerPercents + "%", Label(stats, "timerPercents"));

                // The next open of the building goes to the table.
                run.Me.Name = "Renamed";
                UIController.Instance.Get.CloseWindow();
                TapTournamentBuilding();
                run.RunUntil(() => pool[ranked.FindIndex(m => m.UserId == run.Me.Id)].name.text == "Renamed", "table refreshed on open");
                Assert.True(WindowObj(WindowNames.TOURNAMENT_STATISTICS).activeSelf);
                run.AssertNoErrors("102", "104");
            }
        }

        // Joins through the leagues window; the table is open after it.
        static LeagueStatistics Join(GameRun run)
        {
            run.ToMain();
            run.Frames(1);
            TapTournamentBuilding();
            Window<AllLeaguesScript>(WindowNames.TOURNAMENT_ALL_LEAGUES).ToTournament();
            run.RunUntil(() => League.userTournament.id != 0, "joined");
            return Window<LeagueStatistics>(WindowNames.TOURNAMENT_STATISTICS);
        }

        // J46: past the phase end on the player's clock, while the server still holds the phase, the table asks for it once.
        [Fact]
        public void Tournament_TimerPastPhaseEndAsksOnce()
        {
            using (var run = new GameRun())
            {
                // With the server's clock two hours behind, the client sees the phase as over
                // while the server keeps it.
                run.Server.TimeShift = -7200;
                LeagueStatistics stats = Join(run);
                run.Frames(40);
                // The count is taken after the first ask has had forty frames to go out.
                int updates = run.Log.Count(l => l.StartsWith("tournament_update\n"));
                run.Frames(100);
                // A hundred more frames leave the timer full and add no request, so the ask is not
                // repeated each frame.
                Assert.Equal((1f, updates), (GameRun.Field<Slider>(stats, "timer").value, run.Log.Count(l => l.StartsWith("tournament_update\n"))));
                run.AssertNoErrors("104");
            }
        }

        // J47 + J50: the fight search shows both players and the league, the battle is fought, the server records it
        // and the result shows gold and glory; OK goes back to the table with the fight counted.
        [Fact]
        public void LeagueFight_PreviewBattleAndResult()
        {
            using (var run = new GameRun())
            {
                LeagueStatistics stats = Join(run);
                // An hour ahead passes the waiting phase; reopening the table makes it fetch the
                // fighting phase.
                run.Server.TimeShift = 3600;
                UIController.Instance.Get.ActiveWindow(WindowNames.TOURNAMENT_STATISTICS);
                run.RunUntil(() => League.userTournament.phase == 2, "fighting phase");
                int gold = run.Me.Gold, glory = run.Me.Trophies;
                stats.SearchFight();
                run.RunUntil(() => WindowObj(WindowNames.PVP_ENEMY).activeSelf, "enemy preview");
                // The server records the chosen opponent on the player during the search.
                GameServer.Player opp = run.Server.Players[run.Me.PvpOpponent];
                PVPEnemyWindow enemy = Window<PVPEnemyWindow>(WindowNames.PVP_ENEMY);
                var other = GameRun.Field<PVPEnemyWindow.UserData>(enemy, "otherData");
                var mine = GameRun.Field<PVPEnemyWindow.UserData>(enemy, "myData");
                Assert.Equal(new[] { opp.Name, opp.Level.ToString(), opp.Trophies.ToString() },
                    new[] { Label(other, "userName"), Label(other, "level"), Label(other, "rank") });
                Assert.Equal(new[] { run.Me.Name, run.Me.Level.ToString(), glory.ToString() },
                    new[] { Label(mine, "userName"), Label(mine, "level"), Label(mine, "rank") });
                Assert.True(GameRun.Field<GameObject>(enemy, "leagueContainer").activeSelf);
                Assert.Equal("I", Label(enemy, "division"));

                enemy.StartFight();
                run.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "battle", "battle scene");
                Assert.Equal(BattleType.LEAGUE, SceneController.Instance.CurBattleData.BattleType);
                // The battle is played out to the end, hence the long timeout.
                run.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "main" && WindowObj(WindowNames.BATTLE_RESULT).activeSelf,
                    "battle fought, result shown", 40000);
                // A result of 1 is taken as a win, and the member's counters must match it.
                bool won = SceneController.Instance.battleResult.result == 1;
                GameServer.TournamentMember me = run.Me.Tournament.Members.First(m => m.UserId == run.Me.Id);
                Assert.Equal(won ? 1 : 0, me.AttacksWon);
                Assert.Equal(won ? 0 : 1, me.AttacksLose);
                Assert.True(run.Me.Tournament.Members.First(m => m.UserId == opp.Id).Fought);
                PVPResult result = Object.FindObjectOfType<PVPResult>();
                Assert.True(result.gameObject.activeSelf);
                // Glory and coins on the result are the differences from the values taken before
                // the search.
                Assert.Equal((run.Me.Trophies - glory).ToString(), Label(result, "glory"));
                Assert.Equal((run.Me.Gold - gold).ToString(), Label(result, "coins"));
                Assert.True(GameRun.Field<TextMeshProUGUI>(result, "glory").transform.parent.gameObject.activeSelf);

                Object.FindObjectOfType<BattleResultWindow>().OnOk();
                run.RunUntil(() => WindowObj(WindowNames.TOURNAMENT_STATISTICS).activeSelf, "table again");
                stats = Window<LeagueStatistics>(WindowNames.TOURNAMENT_STATISTICS);
                var pool = GameRun.Field<AutoPool<LeagueItem>>(stats, "autoPool");
                // The table row for the player follows the server's ranking.
                int row = run.Server.Ranked(run.Me.Tournament).FindIndex(m => m.UserId == run.Me.Id);
                run.RunUntil(() => pool[row].wins.text == me.AttacksWon.ToString() && pool[row].loses.text == me.AttacksLose.ToString(), "fight counted in the table");

                // Wins against every other member stop the search; once every other member is fought the button is off.
                Assert.True(GameRun.Field<Button>(stats, "fightButton").interactable);
                // Nine wins in a ten-member tournament is a win against every other member, so the
                // next search must send nothing.
                me.AttacksWon = 9;
                UIController.Instance.Get.ActiveWindow(WindowNames.TOURNAMENT_STATISTICS);
                run.RunUntil(() => League.userTournament.members.Any(m => m.attacks_won == 9), "wins shown");
                int searches = run.Log.Count(l => l.StartsWith("tournament_fight_search\n"));
                stats.SearchFight();
                run.Frames(5);
                Assert.Equal(searches, run.Log.Count(l => l.StartsWith("tournament_fight_search\n")));
                // With every member fought, the reopened table turns the fight button off.
                run.Me.Tournament.Members.ForEach(m => m.Fought = true);
                UIController.Instance.Get.ActiveWindow(WindowNames.TOURNAMENT_STATISTICS);
                run.RunUntil(() => !GameRun.Field<Button>(stats, "fightButton").interactable, "fight button off");
                run.AssertNoErrors("104");
            }
        }

        // J48 + J49: the awards window shows the stage, league and each place's reward; once the tournament has ended the
        // building opens the reward for the player's place, which the server pays and which moves the player's league.
        [Fact]
        public void TournamentAwards_InfoThenClaimReward()
        {
            using (var run = new GameRun())
            {
                Join(run);
                UIController.Instance.Get.ActiveWindow(WindowNames.TOURNAMENT_INFO);
                run.Frames(1);
                LeagueAwardsController awards = Window<LeagueAwardsController>(WindowNames.TOURNAMENT_INFO);
                Assert.Equal("Waiting for opponents", awards.tournamentStage.text);
                // About an hour of the waiting phase is left; the pattern allows the timer to have
                // ticked by a second.
                Assert.Matches(@"^(00:59:\d\d|01:00:00)$", awards.timer.text);
                var info = GameRun.Field<LeagueIcoWithName>(awards, "info");
                Assert.Equal(new[] { "BRONZE LEAGUE", "I" }, new[] { info.leagueName.text, info.division.text });
                // Reward per place, first place first.
                Assert.Equal(new[] { "5", "3", "1", "0" }, awards.ranks.Select(r => Label(r, "gems")));
                Assert.Equal(new[] { "500", "300", "200", "50" }, awards.ranks.Select(r => Label(r, "gold")));

                // Both windows wake (the reward one is refused while the tournament runs); key H reloads the main scene, the timer ticks on.
                UIController.Instance.Get.ActiveWindow(WindowNames.TOURNAMENT_REWARD);
                UIController.Instance.Get.CloseWindow();
                Input.PressKey(KeyCode.H);
                // The old awards component compares null once its scene is destroyed, which marks
                // the reload.
                run.RunUntil(() => awards == null && MapData.Instance.Get.FirstCityID != 0, "main reloaded by H");
                run.Frames(25);
                // The component is fetched again from the new scene.
                awards = Window<LeagueAwardsController>(WindowNames.TOURNAMENT_INFO);

                // The tournament ends with the player first and with 150 glory, which is the second division.
                GameServer.Player me = run.Me;
                // Three wins rank the player first; 150 glory falls in the second division.
                me.Tournament.Members.First(m => m.UserId == me.Id).AttacksWon = 3;
                me.Trophies = 150;
                // Two hours ahead passes both phases, so the table's fetch finds the tournament
                // ended.
                run.Server.TimeShift = 7200;
                UIController.Instance.Get.ActiveWindow(WindowNames.TOURNAMENT_STATISTICS);
                run.RunUntil(() => League.userTournament.phase == 3, "tournament ended");
                UIController.Instance.Get.ActiveWindow(WindowNames.TOURNAMENT_INFO);
                Assert.Equal("Tournament ends in", awards.tournamentStage.text);
                int gold = me.Gold, gems = me.Gems;
                UIController.Instance.Get.CloseWindow();

                // Once the tournament has ended the building opens the reward window instead of
                // the table.
                TapTournamentBuilding();
                Assert.True(WindowObj(WindowNames.TOURNAMENT_REWARD).activeSelf);
                LeagueRewardController reward = Window<LeagueRewardController>(WindowNames.TOURNAMENT_REWARD);
                Assert.Equal(new[] { "1", "First place", "500", "5" },
                    new[] { Label(reward, "curPlaceNumber"), Label(reward, "curPlaceName"), Label(reward, "goldAmount"), Label(reward, "crystalsAmount") });
                Assert.Same(MainSceneStorage.GetLeaguePlaceBorder(1), GameRun.Field<Image>(reward, "placeBorder").sprite);
                GameObject content = GameRun.Field<GameObject>(reward, "content");
                // The content stays hidden until the claim is answered.
                Assert.False(content.activeSelf);
                run.RunUntil(() => content.activeSelf, "reward claimed");
                // The paid claim removes the tournament on the server and pays 500 gold and 5 gems
                // for first place.
                Assert.Null(me.Tournament);
                Assert.Equal(new[] { gold + 500, gems + 5, 2 }, new[] { me.Gold, me.Gems, me.LeagueId });
                Assert.Equal(new[] { me.Gold, 2 }, new[] { PlayerData.Instance.gold, PlayerData.Instance.leagueDivision });
                Assert.Equal(new[] { "Bronze", "II" }, new[] { Label(reward, "leagueName"), Label(reward, "division") });

                // The reload must not leave handlers of destroyed windows on these static events.
                Assert.DoesNotContain(LeagueController.OnTimerUpdate.GetInvocationList().Concat(ServerController.OnEndedLeagueUpdate.GetInvocationList()),
                    h => h.Target is Object o && o == null);
                reward.CloseWindow();
                // With the reward claimed and no tournament, the building opens all leagues again,
                // now in division II.
                TapTournamentBuilding();
                Assert.True(WindowObj(WindowNames.TOURNAMENT_ALL_LEAGUES).activeSelf);
                AllLeaguesScript all = Window<AllLeaguesScript>(WindowNames.TOURNAMENT_ALL_LEAGUES);
                Assert.Equal(new[] { "II", "1000", "150" }, new[] { Label(all, "division"), Label(all, "curDivMaxReward"), Label(all, "curPoints") });
                run.AssertNoErrors("104", "206");
            }
        }
    }
}
