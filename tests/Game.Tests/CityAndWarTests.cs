using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // Issue 9: clan war (J64-J68), city capture, captured cities and taxes (J69-J73).
    public class CityAndWarTests
    {
        const int Hour = 3600, Day = 24 * Hour;

        static T F<T>(object target, string field) => GameRun.Field<T>(target, field);
        static T Find<T>() where T : Object => Object.FindObjectOfType<T>(true);
        static bool Shown(WindowNames w) => F<GameObject>(F<GameWindow[]>(UIController.Instance.Get, "gameWindows")[(int)w], "windowObj").activeSelf;
        static void Open(WindowNames w) => UIController.Instance.Get.ActiveWindow(w);
        static string Text(object target, string field) => F<TextMeshProUGUI>(target, field).text;
        static string[] Texts(object target, params string[] fields) => fields.Select(f => Text(target, f)).ToArray();
        static bool Active(object target, string field) => F<GameObject>(target, field).activeSelf;
        static bool Interactable(object target, string field) => F<Component>(target, field).GetComponentInParent<Button>().interactable;
        static string L(string key) => LocalizationController.Instance.GetText(key);

        // Starts a battle, lets it run to its end and waits for the result window in the new main scene.
        static void Fight(GameRun run, Action start)
        {
            start();
            run.RunUntil(() => SceneManager.GetActiveScene().name == "battle", "battle scene");
            run.RunUntil(() => SceneManager.GetActiveScene().name == "main" && Shown(WindowNames.BATTLE_RESULT), "result window", 20000);
            run.Errors.RemoveAll(e => e == "move1" || e == "move2");
        }

        // The city's marker tapped, its capture started from the preview.
        static void Capture(GameRun run, int city)
        {
            Fight(run, () =>
            {
                MapData.Instance.Get.GetMapCity(city).Pressed();
                Find<CityCapture>().StartCapture();
            });
        }

        static Color Marker(int city) => F<Transform>(MapData.Instance.Get.GetMapCity(city), "circle").GetComponent<SpriteRenderer>().color;

        // Served static data: cities 1 and 2 are held by one weak defender, city 3 by three strong ones.
        static void Defenders(string dir)
        {
            string path = Path.Combine(dir, "static.json");
            JsonNode data = JsonNode.Parse(File.ReadAllText(path));
            data["static_version"] = "2";
            for (int i = 0; i < 3; i++)
                data["islands"][0]["city"][i]["npc"] = JsonNode.Parse("[{\"unit_id\":" + (i < 2 ? "1,\"count\":1,\"primary_stat\":1" : "4,\"count\":3,\"primary_stat\":1000") + "}]");
            File.WriteAllText(path, data.ToJsonString());
        }

        // J69 + J70 + J71 + J73 + J72: preview, capture won and lost, build, browse the captured cities, collect their taxes.
        [Fact]
        public void Cities_PreviewCaptureBuildBrowseAndTax()
        {
            using (var run = new GameRun(Defenders))
            {
                run.Server.TimeShift = -50 * Hour;
                run.ToMain();
                run.Server.TimeShift = 0;
                run.Frames(1);
                GameServer.Player me = run.Me;

                // J69: city 1 (its condition is the start city 0) is open, city 2 not yet; the preview shows the terms over the city.
                Assert.Equal(new[] { Color.red, Color.clear }, new[] { Marker(1), Marker(2) });
                CityCapture capture = Find<CityCapture>();
                Camera preview = Find<CamCapture>().GetComponent<Camera>();
                MapData.Instance.Get.GetMapCity(2).Pressed();
                Assert.True(Shown(WindowNames.CITY_CAPTURE));
                Assert.False(Interactable(capture, "captureButton"));
                MapCity city1 = MapData.Instance.Get.GetMapCity(1);
                city1.Pressed();
                Assert.True(Interactable(capture, "captureButton"));
                Assert.Equal(new[] { "Oakford", L("D_City1") }, Texts(capture, "cityName", "desc"));
                Assert.Equal(new[] { "50", "100", "1", "20", "10" }, new[] { "attackPrice", "rewardGold", "rewardCrystals", "rewardExp", "profitGold" }
                    .Select(f => F<Text>(capture, f).text));
                Assert.True(preview.enabled);
                Assert.Equal(city1.transform.localPosition.x, preview.transform.localPosition.x);
                UIController.Instance.Get.CloseWindow();
                Assert.False(preview.enabled);

                // J70: a won capture pays the price, then the reward; markers recolour, taxes are recomputed, the story comes next.
                Capture(run, 1);
                Assert.Equal((1000 - 50 + 100, true), (me.Gold, me.Cities.Any(c => c.CityId == 1 && c.Captured)));
                CityCaptureResult result = Find<CityCaptureResult>();
                Assert.Equal(new[] { "100", "1" }, Texts(result, "coins", "crystals"));
                Assert.False(Active(result, "looseTextContent"));
                Assert.Equal(new[] { Color.white, Color.red }, new[] { Marker(1), Marker(2) });
                Assert.Equal(10, PlayerData.Instance.taxData.GetTaxPerHour(false));
                Find<BattleResultWindow>().OnOk();
                Assert.True(Shown(WindowNames.STORY_LYNE));
                Capture(run, 2);

                // A lost capture keeps the price, tells of the retreat, leaves map and story as they were; OK returns to the map.
                int gold = me.Gold;
                Capture(run, 3);
                Assert.Equal((gold - 150, false), (me.Gold, me.Cities.Any(c => c.CityId == 3)));
                result = Find<CityCaptureResult>();
                Assert.True(Active(result, "looseTextContent"));
                Assert.Contains(Text(result, "looseText"), Enumerable.Range(1, 7).Select(i => L("L_City_Loose" + i)));
                Assert.Equal(Color.red, Marker(3));
                Find<BattleResultWindow>().OnOk();
                Assert.False(Shown(WindowNames.BATTLE_RESULT) || Shown(WindowNames.STORY_LYNE) || CamerasController.IsCapital);

                // J71: a captured city opens its own window; a type-1 city takes one building, then buying is hidden.
                MapData.Instance.Get.GetMapCity(1).Pressed();
                Assert.True(Shown(WindowNames.CAPTURED_CITY));
                CapturedCityWindow window = Find<CapturedCityWindow>();
                CityBuilding[] cards = F<CityBuilding[]>(window, "buildings");
                Assert.Equal(new[] { "Oakford", "0/1" }, Texts(window, "cityName", "buildingCount"));
                Assert.All(cards, c => Assert.True(Active(c, "buyObject")));
                gold = me.Gold;
                cards[0].BuildPressed();
                run.RunUntil(() => Text(window, "buildingCount") == "1/1", "building shown");
                Assert.Single(me.Buildings, b => b.BuildingId == 1 && b.CityId == 1);
                Assert.Equal(gold - 200 + 50, me.Gold);
                Assert.True(Active(cards[0], "buildedObject"));
                Assert.All(cards, c => Assert.False(Active(c, "buyObject")));
                cards[1].BuildPressed();
                run.Frames(5);
                Assert.Single(run.Log, l => l.StartsWith("building_create\n"));

                // J73: browsing wraps over the ids and skips the cities not captured.
                window.ChangeCity(true);
                Assert.Equal(new[] { "Millbrook", "0/1" }, Texts(window, "cityName", "buildingCount"));
                window.ChangeCity(true);
                string back = Text(window, "cityName");
                window.ChangeCity(false);
                Assert.Equal(new[] { "Oakford", "Millbrook" }, new[] { back, Text(window, "cityName") });

                // J72: 50 hours of 10 + 20 gold are past the last period (0.4); collecting them starts the first period again.
                window.OpenPanel(true);
                Assert.Equal(new[] { "600", "+30", "-18" }, Texts(window, "curTaxCount", "curTaxPerHour", "taxMinusAmount"));
                Assert.True(Active(window, "maxMinus") && !Active(window, "nextMinusTimer") && Interactable(window, "collectButton"));
                gold = me.Gold;
                window.Collect();
                run.RunUntil(() => Text(window, "curTaxCount") == "0", "taxes collected");
                Assert.Equal((gold + 600, gold + 600), (me.Gold, PlayerData.Instance.gold));
                Assert.Equal("-0", Text(window, "taxMinusAmount"));
                Assert.False(Active(window, "maxMinus") || !Active(window, "nextMinusTimer") || Interactable(window, "collectButton"));
                run.Frames(2);
                Assert.StartsWith("03:5", Text(window, "curTaxTimer"));
                run.AssertNoErrors("102", "104");
            }
        }

        // J64 + J67: a member's war map without a war: daily income of the clan's two zones, the days due, the timer; a day's tax is paid once.
        [Fact]
        public void ClanWarMap_IncomeZonesAndTax()
        {
            using (var run = new GameRun())
            {
                run.Server.TimeShift = -2 * Day;
                run.ToMain();
                GameServer.Player me = run.Me;
                // The capital's war building, tapped: shut without a clan.
                ClanWarButtonState state = Find<ClanWarButtonState>();
                CamerasController.Instance.SwitchLocation(true);
                Vector3 at = CamerasController.Instance.capitalCam.camera.WorldToScreenPoint(state.transform.position);
                Input.SetMouse(at, false);
                Action tap = () => DigitalRubyShared.FingersScript.Instance.Tap(at.x, at.y);
                Assert.Equal("You have no clan", F<TextMeshPro>(state, "label").text);
                tap();
                Assert.False(Shown(WindowNames.CLAN_WAR_MAP));

                GameServer.Clan crows = run.Server.Clans.Values.Single(c => c.Name == "Iron Crows");
                crows.Zones = 2;
                ServerController.Instance.Get.ClanJoin(crows.Id);
                run.RunUntil(() => Shown(WindowNames.CLAN_PROFILE), "clan joined");
                UIController.Instance.Get.CloseWindow();
                Assert.Equal("Clan war", F<TextMeshPro>(state, "label").text);
                tap();
                Assert.True(Shown(WindowNames.CLAN_WAR_MAP));
                ClanWarMap map = Find<ClanWarMap>();
                Assert.Equal(new[] { "300 в день", "3 в день", "300", "3", "00:00:00" },
                    Texts(map, "incomeGoldPerDay", "incomeCrystalsPerDay", "incomeGoldTotal", "incomeCrystalsTotal", "nextCollectTime"));
                Assert.Equal(1f, F<Image>(map, "nextCollectFill").fillAmount);
                Assert.False(Active(map, "clanWarVSPanel") || Active(map, "clanWarInfoPanel"));
                Assert.Equal("Start clan war", Text(map, "startButton"));
                Assert.True(Interactable(map, "startButton"));
                ClanWarCity city = F<ClanWarCity>(map, "clanWarCity");
                Assert.Equal(new[] { true, true, false }, F<GameObject[]>(city, "stages").Select(g => g.activeSelf));
                Assert.True(F<Camera>(city, "cam").enabled);

                // The first collection pays one day; two days later two days are due.
                map.CollectTax();
                run.RunUntil(() => PlayerData.Instance.gold == 1300, "first day paid");
                UIController.Instance.Get.CloseWindow();
                Assert.False(F<Camera>(city, "cam").enabled);
                run.Server.TimeShift = 0;
                Open(WindowNames.CLAN_WAR_MAP);
                Assert.Equal(new[] { "600", "6" }, Texts(map, "incomeGoldTotal", "incomeCrystalsTotal"));
                map.CollectTax();
                run.RunUntil(() => Text(map, "incomeGoldTotal") == "0", "two days paid");
                Assert.Equal((1900, 109, 1900), (me.Gold, me.Gems, PlayerData.Instance.gold));
                Assert.NotEqual("00:00:00", Text(map, "nextCollectTime"));
                Assert.True(F<Image>(map, "nextCollectFill").fillAmount < 1f);

                // Collected today: the server refuses.
                map.CollectTax();
                run.RunUntil(() => run.Errors.Count > 0, "refused");
                Assert.Equal(1900, me.Gold);
                run.AssertNoErrors("104", "227");
            }
        }

        // J66 + J64: a clan that holds two of the three zones wars for the last one; a new login shows that zone's bonus.
        [Fact]
        public void ClanWar_ForTheLastZoneShowsItsBonus()
        {
            using (var run = new GameRun())
            {
                run.ToMain();
                ServerController.Instance.Get.ClanManage("Ours", "Our clan", 1, 0, 0, 0, false);
                run.RunUntil(() => ClanController.IsUserHaveClan, "clan created");
                run.Server.Clans[run.Me.ClanId].Zones = 2;
                Open(WindowNames.CLAN_WAR_MAP);
                Find<ClanWarMap>().ClanWarStart();
                run.RunUntil(() => run.Server.ClanWars.Count == 1, "war started");
                run.Server.TimeShift = 601;
                run.Start();
                run.ToMain();
                Open(WindowNames.CLAN_WAR_MAP);
                ClanWarMap map = Find<ClanWarMap>();
                run.RunUntil(() => Text(map, "curStageName") == "War for the region", "phase 2");
                Assert.Equal(new[] { "300", "3" }, Texts(map, "warForGold", "warForCrystals"));
                run.AssertNoErrors("104");
            }
        }

        // J66 + J68 + J65 + J64: the leader starts a war; its phases, the war table, a fight and its record; the clan ahead takes a zone.
        [Fact]
        public void ClanWar_JoinTableFightAndEnd()
        {
            using (var run = new GameRun())
            {
                run.ToMain();
                GameServer.Player me = run.Me;
                ServerController.Instance.Get.ClanManage("Ours", "Our clan", 1, 0, 0, 0, false);
                run.RunUntil(() => ClanController.IsUserHaveClan, "clan created");
                Open(WindowNames.CLAN_WAR_MAP);
                ClanWarMap map = Find<ClanWarMap>();
                Assert.Equal("110 в день", Text(map, "incomeGoldPerDay"));

                // J66: phase 1, searching: the two clans and their score; the table stays shut.
                map.ClanWarStart();
                run.RunUntil(() => Active(map, "clanWarVSPanel"), "war shown");
                GameServer.ClanWar war = run.Server.ClanWars.Single();
                GameServer.Clan enemy = run.Server.Clans[war.Clan2Id];
                Assert.Equal(new[] { "Searching for opponents", "Ours", enemy.Name, "0 : 0", "War table" },
                    Texts(map, "curStageName", "clan1Name", "clan2Name", "score", "startButton"));
                Assert.Matches("^00:(10:00|09:5.)$", Text(map, "curStageTime"));
                Assert.True(Active(map, "clanWarInfoPanel") && !Active(map, "warForObj") && !Interactable(map, "startButton"));

                // Phase 2: the war for the next zone and its bonus; the table opens.
                run.Server.TimeShift = 601;
                UIController.Instance.Get.CloseWindow();
                Open(WindowNames.CLAN_WAR_MAP);
                run.RunUntil(() => Text(map, "curStageName") == "War for the region", "phase 2");
                Assert.True(Active(map, "warForObj") && Interactable(map, "startButton"));
                Assert.Equal(new[] { "200", "2" }, Texts(map, "warForGold", "warForCrystals"));

                // J68: both clans' members by glory, fight bars out of (members - 1) x clan size.
                map.ClanWarStart();
                Assert.True(Shown(WindowNames.CLAN_WAR));
                ClanWarWindow table = Find<ClanWarWindow>();
                run.RunUntil(() => Text(table, "score") == "0:0", "table filled");
                var members = enemy.Members.Select(m => run.Server.Players[m.UserId]).Append(me).ToList();
                Func<ClanWarMemberCard[]> cards = () => Object.FindObjectsOfType<ClanWarMemberCard>().OrderBy(c => c.transform.GetSiblingIndex()).ToArray();
                Assert.Equal(members.Select(p => p.Trophies).OrderByDescending(g => g).Select(g => g.ToString()), cards().Select(c => Text(c, "glory")));
                Assert.Equal(Enumerable.Range(1, 7).Select(i => i.ToString()), cards().Select(c => Text(c, "placeNum")));
                Func<string, string[]> bars = f => Texts(F<object>(table, "myClanData"), f).Concat(Texts(F<object>(table, "otherClanData"), f)).ToArray();
                Assert.Equal(new[] { "Ours", enemy.Name, "0/6", "0/36" }, bars("clanName").Concat(bars("outOf")));

                // J65: an enemy member is found and fought; the fight counts for the attacker's clan.
                table.SearchOpponent();
                run.RunUntil(() => Shown(WindowNames.PVP_ENEMY), "enemy shown");
                PVPEnemyWindow pvp = Find<PVPEnemyWindow>();
                GameServer.Player opp = run.Server.Players[me.PvpOpponent];
                Assert.Equal(new[] { me.Name, opp.Name }, new[] { "myData", "otherData" }.Select(f => Text(F<object>(pvp, f), "userName")));
                Assert.False(Active(pvp, "leagueContainer"));
                Fight(run, pvp.StartFight);
                int win = SceneController.Instance.battleResult.result;
                Assert.Equal(new[] { me.Id, opp.Id, win }, war.Fights.Single());
                Assert.Equal(new[] { win, 1 - win }, new[] { war.Score1, war.Score2 });
                int reward = win == 1 ? 30 : 10;
                Assert.Equal(reward, me.Gold);
                PVPResult result = Find<PVPResult>();
                Assert.Equal(reward.ToString(), Text(result, "coins"));
                Assert.False(F<TextMeshProUGUI>(result, "glory").transform.parent.gameObject.activeSelf);
                Find<BattleResultWindow>().OnOk();
                Assert.True(Shown(WindowNames.CLAN_PROFILE));

                Open(WindowNames.CLAN_WAR_MAP);
                map = Find<ClanWarMap>();
                run.RunUntil(() => Text(map, "score") == win + " : " + (1 - win), "score on the map");
                map.ClanWarStart();
                table = Find<ClanWarWindow>();
                run.RunUntil(() => Text(table, "score") == win + ":" + (1 - win), "score on the table");
                Assert.Equal(new[] { "1/6", "0/36" }, bars("outOf"));
                Func<GameServer.Player, string[]> row = p => Texts(cards().Single(c => Text(c, "userName") == p.Name), "wins", "losses");
                Assert.Equal(new[] { win + "", 1 - win + "", 1 - win + "", win + "" }, row(me).Concat(row(opp)));

                // The war ends a day later: the clan ahead takes a zone, which the next login shows on the map.
                run.Server.TimeShift = 601 + Day;
                run.Start();
                run.ToMain();
                Assert.Empty(run.Server.ClanWars);
                Assert.Equal(new[] { 1 + win, 2 - win }, new[] { run.Server.Clans[me.ClanId].Zones, enemy.Zones });
                Open(WindowNames.CLAN_WAR_MAP);
                map = Find<ClanWarMap>();
                Assert.False(Active(map, "clanWarVSPanel"));
                Assert.Equal(new[] { "Start clan war", (win == 1 ? 330 : 110) + " в день" }, Texts(map, "startButton", "incomeGoldPerDay"));
                Assert.Equal(1 + win, F<GameObject[]>(F<ClanWarCity>(map, "clanWarCity"), "stages").Count(g => g.activeSelf));
                run.AssertNoErrors("104");
            }
        }
    }
}
