/*
 * Runs the game's settings, sound, cheat and debug features end to end inside a GameRun, and
 * exercises small behaviours in hand-built scenes stepped through Engine. The game tests start a
 * GameRun and drive it to main with ToMain. They then call controllers, press keys or tap, and
 * poll with RunUntil or Frames until the expected state shows; the using block disposes each run.
 * The scene tests call Scene instead, which resets Engine, clears the shared static sceneLog and
 * hooks OnLog, so they all write to one list. They then advance with Engine.Step or StepsUntil and
 * assert positions, alphas and log lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DigitalRubyShared;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // Issue 12: language, settings, sound (J87-J90), cheats and debug tools (J91-J98), the loading canvas (J99),
    // mesh sorting (J100) and the small behaviours.
    public class SettingsAndToolsTests
    {
        /// <summary>
        /// Shorthand for GameRun.Field, which reads a field of the target by its name string; the
        /// tests use it to reach the windows, audio sources and labels they check.
        /// </summary>
        static T F<T>(object target, string field)
        {
            return GameRun.Field<T>(target, field);
        }

        static GameObject Window(WindowNames w)
        {
            // Indexes the UI controller's gameWindows array by the enum value, so that array's
            // order must match WindowNames; returns the window's root object, whose activeSelf
            // tells whether the window is shown.
            return F<GameObject>(F<GameWindow[]>(UIController.Instance.Get, "gameWindows")[(int)w], "windowObj");
        }

        static string HudSettingsLabel()
        {
            // Takes the first ButtonEnum found, inactive ones included, and reads the TextMeshPro
            // label under it; the language test reads this same label before and after the switch.
            return Object.FindObjectOfType<ButtonEnum>(true).GetComponentInChildren<TextMeshProUGUI>(true).text;
        }

        // J87 + J88 + J89: the language changes through the overlay and a download; every label follows; settings survive a restart.
        [Fact]
        public void ChangeLanguage_LabelsFollowAndSettingsSurviveRestart()
        {
            using (var run = new GameRun())
            {
                run.ToMain();
                // The English label before any change, as left by the first start's language
                // download.
                Assert.Equal("Settings", HudSettingsLabel());
                // Clicks through the button's onClick event, then waits one frame so the settings
                // window is active before its title is read.
                Object.FindObjectOfType<ButtonEnum>().GetComponent<Button>().onClick.Invoke();
                run.Frames(1);
                // The first TextMeshPro label under the settings window is its title; this same
                // object is read again after the switch, to show it was relabelled in place.
                TextMeshProUGUI title = Window(WindowNames.SETTINGS).GetComponentInChildren<TextMeshProUGUI>();
                Assert.Equal("SETTINGS", title.text);

                LocalizationController.Instance.StartChangeLang(Languages.RU);
                LangChanger changer = Object.FindObjectOfType<LangChanger>(true);
                // The LangChanger overlay is active straight after StartChangeLang, showing its
                // Russian caption before the file has arrived.
                Assert.True(changer.gameObject.activeInHierarchy);
                Assert.Equal("Меняем язык", F<TextMeshProUGUI>(changer, "chagLang").text);
                // The overlay deactivating is the sign the downloaded file has been applied, so
                // the labels are read only after it.
                run.RunUntil(() => !changer.gameObject.activeSelf, "language file loaded");
                Assert.Equal(("Настройки", "НАСТРОЙКИ"), (HudSettingsLabel(), title.text));
                Assert.Equal("Найм героев", LocalizationController.Instance.GetText("L_HIRE_UNITS"));
                // The saved localization.json must have exactly the text of the repository's
                // RU.json.
                Assert.Equal(File.ReadAllText(Path.Combine(GameRun.RepoData, "locale", "RU.json")), File.ReadAllText(Path.Combine(run.GameData, "localization.json")));

                // The settings window's controls write these; a new start reads them back.
                PlayerPrefsController.MusicVol = 0.3f;
                PlayerPrefsController.NotifActive = true;
                UIController.Instance.Get.CloseWindow();
                // Counts hi requests so far; the restart must add exactly one, because the stored
                // language now matches and no second, retried hi is needed.
                int his = run.Log.Count(l => l.StartsWith("hi\n"));
                run.Start();
                run.ToMain();
                Assert.Equal(his + 1, run.Log.Count(l => l.StartsWith("hi\n")));
                Assert.Equal(Languages.RU, LocalizationController.curLang);
                Assert.Equal("Настройки", HudSettingsLabel());
                Assert.True(PlayerPrefsController.NotifActive);
                // The restored MusicVol shows as the volume of the last clip the music source
                // played, 0.3.
                Assert.Equal(0.3f, F<AudioSource>(SoundManager.THIS.Get, "music").Played.Last().volume);
                // Error id 104 is tolerated because the first hi of a fresh run is answered with
                // it.
                run.AssertNoErrors("104");
            }
        }

        // J90: menu music, tax and build effects, battle music and the heroes' one-shots, then menu music and the defeat effect.
        [Fact]
        public void Sound_MusicAndEffectsPlayWhereTheGameCallsThem()
        {
            using (var run = new GameRun())
            {
                run.ToMain();
                SoundManager sound = SoundManager.THIS.Get;
                // music and effects are the two sources the manager plays through; their Played
                // lists hold each clip with the volume it was played at.
                AudioSource music = F<AudioSource>(sound, "music"), effects = F<AudioSource>(sound, "effects");
                AudioClip menu = F<AudioClip>(sound, "menuMusic"), battle = F<AudioClip>(sound, "battleMusic");
                SoundEffect[] all = F<SoundEffect[]>(sound, "soundEffects");
                // Looks up the clip configured for an effect type; Single throws if a type is
                // configured twice or not at all.
                Func<SoundEffect.Type, AudioClip> clip = t => all.Single(e => e.type == t).clip;
                // Exactly one music play so far: the menu track, at volume 0.5.
                Assert.Equal((menu, 0.5f), music.Played.Single());

                // Set before any effect plays, so every effect and hero source below is expected
                // at 0.8.
                PlayerPrefsController.SoundVol = 0.8f;
                GameServer.Player me = run.Me;
                // Moving the last tax time back makes a collection possible, so CollectTaxes plays
                // the Taxes effect.
                me.LastTax -= 7200;
                ServerController.Instance.Get.CollectTaxes();
                run.RunUntil(() => effects.Played.Count == 1, "tax sound");
                Assert.Equal((clip(SoundEffect.Type.Taxes), 0.8f), effects.Played[0]);
                // A captured city is added straight to the server-side player so BuildInCity has a
                // city to build in; its Id comes from the server's own counter.
                var city = new GameServer.UserCity { Id = run.Server.NextId(), CityId = 1, Captured = true };
                me.Cities.Add(city);
                ServerController.Instance.Get.BuildInCity(city.Id, 1);
                run.RunUntil(() => effects.Played.Count == 2, "build sound");
                Assert.Equal(clip(SoundEffect.Type.BuildInCity), effects.Played[1].clip);

                // Starting the first quest loads the battle, which switches the music to the
                // battle track.
                ServerController.Instance.Get.StartQuest(me.Quests[0].Id);
                run.RunUntil(() => music.Played.Last().clip == battle, "battle music");
                HeroAI[] heroes = null;
                // heroes is reassigned on each poll, so once the wait ends it holds the heroes
                // alive at that moment; any one of them having played its attack clip ends the
                // wait.
                run.RunUntil(() => (heroes = Object.FindObjectsOfType<HeroAI>()).Any(h => h.audioSource.Played.Any(p => p.clip == h.onAttackSound)), "attack sound");
                Assert.All(heroes, h => Assert.Equal(0.8f, h.audioSource.volume));

                // Surrender, as the battle's give-up button does.
                BattleController.Instance.StartFinishBattle(true);
                // Checked with no frame run, so the switch back to menu music happens inside
                // StartFinishBattle itself.
                Assert.Equal(menu, music.Played.Last().clip);
                // Waits, with a higher limit than the other waits, for the battle scene to unload
                // and the result window to open.
                run.RunUntil(() => !SceneManager.GetSceneByName("battle").isLoaded && Window(WindowNames.BATTLE_RESULT).activeSelf, "result window", 5000);
                Assert.Equal(clip(SoundEffect.Type.Defeat), effects.Played.Last().clip);
                // The logged quest_finish request carries is_win:0, since the battle was given up.
                Assert.Contains(run.Log, l => l.StartsWith("quest_finish\n") && l.Contains("is_win:0;"));
                UIController.Instance.Get.CloseWindow();
            }
        }

        // J93 + J91 + J94 + J92 + J99: the inspector's FakeUserID logs in as that player; R adds resources, a double tap toggles
        // the FPS counter, H reloads main behind the loading canvas.
        [Fact]
        public void FakeUserAndDebugKeys_LoginResourcesFpsAndReload()
        {
            using (var run = new GameRun())
            {
                // Player 777 exists on the server with known gold before the game starts, so the
                // login through FakeUserID can be recognised by it.
                run.Server.NewPlayer(777).Gold = 4321;
                Object.FindObjectOfType<ServerController>().FakeUserID = "777";
                run.ToMain();
                Assert.Equal(777, PlayerData.Instance.ID);
                // No register request and no stored user_id: the fake id is used for this run
                // only.
                Assert.DoesNotContain(run.Log, l => l.StartsWith("register\n"));
                Assert.False(PlayerPrefs.HasKey("user_id"));
                TopBarController bar = Object.FindObjectOfType<TopBarController>();
                Assert.Equal("4321", bar.goldAmount.text);
                Input.PressKey(KeyCode.R);
                // Waits until the top bar shows the cheated gold; the server-side values are
                // checked after that.
                run.RunUntil(() => bar.goldAmount.text == "50000", "cheat values shown");
                Assert.Equal(("50000", "50"), (bar.crystalsAmount.text, bar.level.text));
                GameServer.Player me = run.Server.Players[777];
                // Level, gold, gems, magic dust, training points and quest points are all written
                // on the server, not only shown.
                Assert.Equal(new[] { 50, 50000, 50000, 50000, 15, 12 }, new[] { me.Level, me.Gold, me.Gems, me.MagicDust, me.TrainingPoints, me.QuestPoints });

                TextMeshProUGUI fps = F<TextMeshProUGUI>(UIController.Instance.Get, "FPSCounter");
                Assert.False(fps.gameObject.activeSelf);
                // A two-tap at one point toggles the counter: after one frame it is visible and
                // shows 20, and a second two-tap hides it again.
                FingersScript.Instance.Tap(500, 500, 2);
                run.Frames(1);
                Assert.True(fps.gameObject.activeSelf && fps.text == "20");
                FingersScript.Instance.Tap(500, 500, 2);
                run.Frames(1);
                Assert.False(fps.gameObject.activeSelf);

                // Keeps the old UIController to show the reload destroys it; a destroyed Unity
                // object compares equal to null.
                UIController old = UIController.Instance.Get;
                LoadingCanvas canvas = Object.FindObjectOfType<LoadingCanvas>(true);
                Image unit = F<Image>(canvas, "unit");
                Input.PressKey(KeyCode.H);
                run.Frames(1);
                Assert.True(canvas.gameObject.activeSelf && unit.sprite != null);
                // The loading picture is the big icon of one of heroes 1 to 9, so the test checks
                // only that it is one of them.
                Assert.Contains(Enumerable.Range(1, 9), id => MainStorage.Instance.GetHeroStorageByID(id).bigIco == unit.sprite);
                Assert.Equal("0%", F<TextMeshProUGUI>(canvas, "percents").text);
                run.RunUntil(() => !canvas.gameObject.activeSelf && old == null, "main reloaded, the old one gone");
                // After the reload main is the active and only loaded scene, and the cheated gold
                // of 50000 is still shown because the server holds it.
                Assert.Equal(("main", 1), (SceneManager.GetActiveScene().name, SceneManager.sceneCount));
                Assert.Equal("50000", Object.FindObjectOfType<TopBarController>().goldAmount.text);
                run.AssertNoErrors("104");
            }
        }

        /// <summary>
        /// Shared by every scene test: Scene clears it and OnLog fills it, so two scene tests
        /// running at the same time would mix their lines.
        /// </summary>
        static readonly List<string> sceneLog = new List<string>();

        static void OnLog(string condition, string stackTrace, LogType type)
        {
            // Prefixes errors and exceptions with ERROR so tests can find faults with StartsWith;
            // any other log type keeps the plain message.
            sceneLog.Add((type == LogType.Error || type == LogType.Exception ? "ERROR " : "") + condition);
        }

        // A scene of its own, built and loaded as the game's scenes are; the list gets what is logged from then on.
        static List<string> Scene(Action build)
        {
            Engine.Reset();
            sceneLog.Clear();
            // Removing before adding keeps exactly one subscription, however many times Scene is
            // called.
            Application.logMessageReceived -= OnLog;
            Application.logMessageReceived += OnLog;
            // Registers the build callback as scene "test" and loads it, so the components are
            // created as part of a scene load; the returned list keeps filling as later steps log.
            SceneManager.AddScene("test", 0, build);
            SceneManager.LoadScene("test");
            return sceneLog;
        }

        static int StepsUntil(Func<bool> done, int max)
        {
            int n = 0;
            // Checks done before each step and stops at max; returns the steps taken, so 0 means
            // done was already true. With done always false and max 4 it steps four times and
            // returns 4.
            for (; n < max && !done(); n++)
                Engine.Step();
            return n;
        }

        static void Near(Vector3 expected, Vector3 actual)
        {
            // The 0.001 tolerance absorbs float rounding in values summed over several steps.
            Assert.True(Vector3.Distance(expected, actual) < 0.001f, expected + " != " + actual);
        }

        // FadeText, FadeSelf, DeactivateSelf, SelfDeactivate, FixPosition, MoveRect; the inert ones run without fault.
        [Fact]
        public void SmallBehaviours_DoWhatTheirCodeSays()
        {
            Text text = null;
            Image image = null;
            GameObject timed = null, animated = null, pinned = null;
            RectTransform moving = null;
            List<string> log = Scene(() =>
            {
                text = new GameObject("FadeText").AddComponent<Text>();
                // Starts at alpha 0.3; the check right after loading expects 1, so FadeText resets
                // the alpha when it starts.
                text.color = new Color(1, 1, 1, 0.3f);
                text.gameObject.AddComponent<FadeText>().FadeSpeed = 2f;
                image = new GameObject("FadeSelf").AddComponent<Image>();
                image.gameObject.AddComponent<Interface.FadeSelf>();
                timed = new GameObject("DeactivateSelf");
                timed.AddComponent<DeactivateSelf>().Duration = 0.5f;
                animated = new GameObject("SelfDeactivate");
                var controller = new RuntimeAnimatorController();
                // Show lasts 0.3 then moves to Hide, whose SelfDeactivate behaviour turns the
                // object off.
                controller.AddState("Show", 0.3f, "Hide");
                controller.AddState("Hide").behaviours.Add(new SelfDeactivate());
                animated.AddComponent<Animator>().runtimeAnimatorController = controller;
                pinned = new GameObject("FixPosition");
                pinned.transform.position = new Vector3(3, 4, 5);
                pinned.AddComponent<FixPosition>();
                moving = new GameObject("MoveRect").AddComponent<RectTransform>();
                MoveRect move = moving.gameObject.AddComponent<MoveRect>();
                move.HorizontalDirection = MoveRect.HorizontalDirections.ToLeft;
                move.HorizontalSpeed = 10;
                move.VerticalDirection = MoveRect.VerticalDirections.ToBottom;
                move.VerticalSpeed = 4;
                GameObject inert = new GameObject("Inert");
                foreach (Type t in new[] { typeof(CustomSelectable), typeof(TestingInspector), typeof(HorizontalSpawnPoint), typeof(SkeletonPartRendererOffset), typeof(StatAnim) })
                    inert.AddComponent(t);
            });
            Assert.Equal(1f, text.color.a);

            // Four steps with no stop condition. The expected values fit 0.05 seconds per step,
            // 0.2 in all: the text fades 1 − 2 × 0.2 = 0.6, and the rect moves 10 × 0.2 = 2 across
            // and 4 × 0.2 = 0.8 down.
            StepsUntil(() => false, 4);
            Near(new Vector3(0.6f, 0.8f, 0), new Vector3(text.color.a, image.color.a, 0));
            Assert.True(timed.activeSelf && animated.activeSelf);
            // FixPosition has moved the object from (3, 4, 5) to the origin.
            Assert.Equal(Vector3.zero, pinned.transform.position);
            Near(new Vector3(2f, -0.8f, 0), moving.anchoredPosition);

            // frames counts steps since loading: the 4 already taken plus those until
            // DeactivateSelf fires. 0.5 seconds at 0.05 a step gives 10, or 11 if the timer
            // crosses on the next step. The animator's 0.3-second Show state has ended by then.
            int frames = 4 + StepsUntil(() => !timed.activeSelf, 20);
            Assert.InRange(frames, 10, 11);
            Assert.False(animated.activeSelf);
            // The image lost 0.2 in 4 steps, 1 per second, so it reaches zero and deactivates near
            // step 20.
            frames += StepsUntil(() => !image.gameObject.activeSelf, 20);
            Assert.InRange(frames, 20, 21);
            // By then the text has kept fading below zero, 1 − 2 × 1 = −1, so its alpha is not
            // clamped.
            Assert.True(text.color.a < 0);

            // Turning the object off and on restarts FadeText, which sets alpha 1 again;
            // reactivating DeactivateSelf restarts its 0.5-second timer, so it again takes 10 or
            // 11 steps.
            text.gameObject.SetActive(false);
            text.gameObject.SetActive(true);
            timed.SetActive(true);
            Assert.Equal(1f, text.color.a);
            Assert.InRange(StepsUntil(() => !timed.activeSelf, 20), 10, 11);
            Assert.DoesNotContain(log, l => l.StartsWith("ERROR"));
        }

        /// <summary>
        /// Records, in order, which EventSystem callbacks reached it and where the pointer entered,
        /// for the VRCursor checks to assert on.
        /// </summary>
        public class PointerLog : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISubmitHandler
        {
            public readonly List<string> events = new List<string>();
            public Vector2 enteredAt;
            public void OnPointerEnter(PointerEventData data) { events.Add("enter"); enteredAt = data.position; }
            public void OnPointerExit(PointerEventData data) { events.Add("exit"); }
            public void OnSubmit(BaseEventData data) { events.Add("submit"); }
        }

        static void Physics(VRCursor cursor, string message, Collider other)
        {
            // Delivers a trigger message to the cursor directly, as physics would, by calling its
            // non-public method of that name with the collider.
            typeof(VRCursor).GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cursor, new object[] { other });
        }

        // J95 + J96 + J97 + J98 + J100: the debug behaviours and tools, placed in a scene.
        [Fact]
        public void DebugTools_DoWhatTheirCodeSays()
        {
            RectTransform element = null;
            DragTesting drag = null;
            TestExpand expand = null;
            VRCursor cursor = null;
            PointerLog target = null;
            SetMeshSorting sorting = null;
            List<string> log = Scene(() =>
            {
                RectTransform canvas = new GameObject("Canvas").AddComponent<RectTransform>();
                // The canvas sits at (100, 50) so the drag result shows that offset being taken
                // off.
                canvas.position = new Vector3(100, 50, 0);
                element = new GameObject("Dragged").AddComponent<RectTransform>();
                element.SetParent(canvas, false);
                element.anchoredPosition = new Vector2(10, 20);
                element.gameObject.AddComponent<CanvasGroup>();
                drag = element.gameObject.AddComponent<DragTesting>();
                drag.canvasRect = canvas;
                // Scenes.Set gives TextModifTest the decorators to upper case and with colon, so
                // its first step logs HELLOSTRING:.
                Scenes.Set(new GameObject("TextModifTest").AddComponent<TextModifTest>(), "modif",
                    new[] { TextDecorator.TextMods.TO_UPPER, TextDecorator.TextMods.WITH_COLON });
                expand = new GameObject("TestExpand").AddComponent<TestExpand>();
                cursor = new GameObject("Cursor").AddComponent<VRCursor>();
                // Sensitivity 0.01 scales mouse pixels, so x 300 becomes 3, while z keeps the 2
                // set below.
                cursor.xSens = cursor.ySens = 0.01f;
                cursor.transform.position = new Vector3(0, 0, 2);
                target = new GameObject("Target").AddComponent<PointerLog>();
                target.gameObject.AddComponent<BoxCollider>();
                sorting = new GameObject("Mesh").AddComponent<MeshRenderer>().gameObject.AddComponent<SetMeshSorting>();
                sorting.SortingLayer = "Foreground";
                sorting.SortingOrder = 7;
            });
            Engine.Step();
            Assert.Contains("HELLOSTRING:", log);
            // Check logs True for Hello_World and False for Hello World1, the first two of the
            // last four log lines.
            expand.Check("Hello_World");
            expand.Check("Hello World1");
            // Each ConsoleProDebug call logs its message followed by a CPAPI line naming the
            // command and the filter or watch.
            ConsoleProDebug.LogToFilter("hit", "Battle");
            ConsoleProDebug.Watch("hp", "10");
            Assert.Equal(new[] { "True", "False", "hit\nCPAPI:{\"cmd\":\"Filter\" \"name\":\"Battle\"}", "hp : 10\nCPAPI:{\"cmd\":\"Watch\" \"name\":\"hp\"}" },
                log.Skip(log.Count - 4));

            var data = new PointerEventData(null) { position = new Vector2(300, 200) };
            CanvasGroup group = element.GetComponent<CanvasGroup>();
            ((IBeginDragHandler)drag).OnBeginDrag(data);
            ((IDragHandler)drag).OnDrag(data);
            // Beginning the drag halves the group's alpha at once.
            Assert.Equal(0.5f, group.alpha);
            Engine.Step();
            // The element lands at the pointer less the canvas position: (300 − 100, 200 − 50) =
            // (200, 150).
            Near(new Vector3(200, 150, 0), element.anchoredPosition);
            ((IEndDragHandler)drag).OnEndDrag(data);
            // Ending the drag puts the element back at its starting anchored position and restores
            // full alpha.
            Assert.Equal(new Vector2(10, 20), element.anchoredPosition);
            Assert.Equal(1f, group.alpha);

            // J98: the cursor follows the mouse; physics' trigger messages and a click reach the touched object.
            Collider collider = target.GetComponent<Collider>();
            Vector3 mouse = new Vector3(300, 200, 0);
            // SetMouse takes a position and a pressed flag; a step with the button up moves the
            // cursor without clicking.
            Input.SetMouse(mouse, false);
            Engine.Step();
            Near(new Vector3(3, 1, 2), cursor.transform.position);
            // While the target is touched, a pressed step sends it submit; after the exit, a
            // second press reaches it no more, so submit appears only once.
            Physics(cursor, "OnTriggerEnter", collider);
            Input.SetMouse(mouse, true);
            Engine.Step();
            Input.SetMouse(mouse, false);
            Physics(cursor, "OnTriggerExit", collider);
            Input.SetMouse(mouse, true);
            Engine.Step();
            Assert.Equal(new[] { "enter", "submit", "exit" }, target.events);
            // enteredAt is the cursor's x and y, not the mouse's pixel position.
            Near(new Vector3(3, 1, 0), target.enteredAt);

            // UpdateMesh copies SortingLayer and SortingOrder onto the MeshRenderer.
            sorting.UpdateMesh();
            MeshRenderer mesh = sorting.GetComponent<MeshRenderer>();
            Assert.Equal(("Foreground", 7), (mesh.sortingLayerName, mesh.sortingOrder));
            Assert.DoesNotContain(log, l => l.StartsWith("ERROR"));
        }
    }
}
