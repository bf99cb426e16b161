using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ServerRequests;
using ServerResponces;
using static ServerController.RushSearchType;

namespace Game.Tests
{
    // Issue 10: raids, rush and science (J74-J80), driven through ServerController's calls as their missing windows would make them.
    public class RaidRushScienceTests
    {
        static ServerController SC { get { return ServerController.Instance.Get; } }

        static GameObject WindowObj(WindowNames w)
        {
            return GameRun.Field<GameObject>(GameRun.Field<GameWindow[]>(UIController.Instance.Get, "gameWindows")[(int)w], "windowObj");
        }

        static int Sent(GameRun run, string cmd)
        {
            return run.Log.Count(l => l.StartsWith(cmd + "\n"));
        }

        // Runs until the n-th reply to cmd has been handled.
        static void Await(GameRun run, string cmd, int n = 1)
        {
            run.RunUntil(() => Sent(run, cmd) >= n, cmd + " #" + n);
        }

        static string Label(object target, string field)
        {
            return GameRun.Field<TextMeshProUGUI>(target, field).text;
        }

        static string TopBar(string field)
        {
            return GameRun.Field<Text>(UnityEngine.Object.FindObjectOfType<TopBarController>(true), field).text;
        }

        // Waits for the battle scene, checks it, then lets the battle play out until its result window shows.
        static void Fight(GameRun run, BattleType type, Action inBattle)
        {
            run.RunUntil(() => SceneManager.GetActiveScene().name == "battle" && BattleController.Instance != null && BattleController.Instance.AllHeroes.Count > 0, "battle " + type);
            Assert.Equal(type, SceneController.Instance.CurBattleData.BattleType);
            inBattle();
            run.RunUntil(() => SceneManager.GetActiveScene().name == "main" && WindowObj(WindowNames.BATTLE_RESULT).activeSelf, "result of " + type, 40000);
        }

        static UserUnitTallCard[] Cards()
        {
            return GameRun.Field<UserUnitTallCard[]>(WindowObj(WindowNames.USER_PROFILE).GetComponent<UserProfileWindow>(), "units");
        }

        // J74 + J75: the personal raid is listed, registered, fought against the raid's guard and paid;
        // then, in a clan, the personal list brings the clan list, and the clan raid is registered, fought and reported as a clan raid;
        // a registered raid is back after a new login.
        [Fact]
        public void Raids_ListRegisterFight_PersonalThenClan()
        {
            var updates = new List<bool>();
            Action<bool> onUpdate = updates.Add;
            ServerController.OnRaidUpdate += onUpdate;
            try
            {
                using (var run = new GameRun())
                {
                    run.ToMain();
                    run.Frames(1);
                    RaidData raids = PlayerData.Instance.raidData;
                    SC.GetRaidList(false);
                    Await(run, "raid_personal_list");
                    run.Frames(5);
                    Assert.Equal(new[] { false }, updates);
                    Assert.Equal(0, Sent(run, "raid_clan_list"));
                    Assert.Empty(raids.personalMembers);

                    SC.RaidRegister(1, true);
                    Await(run, "raid_clan_register");
                    Assert.Null(raids.clanRaid);
                    SC.RaidRegister(1, false);
                    Await(run, "raid_personal_register");
                    Assert.Same(StaticData.Instance.Get.GetRaidByLvl(1), raids.personalRaid);
                    Assert.Equal((1, 1), (run.Me.PersonalRaid.RaidId, raids.personalRaid.id));
                    SC.GetRaidList(false);
                    Await(run, "raid_personal_list", 2);
                    Assert.Equal(new[] { run.Me.Id }, raids.personalMembers.Select(m => m.id));
                    Assert.Equal(new[] { false, false, false }, updates);

                    // A captured city gives the personal reward its tax share.
                    run.Me.Cities.Add(new GameServer.UserCity { Id = 9001, CityId = 1, Captured = true });
                    int gold = run.Me.Gold, exp = run.Me.Exp;
                    int reward = (int)(GameServer.Server.I(run.Server.City(1), "tax_gold") * 24 * 0.1);
                    Assert.True(reward > 0);
                    SC.RaidFight(false);
                    Fight(run, BattleType.RAID_PERSONAL, () =>
                    {
                        Assert.Equal(1, LevelInfo.Instance.LevelID);
                        Assert.Equal(1, PlayerData.Instance.otherUser.userData.ID);
                        Assert.Equal(run.Server.Players[1].Units.Where(u => u.InTeam).Select(u => u.UnitId).OrderBy(x => x),
                            BattleController.Instance.AllHeroes.Where(h => h.TeamID == 2).Select(h => h.unitData.unitID).OrderBy(x => x));
                        Assert.False(BattleInterface.Instance.MyTeamUI.RaidInfoPanel.gameObject.activeSelf);
                    });
                    RaidFinishResult result = WindowObj(WindowNames.BATTLE_RESULT).GetComponentInChildren<RaidFinishResult>(true);
                    GameObject[] states = GameRun.Field<GameObject[]>(GameRun.Field<ActiveStateManager>(result, "stateManager"), "states");
                    Assert.True(result.gameObject.activeSelf);
                    Assert.Equal((false, true), (states[0].activeSelf, states[1].activeSelf));
                    Assert.Equal((reward.ToString(), "1000"), (Label(result, "goldAmount"), Label(result, "damageDealed")));
                    Assert.Equal((gold + reward, exp + 50, 1000, (GameServer.Raid)null), (run.Me.Gold, run.Me.Exp, run.Me.RaidPersonalPoints, run.Me.PersonalRaid));
                    Assert.Equal((run.Me.Gold.ToString(), (StaticClasses.Raid)null), (TopBar("goldAmount"), raids.personalRaid));

                    SC.ClanManage("Raiders", "Raid clan", 1, 0, 0, 0, false);
                    run.RunUntil(() => ClanController.IsUserHaveClan, "clan created");
                    updates.Clear();
                    SC.GetRaidList(false);
                    Await(run, "raid_clan_list");
                    Assert.Equal(new[] { false, true }, updates);
                    SC.RaidRegister(1, true);
                    Await(run, "raid_clan_register", 2);
                    Assert.Same(StaticData.Instance.Get.GetRaidByLvl(1), raids.clanRaid);
                    GameServer.Clan clan = run.Server.ClanOf(run.Me);
                    Assert.Equal(new[] { run.Me.Id }, clan.Raid.Members);

                    int items = run.Me.Items.Count;
                    SC.RaidFight(true);
                    Fight(run, BattleType.RAID_CLAN, () => Assert.Equal(0, LevelInfo.Instance.LevelID));
                    Await(run, "raid_clan_finish");
                    Assert.Equal(1, Sent(run, "raid_personal_finish"));
                    Assert.Equal((true, false), (states[0].activeSelf, states[1].activeSelf));
                    Assert.Equal(("0", false), (Label(result, "itemsCounter"), GameRun.Field<GameObject>(result, "itemsButton").GetComponent<Button>().enabled));
                    Assert.Equal((items + 2, 1000, (GameServer.Raid)null), (run.Me.Items.Count, run.Me.RaidClanPoints, clan.Raid));
                    Assert.Null(raids.clanRaid);

                    // A registered raid comes back with the next login.
                    SC.RaidRegister(1, false);
                    Await(run, "raid_personal_register", 2);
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
    }
}
