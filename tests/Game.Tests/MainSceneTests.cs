using System;
using System.Linq;
using DigitalRubyShared;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // Issue 4: the main scene's capital, global map, gestures and dialogs (J08-J18).
    public class MainSceneTests
    {
        static bool Shown(WindowNames w)
        {
            GameWindow[] windows = GameRun.Field<GameWindow[]>(UIController.Instance.Get, "gameWindows");
            return GameRun.Field<GameObject>(windows[(int)w], "windowObj").activeSelf;
        }

        // A finger tap on the object through the active camera, pointer at the finger; true if it opened w (closed again).
        static bool TapOpens(Component target, WindowNames w)
        {
            CamerasController cams = CamerasController.Instance;
            Vector3 p = (CamerasController.IsCapital ? cams.capitalCam : cams.globalCam).camera.WorldToScreenPoint(target.transform.position);
            Input.SetMouse(p, false);
            FingersScript.Instance.Tap(p.x, p.y);
            bool shown = Shown(w);
            if (shown)
                UIController.Instance.Get.CloseWindow();
            return shown;
        }

        static Transform Building(string name)
        {
            return Object.FindObjectsOfType<BoxCollider>().First(c => c.name == name).transform;
        }

        static string Label(string building)
        {
            return GameRun.Field<TextMeshPro>(Building(building).GetComponent<CapitalButtonStateBase>(), "label").text;
        }

        static Color Marker(int cityId)
        {
            return GameRun.Field<Transform>(MapData.Instance.Get.GetMapCity(cityId), "circle").GetComponent<SpriteRenderer>().color;
        }

        static string ButtonText()
        {
            return GameRun.Field<TextMeshProUGUI>(CamerasController.Instance, "capitalButtonText").text;
        }

        static GameObject UI(string field)
        {
            return GameRun.Field<GameObject>(UIController.Instance.Get, field);
        }

        static int[] IslandCities(GameRun run, int index)
        {
            return run.Server.T("islands")[index]["city"].AsArray().Select(c => (int)c["id"]).ToArray();
        }

        // A reloaded main scene uses its own objects: its dialog opens and its arrow points at the island's first open city.
        static void AssertWiredToItself(int firstCity)
        {
            DialogueWindow dialogue = GameRun.Field<DialogueWindow>(MessageController.Instance, "dialogueWindow");
            MessageController.Instance.ShowDialogue("Title", "Text", () => { });
            Assert.True(dialogue != null && dialogue.gameObject.activeInHierarchy);
            MessageController.Instance.CloseDialogues();
            Assert.Same(MapData.Instance.Get.GetMapCity(firstCity).transform, GameRun.Field<Transform>(Object.FindObjectOfType<ArrowController>(), "targetCity"));
        }

        // The running tweens on this transform, as the DOTween stand-in's runner holds them.
        static int Tweens(Transform target)
        {
            MonoBehaviour runner = Object.FindObjectsOfType<MonoBehaviour>().First(b => b.GetType().Name == "DOTweenRunner");
            return GameRun.Field<System.Collections.IList>(runner, "tweens").Cast<object>().Count(t => GameRun.Field<Object>(t, "target") == target);
        }

        static void Relogin(GameRun run)
        {
            run.Start();
            run.ToMain();
            run.Frames(1);
        }

        // J08 start + J10 + J11: a new player's tutorial shows the capital; taps open buildings unless their state or the UI stops them.
        [Fact]
        public void Capital_TapsOpenBuildingsUnlessInactiveOrOverUI()
        {
            using (var run = new GameRun())
            {
                run.ToMain();
                run.Frames(1);
                Assert.True(CamerasController.IsCapital);
                Assert.Equal("World map", ButtonText());
                Assert.Equal("Hire heroes", Label("HIRE_UNITS"));
                Assert.Equal("You have no clan", Label("CLAN_WAR_MAP"));
                Assert.True(TapOpens(Building("HIRE_UNITS"), WindowNames.HIRE_UNITS));
                Assert.False(TapOpens(Building("CLAN_WAR_MAP"), WindowNames.CLAN_WAR_MAP));
                Assert.True(TapOpens(Building("ClanHall"), WindowNames.CLAN_SEARCH));
                Assert.True(TapOpens(Building("TOURNAMENT_ALL_LEAGUES"), WindowNames.TOURNAMENT_ALL_LEAGUES));

                // A panel of the interface over the quest hall takes the tap.
                Transform quests = Building("QUESTS");
                GameObject panel = new GameObject("Panel");
                panel.AddComponent<RectTransform>().SetParent(UI("ingameUI").transform, false);
                panel.transform.position = CamerasController.Instance.capitalCam.camera.WorldToScreenPoint(quests.position);
                panel.AddComponent<Image>();
                Assert.False(TapOpens(quests, WindowNames.QUESTS));
                Object.Destroy(panel);
                run.Frames(1);
                Assert.True(TapOpens(quests, WindowNames.QUESTS));

                // Ten heroes and a clan: hiring turns inactive, the clan war and the clan hall lead to the own clan.
                for (int unit = 3; unit <= 10; unit++)
                    run.Server.AddUnit(run.Me, unit, 1, -1);
                GameServer.Clan clan = run.Server.Clans.Values.First();
                run.Server.JoinClan(clan, run.Me, GameServer.Server.RoleMember);
                Relogin(run);
                Assert.Equal("All heroes hired", Label("HIRE_UNITS"));
                Assert.Equal("Clan war", Label("CLAN_WAR_MAP"));
                Assert.False(TapOpens(Building("HIRE_UNITS"), WindowNames.HIRE_UNITS));
                Assert.True(TapOpens(Building("CLAN_WAR_MAP"), WindowNames.CLAN_WAR_MAP));
                Assert.True(TapOpens(Building("ClanHall"), WindowNames.CLAN_PROFILE));
                run.RunUntil(() => run.Log.Any(l => l.StartsWith("clan_get_members\n") && l.Contains("clan_id:" + clan.Id + ";")), "own clan's members asked for");
                run.AssertNoErrors("104");
            }
        }

        // J08 + J09 + J12 + J13: capital pan with parallax, switch to the map, pan and zoom within bounds, the arrow and its glide.
        [Fact]
        public void Map_SwitchPanZoomParallaxAndArrowGlide()
        {
            using (var run = new GameRun())
            {
                run.ToMain();
                run.Frames(1);
                CamerasController cams = CamerasController.Instance;
                Transform capitalCam = cams.capitalCam.camera.transform, globalCam = cams.globalCam.camera.transform;

                // Capital: no zoom; a swipe left glides the view right up to its bound, layers shift against it, hidden ones stay.
                FingersScript.Instance.Scale(960, 540, 1.5f);
                run.Frames(1);
                Assert.Equal(new Vector3(0, 0, -10), capitalCam.position);
                ParallaxObject[] layers = GameRun.Field<ParallaxObject[]>(Object.FindObjectOfType<CapitalParallax>(), "parallaxObjects");
                layers[1].gameObject.SetActive(false);
                FingersScript.Instance.Pan(960, 540, -500, 0);
                run.Frames(10);
                float x = capitalCam.position.x;
                Assert.InRange(x, 4f, 6f);
                Assert.Equal(-x * 0.5f, layers[0].transform.position.x, 3);
                run.Frames(30);
                Assert.Equal(12f, capitalCam.position.x);
                Assert.Equal(-6f, layers[0].transform.position.x, 3);
                Assert.Equal(0f, layers[1].transform.position.x);

                cams.SwitchLocation();
                Assert.False(CamerasController.IsCapital);
                Assert.Equal("Capital", ButtonText());
                Assert.True(cams.globalCam.camActiveObjs.All(o => o.activeSelf));
                Assert.False(cams.capitalCam.camActiveObjs.Any(o => o.activeSelf));

                // Map: a pan glides on after release up to the bound; pinches lower the camera down to the closest zoom.
                FingersScript.Instance.Pan(960, 540, 1000, 0);
                run.Frames(10);
                Assert.InRange(globalCam.position.x, -11f, -9f);
                run.Frames(30);
                Assert.Equal(-25f, globalCam.position.x);
                for (int i = 0; i < 40; i++)
                {
                    FingersScript.Instance.Scale(960, 540, 1.5f);
                    run.Frames(1);
                }
                Assert.Equal(10f, globalCam.position.y, 3);
                FingersScript.Instance.Pan(960, 540, -1000, 0);
                run.Frames(60);
                Assert.Equal(25f, globalCam.position.x);

                // The first city is off screen to the left: the arrow sits on the left edge.
                ArrowController arrowController = Object.FindObjectOfType<ArrowController>();
                GameObject arrow = arrowController.transform.GetChild(0).gameObject;
                Assert.True(arrow.activeInHierarchy);
                Assert.Equal(-50f, arrow.transform.localPosition.x, 3);

                // "Go there" glides towards the city; a click stops it, a second press reaches the city in 3 s.
                Transform city = MapData.Instance.Get.GetMapCity(1).transform;
                arrowController.MoveToCurrnet();
                run.Frames(10);
                Input.SetMouse(new Vector3(960, 540), true);
                run.Frames(1);
                Input.SetMouse(new Vector3(960, 540), false);
                float stopped = globalCam.position.x;
                run.Frames(30);
                Assert.Equal(stopped, globalCam.position.x);
                Assert.InRange(stopped, city.position.x + 1, 24f);
                arrowController.MoveToCurrnet();
                run.Frames(61);
                Assert.Equal(new Vector3(city.position.x, 10f, city.position.z - 7), globalCam.position);

                // Pinched back up to the highest view, a pan moves the camera at the fastest pan speed.
                for (int i = 0; i < 30; i++)
                {
                    FingersScript.Instance.Scale(960, 540, 0.5f);
                    run.Frames(1);
                }
                Assert.Equal(40f, globalCam.position.y, 3);
                FingersScript.Instance.Pan(960, 540, 1000, 0);
                Assert.Equal(-35f, cams.globalCam.camRigidbody.velocity.x, 3);
                run.AssertNoErrors("104");
            }
        }

        // Map join + J14 + J15 + J16 + J18: the island's cities with water and bounds, their colours and taps, then the next island.
        [Fact]
        public void Map_CitiesColoursTapsAndNextIsland()
        {
            using (var run = new GameRun())
            {
                run.ToMain();
                run.Frames(1);
                CamerasController cams = CamerasController.Instance;
                cams.SwitchLocation();
                int[] island1 = IslandCities(run, 0);
                Assert.Equal(island1, Object.FindObjectsOfType<MapCity>().Select(c => c.ID).OrderBy(i => i));
                Assert.Equal((island1.Min(), island1.Max()), (MapData.Instance.Get.FirstCityID, MapData.Instance.Get.LastCityID));

                // Water and coast ring the cities; the water scrolls and the foam pulses between 1 and 5.
                WaterCoastController water = Object.FindObjectOfType<WaterCoastController>();
                Vector3[] tiles = water.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.position).ToArray();
                Assert.Equal(16 + 44, tiles.Length);
                Assert.All(tiles, p => Assert.True(Math.Abs(p.x) > 15 || Math.Abs(p.z) > 10));
                Assert.True(tiles.Min(p => p.x) < -15 && tiles.Max(p => p.x) > 15 && tiles.Min(p => p.z) < -10 && tiles.Max(p => p.z) > 10);
                Material waterMat = GameRun.Field<Material>(water, "mat"), foam = GameRun.Field<Material[]>(water, "coasts")[0];
                float move = waterMat.GetFloat("_PositionMove");
                Transform circle = GameRun.Field<Transform>(MapData.Instance.Get.GetMapCity(1), "circle");
                float turn = circle.localEulerAngles.z;
                run.Frames(5);
                Assert.True(waterMat.GetFloat("_PositionMove") > move);
                Assert.NotEqual(turn, circle.localEulerAngles.z);
                Assert.InRange(foam.GetFloat("_foam_delta"), 1.01f, 5f);
                // The city turned off and on again (the map reopened) still turns its circle by one tween.
                circle.parent.gameObject.SetActive(false);
                circle.parent.gameObject.SetActive(true);
                run.Frames(1);
                Assert.Equal(1, Tweens(circle));

                // New player: only the first city is open to attack; tapping it opens its capture window.
                Assert.Equal(Color.red, Marker(1));
                Assert.All(island1.Skip(1), id => Assert.Equal(Color.clear, Marker(id)));
                Assert.True(TapOpens(MapData.Instance.Get.GetMapCity(1), WindowNames.CITY_CAPTURE));
                Assert.Equal("Oakford", GameRun.Field<TextMeshProUGUI>(CityCapture.Instance.Get, "cityName").text);
                Assert.False(UI("nextIslandButon").activeSelf);

                // All but the capital captured: white markers, the capital red, a captured city opens its own window, no next island yet.
                foreach (int id in island1.Take(island1.Length - 1))
                    run.Me.Cities.Add(new GameServer.UserCity { Id = run.Server.NextId(), CityId = id, Captured = true });
                Relogin(run);
                Assert.All(island1.Take(island1.Length - 1), id => Assert.Equal(Color.white, Marker(id)));
                Assert.Equal(Color.red, Marker(island1.Max()));
                Assert.False(UI("nextIslandButon").activeSelf);
                CamerasController.Instance.SwitchLocation(false);
                Assert.True(TapOpens(MapData.Instance.Get.GetMapCity(2), WindowNames.CAPTURED_CITY));

                // The capital captured: the next-island button shows; its dialog can be cancelled, OK sails on to a fresh map.
                run.Me.Cities.Add(new GameServer.UserCity { Id = run.Server.NextId(), CityId = island1.Max(), Captured = true });
                Relogin(run);
                Assert.True(UI("nextIslandButon").activeSelf);
                DialogueWindow dialogue = GameRun.Field<DialogueWindow>(MessageController.Instance, "dialogueWindow");
                MapData.Instance.Get.ChangeIslandUI();
                Assert.True(dialogue.gameObject.activeSelf);
                Assert.Equal("Warning", GameRun.Field<TextMeshProUGUI>(dialogue, "windowTitle").text);
                Assert.Equal("Sail to the next island? You cannot come back.", GameRun.Field<TextMeshProUGUI>(dialogue, "messageLabel").text);
                Assert.True(GameRun.Field<GameObject[]>(dialogue, "buttons").All(b => b.activeSelf));
                dialogue.OnCancel();
                Assert.False(dialogue.gameObject.activeSelf);
                run.Frames(5);
                Assert.Equal(1, run.Me.IslandId);

                MapData.Instance.Get.ChangeIslandUI();
                dialogue.OnOK();
                run.RunUntil(() => dialogue == null && MapData.Instance.Get.FirstCityID != 0, "main reloaded on the next island");
                int[] island2 = IslandCities(run, 1);
                Assert.Equal(2, run.Me.IslandId);
                Assert.Equal((island2.Min(), island2.Max()), (MapData.Instance.Get.FirstCityID, MapData.Instance.Get.LastCityID));
                Assert.Equal(Color.red, Marker(island2.Min()));
                Assert.False(UI("nextIslandButon").activeSelf);
                AssertWiredToItself(island2.Min());

                // J92: key H reloads the main scene, wired to itself again.
                MapData map = MapData.Instance.Get;
                Input.PressKey(KeyCode.H);
                run.RunUntil(() => map == null && MapData.Instance.Get.FirstCityID != 0, "main reloaded by H");
                AssertWiredToItself(island2.Min());
                run.AssertNoErrors("104");
            }
        }

        // J17 + J18: a held element shows its hint after 0.7 s of continuous hold; a dialog shows only the buttons with callbacks.
        [Fact]
        public void Messages_LongPressHintAndDialogue()
        {
            using (var run = new GameRun())
            {
                run.ToMain();
                run.Frames(1);
                LongPressHint hint = GameRun.Field<LongPressHint>(MessageController.Instance, "longPressHint");
                Vector3 at = Object.FindObjectOfType<LongPressTrigger>().transform.position + new Vector3(10, -10, 0);
                Input.SetMouse(at, true);
                run.Frames(10);
                Input.SetMouse(at, false);
                run.Frames(1);
                Input.SetMouse(at, true);
                run.Frames(10);
                Assert.False(hint.gameObject.activeSelf);
                run.Frames(6);
                Assert.True(hint.gameObject.activeSelf);
                Assert.Equal("Gold buys buildings", GameRun.Field<TextMeshProUGUI>(hint, "messageLabel").text);
                // Aligned by its top-left corner (the trigger's default), the pivot is that corner.
                Vector2 pivot = hint.GetComponent<RectTransform>().pivot;
                Assert.Equal((0f, 1f), (pivot.x, pivot.y));
                Input.SetMouse(at, false);
                run.Frames(1);
                Assert.False(hint.gameObject.activeSelf);

                DialogueWindow dialogue = GameRun.Field<DialogueWindow>(MessageController.Instance, "dialogueWindow");
                GameObject[] buttons = GameRun.Field<GameObject[]>(dialogue, "buttons");
                int oks = 0;
                MessageController.Instance.ShowDialogue("Title", "Text", () => oks++);
                Assert.True(dialogue.gameObject.activeSelf && buttons[0].activeSelf);
                Assert.False(buttons[1].activeSelf);
                dialogue.OnOK();
                Assert.Equal(1, oks);
                Assert.True(dialogue.gameObject.activeSelf);
                MessageController.Instance.CloseDialogues();
                Assert.False(dialogue.gameObject.activeSelf);
                run.AssertNoErrors("104");
            }
        }
    }
}
