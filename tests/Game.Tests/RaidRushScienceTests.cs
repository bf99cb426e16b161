/*
 * Drives the client through ServerController's request methods against GameRun's in-process
 * server, then checks the same result on three sides: the server's player record, the client's
 * data objects and the labels on screen. Send is the common step: it counts the log entries for
 * one command, makes the call, then runs frames until a new entry shows. Fight waits for the
 * battle scene, runs the given checks inside it, then lets the battle finish until the main
 * scene's result window is open. Tests that subscribe to ServerController's static events remove
 * their handlers in a finally block, so no handler outlives its test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ServerRequests;
using static ServerController.RushSearchType;

namespace Game.Tests
{
    // Issue 10: raids, rush and science (J74-J80), driven through ServerController's calls as their missing windows would make them.
    public class RaidRushScienceTests
    {
        /// <summary>
        /// A getter rather than a stored field, so after run.Start and a new login it returns
        /// whatever instance is current at that moment.
        /// </summary>
        static ServerController SC { get { return ServerController.Instance.Get; } }

        static GameObject WindowObj(WindowNames w)
        {
            // Indexes gameWindows by the enum's integer value, so that array's order has to match
            // WindowNames.
            return GameRun.Field<GameObject>(GameRun.Field<GameWindow[]>(UIController.Instance.Get, "gameWindows")[(int)w], "windowObj");
        }

        static int Sent(GameRun run, string cmd)
        {
            // The "\n" suffix makes cmd match only as the whole first line, so a longer command
            // that merely begins with cmd is not counted.
            return run.Log.Count(l => l.StartsWith(cmd + "\n"));
        }

        // Sends through call and runs until the reply to cmd has been handled.
        static void Send(GameRun run, string cmd, Action call)
        {
            // Counted before the call, so an entry the call adds, even at once, lifts the count
            // above n and ends the wait.
            int n = Sent(run, cmd);
            call();
            // cmd is also the label RunUntil is given for what it waits on.
            run.RunUntil(() => Sent(run, cmd) > n, cmd);
        }

        static string Label(object target, string field)
        {
            return GameRun.Field<TextMeshProUGUI>(target, field).text;
        }

        static string TopBar(string field)
        {
            // The true argument makes FindObjectOfType include inactive objects, so the top bar is
            // found even while it is hidden.
            return GameRun.Field<Text>(UnityEngine.Object.FindObjectOfType<TopBarController>(true), field).text;
        }

        // Waits for the battle scene, checks it, then lets the battle play out until its result window shows.
        static void Fight(GameRun run, BattleType type, Action inBattle)
        {
            // The wait also requires spawned heroes, so inBattle can inspect both teams as soon as
            // it runs.
            run.RunUntil(() => SceneManager.GetActiveScene().name == "battle" && BattleController.Instance != null && BattleController.Instance.AllHeroes.Count > 0, "battle " + type);
            Assert.Equal(type, SceneController.Instance.CurBattleData.BattleType);
            inBattle();
            // Only the result window proves the battle ended, so the wait covers the whole battle,
            // played without input.
            run.RunUntil(() => SceneManager.GetActiveScene().name == "main" && WindowObj(WindowNames.BATTLE_RESULT).activeSelf, "result of " + type, 40000);
        }

        // The raid result panel and its personal [1] / clan [0] states, as the result window shows them now.
        static (RaidFinishResult, GameObject[]) RaidResult()
        {
            // Searching inactive children too, so the panel is found and its active flag can be
            // asserted either way.
            var result = WindowObj(WindowNames.BATTLE_RESULT).GetComponentInChildren<RaidFinishResult>(true);
            return (result, GameRun.Field<GameObject[]>(GameRun.Field<ActiveStateManager>(result, "stateManager"), "states"));
        }

        // J74 + J75: the personal raid is listed, registered, fought against the raid's guard and paid;
        // then, in a clan, the personal list brings the clan list, and the clan raid is registered, fought and reported as a clan raid;
        // a registered raid is back after a new login.
        [Fact]
        public void Raids_ListRegisterFight_PersonalThenClan()
        {
            var updates = new List<bool>();
            // Kept in a variable so the finally block removes exactly the handler added here.
            Action<bool> onUpdate = updates.Add;
            ServerController.OnRaidUpdate += onUpdate;
            try
            {
                using (var run = new GameRun())
                {
                    run.ToMain();
                    run.Frames(1);
                    RaidData raids = PlayerData.Instance.raidData;
                    Send(run, "raid_personal_list", () => SC.GetRaidList(false));
                    // One tuple checks three things at once: a single false update, no clan list
                    // request from a player without a clan, and no members.
                    Assert.Equal(("False", 0, 0), (string.Join(",", updates), Sent(run, "raid_clan_list"), raids.personalMembers.Length));

                    Send(run, "raid_clan_register", () => SC.RaidRegister(1, true));
                    // Without a clan the clan registration leaves clanRaid null.
                    Assert.Null(raids.clanRaid);
                    Send(run, "raid_personal_register", () => SC.RaidRegister(1, false));
                    // Assert.Same: the client keeps the static data's own raid entry for level 1.
                    Assert.Same(StaticData.Instance.Get.GetRaidByLvl(1), raids.personalRaid);
                    Assert.Equal((1, 1), (run.Me.PersonalRaid.RaidId, raids.personalRaid.id));
                    Send(run, "raid_personal_list", () => SC.GetRaidList(false));
                    Assert.Equal(new[] { run.Me.Id }, raids.personalMembers.Select(m => m.id));
                    // Three false updates, one each for the list, the register and the second
                    // list; none so far is true.
                    Assert.Equal(new[] { false, false, false }, updates);

                    // A captured city gives the personal reward its tax share.
                    run.Me.Cities.Add(new GameServer.UserCity { Id = 9001, CityId = 1, Captured = true });
                    int gold = run.Me.Gold, exp = run.Me.Exp;
                    // The multiplication is done in double and truncated by the cast; with a
                    // tax_gold of 50, 50 * 24 * 0.1 gives 120.
                    int reward = (int)(GameServer.Server.I(run.Server.City(1), "tax_gold") * 24 * 0.1);
                    SC.RaidFight(false);
                    Fight(run, BattleType.RAID_PERSONAL, () =>
                    {
                        Assert.Equal(1, LevelInfo.Instance.LevelID);
                        Assert.Equal(1, PlayerData.Instance.otherUser.userData.ID);
                        // The enemy side, team 2, must field exactly player 1's in-team units,
                        // compared as sorted ids.
                        Assert.Equal(run.Server.Players[1].Units.Where(u => u.InTeam).Select(u => u.UnitId).OrderBy(x => x),
                            BattleController.Instance.AllHeroes.Where(h => h.TeamID == 2).Select(h => h.unitData.unitID).OrderBy(x => x));
                        Assert.False(BattleInterface.Instance.MyTeamUI.RaidInfoPanel.gameObject.activeSelf);
                    });
                    var (result, states) = RaidResult();
                    // The personal state [1] is on and the clan state [0] off.
                    Assert.Equal((true, false, true), (result.gameObject.activeSelf, states[0].activeSelf, states[1].activeSelf));
                    Assert.Equal((reward.ToString(), "1000"), (Label(result, "goldAmount"), Label(result, "damageDealed")));
                    // After payout the server clears the personal raid and credits 50 exp and
                    // points equal to the damage shown.
                    Assert.Equal((gold + reward, exp + 50, 1000, (GameServer.Raid)null), (run.Me.Gold, run.Me.Exp, run.Me.RaidPersonalPoints, run.Me.PersonalRaid));
                    Assert.Equal((run.Me.Gold.ToString(), (StaticClasses.Raid)null), (TopBar("goldAmount"), raids.personalRaid));

                    SC.ClanManage("Raiders", "Raid clan", 1, 0, 0, 0, false);
                    run.RunUntil(() => ClanController.IsUserHaveClan, "clan created");
                    updates.Clear();
                    // Send waits for raid_clan_list, the later of the two requests; the updates
                    // then read false for the personal list, then true for the clan one.
                    Send(run, "raid_clan_list", () => SC.GetRaidList(false));
                    Assert.Equal(new[] { false, true }, updates);
                    Send(run, "raid_clan_register", () => SC.RaidRegister(1, true));
                    Assert.Same(StaticData.Instance.Get.GetRaidByLvl(1), raids.clanRaid);
                    GameServer.Clan clan = run.Server.ClanOf(run.Me);
                    Assert.Equal(new[] { run.Me.Id }, clan.Raid.Members);

                    int items = run.Me.Items.Count;
                    SC.RaidFight(true);
                    Fight(run, BattleType.RAID_CLAN, () => Assert.Equal(0, LevelInfo.Instance.LevelID));
                    // The personal finish count stays at the one from the earlier fight, so the
                    // clan fight sent only raid_clan_finish.
                    Assert.Equal((1, 1), (Sent(run, "raid_clan_finish"), Sent(run, "raid_personal_finish")));
                    (result, states) = RaidResult();
                    Assert.Equal((true, false), (states[0].activeSelf, states[1].activeSelf));
                    Assert.Equal(("0", false), (Label(result, "itemsCounter"), GameRun.Field<GameObject>(result, "itemsButton").GetComponent<Button>().enabled));
                    // The server's clan raid is cleared and the player's item count rises by two.
                    Assert.Equal((items + 2, 1000, (GameServer.Raid)null), (run.Me.Items.Count, run.Me.RaidClanPoints, clan.Raid));
                    Assert.Null(raids.clanRaid);

                    // A registered raid comes back with the next login.
                    Send(run, "raid_personal_register", () => SC.RaidRegister(1, false));
                    // No frames are run between the new login and the check, so the raid must
                    // already be set when ToMain returns.
                    run.Start();
                    run.ToMain();
                    Assert.Equal(1, PlayerData.Instance.raidData.personalRaid.id);
                    run.AssertNoErrors("104", "206");
                }
            }
            finally
            {
                ServerController.OnRaidUpdate -= onUpdate;
            }
        }

        // J76 + J77 + J78: the rush history lists a defeat to revenge; revenge, search and re-search each charge and show the
        // opponent's offer; the opponent's cards show their heroes but open no profile; the fight pays out and is listed first.
        [Fact]
        public void Rush_HistorySearchesFightAndResult()
        {
            using (var run = new GameRun())
            {
                run.ToMain();
                run.Frames(1);
                RushController rush = RushController.Instance;
                GameServer.Player me = run.Me, raider = run.Server.Players[7];
                // Player 7 attacked and won 60 before the server's now, so the list must show it
                // as a revenge worth 70 gold.
                me.RushLog.Add(new GameServer.RushFight { Id = 9001, AttackerId = 7, DefenderId = me.Id, Gold = 70, Win = true, Time = run.Server.Now - 60 });
                Send(run, "rush_list", () => SC.LoadRush());
                // Assert.Single both requires exactly one entry and returns it.
                RushController.RushFight lost = Assert.Single(rush.rushList);
                Assert.Equal((RushState.REVENGE, 70, "Player7"), (lost.state, lost.gold, lost.user.name));
                // The raider's in-team units, in order, paired with their levels.
                Assert.Equal(raider.Units.Where(u => u.InTeam).Select(u => (u.UnitId, u.Level)), lost.units.Select(u => (u.unit_id, u.unit_level)));
                UserUnitTallCard[] cards = GameRun.Field<UserUnitTallCard[]>(WindowObj(WindowNames.USER_PROFILE).GetComponent<UserProfileWindow>(), "units");
                cards[0].SetCard(lost.units[0]);
                Assert.Same(MainStorage.Instance.GetHeroStorageByID(lost.units[0].unit_id).GetIco(MainStorage.HeroIcoType.MINI_TALL), cards[0].ico.sprite);
                Assert.Equal(lost.units[0].unit_level.ToString(), cards[0].unitLevel.text);
                cards[0].OpenHero(); // a rush unit has no profile to open
                Assert.False(WindowObj(WindowNames.HERO_PROFILE).activeSelf);

                me.Gold = 15;
                Send(run, "rush_search", () => SC.SearchRushOpponent(SEARCH));
                // With 15 gold a 20-gold search is refused, so no opponent window opens.
                Assert.False(WindowObj(WindowNames.RUSH_OPPONENT).activeSelf);
                me.Gold = 1000;
                // Parallel arrays: revenge and search cost 20, research 10; types hold the enum
                // values as ints.
                int[] prices = { 20, 20, 10 }, types = { (int)REVENGE, (int)SEARCH, (int)RESEARCH };
                string[] cmds = { "rush_fight_revenge", "rush_search", "rush_research" };
                int last = 0;
                for (int i = 0; i < 3; i++)
                {
                    int gold = me.Gold;
                    // The lambda runs inside Send before i advances, so it reads this iteration's
                    // command and type.
                    Send(run, cmds[i], () => SC.SearchRushOpponent((ServerController.RushSearchType)types[i], 7));
                    Assert.True(WindowObj(WindowNames.RUSH_OPPONENT).activeSelf);
                    // Expected gold is compared with the server, the client and the top bar in one
                    // tuple.
                    Assert.Equal((gold - prices[i], me.Gold, me.Gold.ToString()), (me.Gold, PlayerData.Instance.gold, TopBar("goldAmount")));
                    Assert.Equal(me.RushRatings, rush.rushReputation);
                    Assert.Equal((me.RushGoldAvailable, me.RushOpponent), (rush.rushGoldMax, PlayerData.Instance.otherUser.userData.ID));
                    // Revenge must pick raider 7; search and research must pick a player numbered
                    // 3 or lower, each differing from the one before, so after 7 a search may give
                    // 2 and research then 1 or 3.
                    Assert.True(i == 0 ? me.RushOpponent == 7 : me.RushOpponent <= 3 && me.RushOpponent != last);
                    last = me.RushOpponent;
                }
                GameServer.Player opp = run.Server.Players[last];
                // A tenth of the opponent's gold, truncated: 1234 gold gives 123.
                Assert.Equal((int)(opp.Gold * 0.1), rush.rushGoldMax);

                Unit[] team = PlayerData.Instance.otherUser.units;
                cards[0].SetCard(team[0]);
                Assert.Equal((opp.Units.First(u => u.Id == team[0].ID).Level.ToString(), MainStorage.Instance.GetHeroStorageByID(team[0].unitID).GetIco(MainStorage.HeroIcoType.MINI_TALL)),
                    (cards[0].unitLevel.text, cards[0].ico.sprite));
                cards[0].OpenHero();
                Assert.False(WindowObj(WindowNames.HERO_PROFILE).activeSelf);
                // One of the player's own units does open its profile, so the refusals around it
                // come from the unit shown, not the card.
                cards[1].SetCard(PlayerData.Instance.unitsData.playerUnits[0]);
                cards[1].OpenHero();
                Assert.True(WindowObj(WindowNames.HERO_PROFILE).activeSelf);
                UIController.Instance.Get.CloseWindow();
                cards[1].SetCard(lost.units[0]);
                cards[1].OpenHero(); // nor does the hero the card showed before
                Assert.False(WindowObj(WindowNames.HERO_PROFILE).activeSelf);

                int myGold = me.Gold, oppGold = opp.Gold, rating = me.RushAttackerRating;
                // Starts the rush battle directly with the opponent found above.
                ServerController.OnBattleStart(BattleType.RUSH);
                Fight(run, BattleType.RUSH, () => Assert.Equal(last, SceneController.Instance.CurBattleData.EnemyUser.userData.ID));
                bool won = SceneController.Instance.battleResult.result == 1;
                int grabbed = won ? rush.rushGoldMax : 0, change = won ? rush.rushReputation[3] : rush.rushReputation[0];
                // Which side wins is not fixed, so expectations branch: a win takes rushGoldMax
                // and adds rushReputation[3], a loss takes nothing and adds rushReputation[0]; the
                // rating stops at 0, so 5 plus -10 gives 0.
                Assert.Equal((myGold + grabbed, oppGold - grabbed, Math.Max(0, rating + change), won ? 1 : 0), (me.Gold, opp.Gold, me.RushAttackerRating, me.RushWon));
                RushResult result = WindowObj(WindowNames.BATTLE_RESULT).GetComponentInChildren<RushResult>(true);
                Assert.True(result.gameObject.activeSelf);
                // The rating label shows the change actually applied, after the clamp.
                Assert.Equal((grabbed.ToString(), (me.RushAttackerRating - rating).ToString()), (Label(result, "goldReward"), Label(result, "ratingReward")));
                WindowObj(WindowNames.BATTLE_RESULT).GetComponent<BattleResultWindow>().OnOk();
                Assert.False(WindowObj(WindowNames.BATTLE_RESULT).activeSelf);

                Send(run, "rush_list", () => SC.LoadRush());
                // The new fight comes first, the earlier revenge after it.
                Assert.Equal(new[] { (won ? RushState.WIN : RushState.LOOSE, opp.Name), (RushState.REVENGE, "Player7") },
                    RushController.Instance.rushList.Select(f => (f.state, f.user.name)));
                run.AssertNoErrors("104", "206");
            }
        }

        // J79 + J80: each science tree is opened for its price and shown as it stands; a locked upgrade is refused; the choice
        // of a unit science moves the active mark; a new login brings the same research back.
        [Fact]
        public void Science_UpgradeEachTree_ChooseUnitScience_Relogin()
        {
            int updates = 0;
            // Counts OnScienceUpdate events; a refused request must leave the count unchanged.
            Action onUpdate = () => updates++;
            ServerController.OnScienceUpdate += onUpdate;
            try
            {
                using (var run = new GameRun())
                {
                    run.ToMain();
                    run.Frames(1);
                    GameServer.Player me = run.Me;
                    // Opened upgrades by tree (general|skill|unit), the chosen unit science starred.
                    Func<string> opened = () => string.Join("|", PlayerData.Instance.scienceData.sciences.Select(a => string.Join(",", a.Select(x => x.upgrade_id + (x.is_active ? "*" : "")))));
                    var general = ScienceData.ScienceType.GENERAL;

                    Send(run, "science_common_upgrade", () => SC.UpdateScience(4, general));
                    // The refused upgrade sends no update, takes no gold and opens nothing.
                    Assert.Equal((0, 1000, "||"), (updates, me.Gold, opened()));
                    Send(run, "science_common_upgrade", () => SC.UpdateScience(3, general));
                    // Upgrade 3 costs 200 gold: 1000 becomes 800.
                    Assert.Equal((1, 800, "800", "3||"), (updates, me.Gold, TopBar("goldAmount"), opened()));
                    Assert.Equal(2, PlayerData.Instance.scienceData.sciences[0][0].science_branch_id);
                    Send(run, "science_skill_upgrade", () => SC.UpdateScience(1, ScienceData.ScienceType.SKILL));
                    // The skill tree is paid in gems, leaving 95.
                    Assert.Equal((2, 95, "95", "3|1|"), (updates, me.Gems, TopBar("crystalsAmount"), opened()));
                    Send(run, "science_unit_upgrade", () => SC.UpdateScience(31, ScienceData.ScienceType.UNIT));
                    Send(run, "science_unit_upgrade", () => SC.UpdateScience(32, ScienceData.ScienceType.UNIT));
                    // Two unit upgrades take the gems from 95 to 80; the first one opened is
                    // active at once.
                    Assert.Equal((4, 80, "3|1|31*,32"), (updates, me.Gems, opened()));

                    // sciences[2][1] is the second unit science, 32; choosing it moves the star
                    // from 31.
                    Send(run, "science_unit_choice", () => SC.ChoiceUnitScience(PlayerData.Instance.scienceData.sciences[2][1].id));
                    Assert.Equal((5, "3|1|31,32*"), (updates, opened()));
                    // The server's rows of Type 2, in order, show the same move.
                    Assert.Equal(new[] { false, true }, me.Science.Where(x => x.Type == 2).Select(x => x.Active));

                    run.Start();
                    run.ToMain();
                    // Right after the new login the tree, including the star, matches what was set
                    // before.
                    Assert.Equal("3|1|31,32*", opened());
                    run.AssertNoErrors("104", "206");
                }
            }
            finally
            {
                // Removed in finally so the static event holds no handler once this test ends,
                // even after a failed assertion.
                ServerController.OnScienceUpdate -= onUpdate;
            }
        }
    }
}
