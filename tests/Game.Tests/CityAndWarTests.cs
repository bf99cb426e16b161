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
        const int Hour = 3600;

        static bool Shown(WindowNames w)
        {
            GameWindow[] windows = GameRun.Field<GameWindow[]>(UIController.Instance.Get, "gameWindows");
            return GameRun.Field<GameObject>(windows[(int)w], "windowObj").activeSelf;
        }

        static string Text(object target, string field)
        {
            return GameRun.Field<TextMeshProUGUI>(target, field).text;
        }

        static bool Active(object target, string field)
        {
            return GameRun.Field<GameObject>(target, field).activeSelf;
        }

        static string L(string key)
        {
            return LocalizationController.Instance.GetText(key);
        }

        // Starts a battle, lets it run to its end and waits for the result window in the new main scene.
        static void Fight(GameRun run, Action start)
        {
            start();
            run.RunUntil(() => SceneManager.GetActiveScene().name == "battle", "battle scene");
            run.RunUntil(() => SceneManager.GetActiveScene().name == "main" && Shown(WindowNames.BATTLE_RESULT), "result window", 20000);
            run.Errors.RemoveAll(e => e == "move1" || e == "move2");
        }

        static Color Marker(int city)
        {
            return GameRun.Field<Transform>(MapData.Instance.Get.GetMapCity(city), "circle").GetComponent<SpriteRenderer>().color;
        }

        // Served static data: cities 1 and 2 are held by one weak defender, city 3 by three strong ones.
        static void Defenders(string dir)
        {
            string path = Path.Combine(dir, "static.json");
            JsonNode data = JsonNode.Parse(File.ReadAllText(path));
            data["static_version"] = "2";
            JsonArray cities = data["islands"][0]["city"].AsArray();
            for (int i = 0; i < 3; i++)
                cities[i]["npc"] = JsonNode.Parse(i < 2 ? "[{\"unit_id\":1,\"unit_class_id\":0,\"count\":1,\"primary_stat\":1}]"
                    : "[{\"unit_id\":4,\"unit_class_id\":0,\"count\":3,\"primary_stat\":1000}]");
            File.WriteAllText(path, data.ToJsonString());
        }

        // J69 + J70 + J71 + J72 + J73: preview, capture won and lost, build, browse captured cities, collect taxes.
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

                // J69: city 1 (its condition is the start city 0) is open, city 2 hidden; the preview shows the city's terms.
                Assert.Equal(Color.red, Marker(1));
                Assert.Equal(Color.clear, Marker(2));
                CityCapture capture = Object.FindObjectOfType<CityCapture>();
                Camera preview = Object.FindObjectOfType<CamCapture>().GetComponent<Camera>();
                MapData.Instance.Get.GetMapCity(2).Pressed();
                Assert.True(Shown(WindowNames.CITY_CAPTURE));
                Assert.False(GameRun.Field<Button>(capture, "captureButton").interactable);
                MapCity city1 = MapData.Instance.Get.GetMapCity(1);
                city1.Pressed();
                Assert.True(GameRun.Field<Button>(capture, "captureButton").interactable);
                Assert.Equal("Oakford", Text(capture, "cityName"));
                Assert.Equal(L("D_City1"), Text(capture, "desc"));
                Assert.Equal(new[] { "50", "100", "1", "20", "10" }, new[] { "attackPrice", "rewardGold", "rewardCrystals", "rewardExp", "profitGold" }
                    .Select(f => GameRun.Field<Text>(capture, f).text));
                Assert.True(preview.enabled);
                Assert.Equal(city1.transform.localPosition.x, preview.transform.localPosition.x);
                UIController.Instance.Get.CloseWindow();
                Assert.False(preview.enabled);

                // J70: a won capture pays the price, then the reward; markers recolour, taxes are recomputed, the story comes next.
                Fight(run, () =>
                {
                    city1.Pressed();
                    Object.FindObjectOfType<CityCapture>().StartCapture();
                });
                Assert.Contains(me.Cities, c => c.CityId == 1 && c.Captured);
                Assert.Equal(1000 - 50 + 100, me.Gold);
                CityCaptureResult result = Object.FindObjectOfType<CityCaptureResult>();
                Assert.Equal("100", Text(result, "coins"));
                Assert.Equal("1", Text(result, "crystals"));
                Assert.False(Active(result, "looseTextContent"));
                Assert.Equal(Color.white, Marker(1));
                Assert.Equal(Color.red, Marker(2));
                Assert.Equal(10, PlayerData.Instance.taxData.GetTaxPerHour(false));
                Object.FindObjectOfType<BattleResultWindow>().OnOk();
                Assert.True(Shown(WindowNames.STORY_LYNE));

                Fight(run, () =>
                {
                    MapData.Instance.Get.GetMapCity(2).Pressed();
                    Object.FindObjectOfType<CityCapture>().StartCapture();
                });
                Assert.Equal(Color.red, Marker(3));
                int gold = me.Gold;

                // A lost capture keeps the price, shows one of the retreat texts and leaves the map as it was.
                Fight(run, () =>
                {
                    MapData.Instance.Get.GetMapCity(3).Pressed();
                    Object.FindObjectOfType<CityCapture>().StartCapture();
                });
                Assert.Equal(0, SceneController.Instance.battleResult.result);
                Assert.DoesNotContain(me.Cities, c => c.CityId == 3);
                Assert.Equal(gold - 150, me.Gold);
                result = Object.FindObjectOfType<CityCaptureResult>();
                Assert.True(Active(result, "looseTextContent"));
                Assert.Contains(Text(result, "looseText"), Enumerable.Range(1, 7).Select(i => L("L_City_Loose" + i)));
                Assert.Equal(Color.red, Marker(3));
                Assert.False(PlayerData.Instance.citiesData.IsCapturedCity(3));
                Assert.False(UIController.Instance.Get.prepareToStory);
                Object.FindObjectOfType<BattleResultWindow>().OnOk();
                Assert.False(Shown(WindowNames.BATTLE_RESULT));

                // J71: a captured city opens its own window; a type-1 city takes one building, then buying is hidden.
                MapData.Instance.Get.GetMapCity(1).Pressed();
                Assert.True(Shown(WindowNames.CAPTURED_CITY));
                CapturedCityWindow window = Object.FindObjectOfType<CapturedCityWindow>();
                CityBuilding[] cards = GameRun.Field<CityBuilding[]>(window, "buildings");
                Assert.Equal("Oakford", Text(window, "cityName"));
                Assert.Equal("0/1", Text(window, "buildingCount"));
                Assert.All(cards, c => Assert.True(Active(c, "buyObject")));
                Assert.Equal("Market", Text(cards[0], "buildName"));
                gold = me.Gold;
                cards[0].BuildPressed();
                run.RunUntil(() => Text(window, "buildingCount") == "1/1", "building shown");
                Assert.Single(me.Buildings, b => b.BuildingId == 1 && b.CityId == 1);
                Assert.Equal(gold - 200 + 50, me.Gold);
                Assert.Equal(1f, GameRun.Field<Image>(window, "fill").fillAmount);
                Assert.True(Active(cards[0], "buildedObject"));
                Assert.All(cards, c => Assert.False(Active(c, "buyObject")));
                cards[1].BuildPressed();
                run.Frames(5);
                Assert.Equal(1, run.Log.Count(l => l.StartsWith("building_create\n")));

                // J73: browsing wraps over the ids and skips the cities not captured.
                window.ChangeCity(true);
                Assert.Equal("Millbrook", Text(window, "cityName"));
                Assert.Equal("0/1", Text(window, "buildingCount"));
                window.ChangeCity(true);
                Assert.Equal("Oakford", Text(window, "cityName"));
                window.ChangeCity(false);
                Assert.Equal("Millbrook", Text(window, "cityName"));

                // J72: 50 hours of 10 + 20 gold an hour are past the last period (0.4); collecting them restarts the first period.
                window.OpenPanel(true);
                Assert.Equal("600", Text(window, "curTaxCount"));
                Assert.Equal("+30", Text(window, "curTaxPerHour"));
                Assert.Equal("-18", Text(window, "taxMinusAmount"));
                Assert.True(Active(window, "maxMinus"));
                Assert.False(Active(window, "nextMinusTimer"));
                Assert.True(GameRun.Field<Button>(window, "collectButton").interactable);
                gold = me.Gold;
                window.Collect();
                run.RunUntil(() => Text(window, "curTaxCount") == "0", "taxes collected");
                Assert.Equal(gold + 600, me.Gold);
                Assert.Equal(me.Gold, PlayerData.Instance.gold);
                Assert.False(GameRun.Field<Button>(window, "collectButton").interactable);
                Assert.Equal("-0", Text(window, "taxMinusAmount"));
                Assert.False(Active(window, "maxMinus"));
                Assert.True(Active(window, "nextMinusTimer"));
                run.Frames(2);
                Assert.StartsWith("03:5", Text(window, "curTaxTimer"));
                run.AssertNoErrors("102", "104");
            }
        }
    }
}
