/*
 * Checks the game's start-up and its main-scene window shell by running it in a GameRun and
 * watching the loading screen, the logged server requests and the saved files. WatchLoading polls
 * the LoadingController's step and percent labels each frame through Note, which keeps only
 * changes. His picks the logged hi requests, which the tests compare against the fake server's
 * versions. Some tests first rewrite the served static.json through the GameRun constructor's
 * callback, to serve a newer version or a quest group without quests. The window test opens
 * windows through ButtonEnum, UIController and WindowTop, and AssertTrail checks the breadcrumb.
 */
using System;
using System.Collections.Generic;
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
    // Issue 3: start-up (J01-J05) and the main-scene shell (J06-J07).
    public class StartTests
    {
        static bool StaticParsed
        {
            // True once StaticData exists and holds at least one unit, the point at which static
            // loading counts as finished.
            get { return StaticData.Instance.Get != null && StaticData.Instance.Get.unitsData.Count > 0; }
        }

        // Runs until done, noting every loading step label (without its dots) and percent label the player saw, in order.
        static (List<string> steps, List<string> percents) WatchLoading(GameRun run, Func<bool> done, string what)
        {
            // Takes the LoadingController present at the call, so it must be called while the
            // loading scene is up.
            LoadingController loading = Object.FindObjectOfType<LoadingController>();
            TextMeshProUGUI step = GameRun.Field<TextMeshProUGUI>(loading, "loadingStepText");
            TextMeshProUGUI percent = GameRun.Field<TextMeshProUGUI>(loading, "loadPercents");
            var steps = new List<string>();
            var percents = new List<string>();
            run.RunUntil(() =>
            {
                // Dots are trimmed so "Loading language." and "Loading language..." count as one
                // step; null text becomes empty and is skipped.
                Note(steps, (step.text ?? "").Trim('.'));
                Note(percents, percent.text ?? "");
                return done();
            }, what);
            return (steps, percents);
        }

        static void Note(List<string> seen, string text)
        {
            // Skips empty text and repeats of the last entry, so a label held for many frames
            // appears once; a label that comes back after another one is added again.
            if (text != "" && (seen.Count == 0 || seen[seen.Count - 1] != text))
                seen.Add(text);
        }

        // The "hi" requests as ServerController logged them: command, form fields, reply.
        static List<string> His(GameRun run)
        {
            // Each logged entry starts with the command name and a newline, so the prefix picks
            // the hi requests only.
            return run.Log.Where(l => l.StartsWith("hi\n")).ToList();
        }

        // J01 + J03: first start sends hi, gets 104, downloads the language file, says hi again and parses the static data.
        [Fact]
        public void FirstBoot_HandshakeDownloadsLanguageAndParsesStatic()
        {
            using (var run = new GameRun())
            {
                var seen = WatchLoading(run, () => StaticParsed, "static data parsed");

                // No "Load game data" step: the client's static version matches the server's, so
                // only the language download shows.
                Assert.Equal(new[] { "Loading language", "Loading user data" }, seen.steps);
                List<string> his = His(run);
                Assert.Equal(2, his.Count);
                // The first hi sends locale_version 0, as no language is stored yet, and is
                // answered with error 104; the second sends the server's locale version and gets
                // ok.
                Assert.Contains("static_version:" + run.Server.StaticVersion + ";client_version:1;locale_version:0;", his[0]);
                Assert.EndsWith("{\"status\":\"error\",\"id\":\"104\"}", his[0]);
                Assert.Contains("locale_version:" + run.Server.LocaleVersion + ";", his[1]);
                Assert.EndsWith("{\"status\":\"ok\"}", his[1]);

                Assert.Equal(run.Server.T("units").Count, StaticData.Instance.Get.unitsData.Count);
                Assert.Equal(run.Server.T("leagues").Count, StaticData.Instance.Get.leagues.Count);
                // Each of the two tournament cooldowns reads 3600.
                Assert.Equal(new[] { 3600, 3600 }, GameRun.Field<int[]>(LeagueController.Instance.Get, "tournamentCooldowns"));

                Assert.Equal(File.ReadAllText(Path.Combine(GameRun.RepoData, "locale", "EN.json")),
                    File.ReadAllText(Path.Combine(run.GameData, "localization.json")));
                // The stored locale version is what later hi requests send.
                Assert.Equal(run.Server.LocaleVersion, PlayerPrefsController.LocalizationVersion);
                Assert.Equal("Hire Heroes", LocalizationController.Instance.GetText("L_HIRE_UNITS"));
                run.AssertNoErrors("104");
            }
        }

        // J02: the server serves a newer static file; the client downloads it, keeps it with its version and parses it.
        [Fact]
        public void NewerServedStatic_IsDownloadedKeptAndParsed()
        {
            using (var run = new GameRun(dir =>
            {
                string path = Path.Combine(dir, "static.json");
                // Raises the served static_version to 2 and changes one constant, so the parsed
                // value shows the downloaded file was used rather than the client's own.
                File.WriteAllText(path, File.ReadAllText(path).Replace("{\"static_version\":\"1\",", "{\"static_version\":\"2\",")
                    .Replace("\"name\":\"CLAN_CREATE_GOLD_PRICE\",\"value\":1000", "\"name\":\"CLAN_CREATE_GOLD_PRICE\",\"value\":2500"));
            }))
            {
                Assert.Equal(2, run.Server.StaticVersion);
                var seen = WatchLoading(run, () => StaticParsed, "static data parsed");

                // "Load game data" now comes first, and its percent label reaches 100%.
                Assert.Equal(new[] { "Load game data", "Loading language", "Loading user data" }, seen.steps);
                Assert.Contains("100%", seen.percents);
                List<string> his = His(run);
                Assert.Contains("static_version:1;", his[0]);
                // The first hi sends version 1 and gets error 102; the last one sends 2 and gets
                // ok.
                Assert.EndsWith("{\"status\":\"error\",\"id\":\"102\"}", his[0]);
                Assert.Contains("static_version:2;", his[his.Count - 1]);
                Assert.EndsWith("{\"status\":\"ok\"}", his[his.Count - 1]);

                // The downloaded file is kept unchanged in GAME_DATA, and its version is saved.
                Assert.Equal(File.ReadAllText(Path.Combine(run.Server.DataDir, "static.json")), File.ReadAllText(Path.Combine(run.GameData, "static.json")));
                Assert.Equal("2", PlayerPrefsController.StaticDataVersion);
                Assert.Equal(2500f, StaticData.Instance.Get.GetConst("CLAN_CREATE_GOLD_PRICE"));
                run.AssertNoErrors("102", "104");
            }
        }

        // J04 + J05: the first start registers, logs in and enters main; a second start with the same GAME_DATA logs in as the same player,
        // keeping the name the player has set since.
        [Fact]
        public void SignIn_RegistersOnceThenLogsInAsSamePlayer()
        {
            using (var run = new GameRun())
            {
                // Waits for main to load and for LoadingScene to unload, so both the switch and
                // the clean-up are covered.
                var seen = WatchLoading(run, () => SceneManager.GetSceneByName("main").isLoaded && !SceneManager.GetSceneByName("LoadingScene").isLoaded,
                    "main loaded, LoadingScene gone");

                Assert.Equal(new[] { "Loading language", "Loading user data", "Level loading" }, seen.steps);
                Assert.Equal("main", SceneManager.GetActiveScene().name);
                Assert.Equal(1, SceneManager.sceneCount);
                Assert.True(Object.FindObjectOfType<LoadingController>() == null);
                // Exactly one of each manager is left once the scene switch is done.
                Assert.Single(Object.FindObjectsOfType<ServerController>());
                Assert.Single(Object.FindObjectsOfType<StaticData>());
                Assert.Single(Object.FindObjectsOfType<LocalizationController>());
                Assert.Single(Object.FindObjectsOfType<LeagueController>());
                UIController ui = UIController.Instance.Get;
                Assert.True(GameRun.Field<GameObject>(ui, "ingameUI").activeInHierarchy);
                // The HUD is shown, and the window header stays hidden until a window opens.
                Assert.False(ui.windowTop.gameObject.activeSelf);

                int id = PlayerData.Instance.ID;
                Assert.Equal(id, PlayerPrefsController.PlayerID);
                // One non-bot player exists on the server; all the others are bots.
                Assert.Single(run.Server.Players.Values, p => !p.IsBot);
                Assert.False(run.Me.IsBot);
                Assert.Equal(run.Me.AuthKey, ServerController.AuthKey);
                Assert.Equal(1, run.Log.Count(l => l.StartsWith("register\n")));
                // Kept to show the next login gets a new key.
                string firstKey = run.Me.AuthKey;
                Assert.Equal("Player" + id, run.Me.Name);
                // Renamed on the server side, so the second start must keep the server's name and
                // not reset it.
                run.Me.Name = "Renamed";

                run.Start();
                run.ToMain();

                Assert.Equal(id, PlayerData.Instance.ID);
                Assert.Single(run.Server.Players.Values, p => !p.IsBot);
                Assert.Equal(1, run.Log.Count(l => l.StartsWith("register\n")));
                // Same id and still one register request, but a fresh AuthKey, which the client
                // now holds.
                Assert.NotEqual(firstKey, run.Me.AuthKey);
                Assert.Equal(run.Me.AuthKey, ServerController.AuthKey);
                // Five frames give any rename request time to run before the name is checked.
                run.Frames(5);
                Assert.Equal("Renamed", run.Me.Name);
                run.AssertNoErrors("104");
            }
        }

        // J06 + J07: the top bar shows the server's gold, crystals and level; windows open with header and breadcrumb, go back and close.
        [Fact]
        public void MainWindows_OpenGoBackAndCloseUnderHeader()
        {
            using (var run = new GameRun())
            {
                run.ToMain();
                run.Frames(1);
                GameServer.Player me = run.Me;
                TopBarController top = Object.FindObjectOfType<TopBarController>();
                Assert.Equal(me.Gold.ToString(), top.goldAmount.text);
                Assert.Equal(me.Gems.ToString(), top.crystalsAmount.text);
                Assert.Equal(me.Level.ToString(), top.level.text);

                UIController ui = UIController.Instance.Get;
                WindowTop header = ui.windowTop;
                GameWindow[] windows = GameRun.Field<GameWindow[]>(ui, "gameWindows");
                Func<WindowNames, bool> shown = w => GameRun.Field<GameObject>(windows[(int)w], "windowObj").activeSelf;
                TextMeshProUGUI[] stages = GameRun.Field<TextMeshProUGUI[]>(header, "nameStages");
                GameObject back = GameRun.Field<GameObject>(header, "backButton");
                GameObject hud = GameRun.Field<GameObject>(ui, "ingameUI");
                GameObject bg = GameRun.Field<GameObject>(ui, "BG");

                // A ButtonEnum built at runtime, with curWindow set through Scenes.Set, opens Clan
                // Search the way a scene button would.
                ButtonEnum button = new GameObject("ClanSearchButton").AddComponent<ButtonEnum>();
                Scenes.Set(button, "curWindow", WindowNames.CLAN_SEARCH);
                button.ButtonClick();
                run.Frames(1);
                Assert.True(shown(WindowNames.CLAN_SEARCH));
                Assert.True(header.gameObject.activeSelf);
                Assert.True(bg.activeSelf);
                // With a window open the HUD hides and the header and background show; a single
                // window in the trail has no back button.
                Assert.False(hud.activeSelf);
                Assert.False(back.activeSelf);
                AssertTrail(stages, "Clan Search");
                Assert.Equal(me.Gold.ToString(), GameRun.Field<Text>(header, "goldAmount").text);
                Assert.Equal(me.Gems.ToString(), GameRun.Field<Text>(header, "crystalsAmount").text);

                // Opening a second window stacks it: the first hides, the back button shows and
                // the trail grows to two.
                ui.ActiveWindow(WindowNames.CLAN_CREATE);
                run.Frames(1);
                Assert.False(shown(WindowNames.CLAN_SEARCH));
                Assert.True(shown(WindowNames.CLAN_CREATE));
                Assert.True(back.activeSelf);
                AssertTrail(stages, "Clan Search", "Create Clan");

                header.Back();
                run.Frames(1);
                Assert.True(shown(WindowNames.CLAN_SEARCH));
                Assert.False(shown(WindowNames.CLAN_CREATE));
                Assert.False(back.activeSelf);
                AssertTrail(stages, "Clan Search");

                ui.ActiveWindow(WindowNames.CLAN_CREATE);
                // Escape with two windows stacked goes back one, like the back button.
                Input.PressKey(KeyCode.Escape);
                run.Frames(1);
                Assert.True(shown(WindowNames.CLAN_SEARCH));
                Assert.False(shown(WindowNames.CLAN_CREATE));
                AssertTrail(stages, "Clan Search");

                // Escape with one window left closes it, hiding the header and background and
                // showing the HUD again.
                Input.PressKey(KeyCode.Escape);
                run.Frames(1);
                Assert.False(shown(WindowNames.CLAN_SEARCH));
                Assert.False(header.gameObject.activeSelf);
                Assert.False(bg.activeSelf);
                Assert.True(hud.activeSelf);
                run.AssertNoErrors("104");
            }
        }

        // J06: the quest window with a quest group that holds no quests: its card shows 0 quests, and the cards after it fill too.
        [Fact]
        public void QuestWindow_GroupWithoutQuests()
        {
            using (var run = new GameRun(dir =>
            {
                string path = Path.Combine(dir, "static.json");
                JsonNode data = JsonNode.Parse(File.ReadAllText(path));
                // Empties the first quest group's quest list in the served static data.
                data["quest_groups"][0]["quests"] = new JsonArray();
                File.WriteAllText(path, data.ToJsonString());
            }))
            {
                run.ToMain();
                UIController.Instance.Get.ActiveWindow(WindowNames.QUESTS);
                QuestItem[] items = GameRun.Field<QuestItem[]>(Object.FindObjectOfType<QuestController>(), "questItems");
                // Waits for the quest_update request, after which the cards have been filled.
                run.RunUntil(() => run.Log.Any(l => l.StartsWith("quest_update\n")), "quests updated");
                // Every card, the ones after the empty group included, shows 0 available quests.
                Assert.All(items, q => Assert.Equal("0", GameRun.Field<QuestItem.QGInfo>(q, "qgInfo").availableQuestsCount.text));
                run.AssertNoErrors("104");
            }
        }

        // The breadcrumb: earlier windows in blue, the current one last in white, the other stages hidden.
        static void AssertTrail(TextMeshProUGUI[] stages, params string[] titles)
        {
            // The first titles.Length stages are shown with the given text and the rest hidden.
            // With two titles and four stages, stage 0 is blue, stage 1 is white, and stages 2 and
            // 3 are hidden.
            for (int i = 0; i < stages.Length; i++)
            {
                Assert.Equal(i < titles.Length, stages[i].gameObject.activeSelf);
                if (i < titles.Length)
                {
                    Assert.Equal(titles[i], stages[i].text);
                    Assert.Equal(i == titles.Length - 1 ? Color.white : MainSceneStorage.TextBlueColor, stages[i].color);
                }
            }
        }
    }
}
