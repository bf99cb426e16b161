/*
 * Drives the game through a GameRun whose server holds the player's data, and checks crafting,
 * item drops, the tutorial, the storyline and achievements from both sides. Each test seeds the
 * server (items, a tournament, captured cities), loads or reloads the main scene and works the UI
 * through window methods or button clicks. It then compares what the windows show, read from
 * private fields by name, with the server's player state and the request log. Sent counts requests
 * by command name, and Cell and Place act out picking an inventory copy and dropping it into a
 * craft slot.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // Issue 11: crafting (J81), dropped items (J82), achievements (J83-J84), tutorial (J85), storyline (J86).
    public class ItemsTutorialStoryTests
    {
        static int Sent(GameRun run, string cmd)
        {
            // The newline after the command name keeps a command from also counting longer
            // commands that share its prefix.
            return run.Log.Count(l => l.StartsWith(cmd + "\n"));
        }

        static bool Shown(WindowNames w)
        {
            // The window array is indexed by the enum value, so the WindowNames order must match
            // the order of the controller's windows.
            GameWindow[] windows = GameRun.Field<GameWindow[]>(UIController.Instance.Get, "gameWindows");
            // Checks the window object's own active flag only; an inactive parent could still hide
            // a window that counts as shown here.
            return GameRun.Field<GameObject>(windows[(int)w], "windowObj").activeSelf;
        }

        static string Text(object target, string field)
        {
            return GameRun.Field<TextMeshProUGUI>(target, field).text;
        }

        // The inventory cell of the craft window now showing a copy of this item.
        static CraftItemSlot Cell(ItemCraftWindow craft, int itemId)
        {
            // Single throws unless exactly one cell shows this item id, so copies of one item must
            // share a single cell with a count.
            return craft.GetComponentsInChildren<CraftItemSlot>().Single(s => s.CurItem.item_id == itemId);
        }

        static void Place(ItemCraftWindow craft, int itemId, int slot)
        {
            // Pressing a cell and then a place slot moves one copy into that slot; the cell's
            // count drops by one, as the 4 to 3 step in the first test shows.
            Cell(craft, itemId).OnPress();
            // Inactive slots are included so an index names the same slot whether or not it is
            // shown.
            craft.GetComponentsInChildren<CraftItemPlaceSlot>(true)[slot].OnPress();
        }

        static int[] ItemIds(GameRun run)
        {
            // Sorted so that comparisons do not depend on the order the server returns items in.
            return run.Me.Items.Select(i => i.ItemId).OrderBy(i => i).ToArray();
        }

        // J81: two copies of an item merge into the next level's item, three items of a level into a random next-level one;
        // TryCraft sends nothing with an empty slot, two different items and no third, or items of different levels.
        [Fact]
        public void Craft_MergesTwoAndRandomizesThree_RejectsIncompleteSets()
        {
            using (var run = new GameRun())
            {
                // The first load creates the player on the server; the items are added after it,
                // and the restart makes the client fetch them.
                run.ToMain();
                foreach (int id in new[] { 1, 1, 1, 1, 2 })
                    run.Server.AddItem(run.Me, id);
                run.Start();
                run.ToMain();
                UIController.Instance.Get.ActiveWindow(WindowNames.ITEMS_CRAFT);
                // One frame lets the craft window build its cells before they are looked up.
                run.Frames(1);
                ItemCraftWindow craft = Object.FindObjectOfType<ItemCraftWindow>();
                CraftRightContainer right = craft.GetComponentInChildren<CraftRightContainer>();
                CraftItemPlaceSlot[] slots = craft.GetComponentsInChildren<CraftItemPlaceSlot>(true);
                ItemLevel[] levels = GameRun.Field<ItemLevel[]>(craft, "levels");
                // The item info of the right container's next-item panel, which shows the result
                // of the current slots.
                object preview = GameRun.Field<object>(GameRun.Field<object>(right, "nextItemInfo"), "itemInfo");

                // Items 1 and 2 are level one and 9 to 16 the next level, as the later asserts
                // rely on; only the first level's tab is shown while no level-two item is held.
                Assert.True(levels[0].gameObject.activeSelf);
                Assert.False(levels[1].gameObject.activeSelf);
                Assert.Equal("4", Text(Cell(craft, 1), "countText"));
                Assert.Equal("1", Text(Cell(craft, 2), "countText"));
                // With every slot empty this must send nothing; the count at the end of this block
                // proves it.
                craft.TryCraft();

                Place(craft, 1, 0);
                Assert.Equal(1, slots[0].CurItem.item_id);
                Assert.Equal("3", Text(Cell(craft, 1), "countText"));
                craft.TryCraft();
                Place(craft, 1, 1);
                // Both slots hold item 1 but different copies, so placing twice does not reuse one
                // instance.
                Assert.NotEqual(slots[0].CurItem.id, slots[1].CurItem.id);
                Assert.Equal("Amulet of Life II", Text(preview, "itemName"));
                // Five frames give any request from the failed TryCraft calls time to reach the
                // log.
                run.Frames(5);
                Assert.Equal(0, Sent(run, "item_upgrademerge") + Sent(run, "item_upgraderandom"));

                craft.TryCraft();
                run.RunUntil(() => Sent(run, "item_upgrademerge") == 1, "merge answered");
                // Two copies of item 1 merge into item 9: 1,1,1,1,2 becomes 1,1,2,9.
                Assert.Equal(new[] { 1, 1, 2, 9 }, ItemIds(run));
                Assert.All(slots, s => Assert.Null(s.CurItem));
                Assert.True(levels[1].gameObject.activeSelf);
                Assert.Equal("2", Text(Cell(craft, 1), "countText"));
                Assert.Equal("1", Text(Cell(craft, 9), "countText"));

                // Item 9 with item 1 mixes levels, so this TryCraft is refused.
                Place(craft, 9, 0);
                Place(craft, 1, 1);
                craft.TryCraft();
                // Slots now hold items 1 and 2: two different items with no third, also refused.
                Place(craft, 2, 1);
                Place(craft, 1, 0);
                craft.TryCraft();
                run.Frames(5);
                Assert.Equal(1, Sent(run, "item_upgrademerge") + Sent(run, "item_upgraderandom"));

                // A third level-one item in slot 2 turns the set 1, 2, 1 into a random craft.
                Place(craft, 1, 2);
                Assert.Equal("A random item of the next level", Text(preview, "itemName"));
                craft.TryCraft();
                run.RunUntil(() => Sent(run, "item_upgraderandom") == 1, "random craft answered");
                int[] ids = ItemIds(run);
                // Held 1,1,2,9 minus the three used items leaves item 9 and the new one; sorting
                // puts 9 first because the result is at least 9.
                Assert.Equal(2, ids.Length);
                Assert.Equal(9, ids[0]);
                Assert.InRange(ids[1], 9, 16);
                Assert.False(levels[0].gameObject.activeSelf);
                // The client's own item list must match the server's after the answer.
                Assert.Equal(ids, PlayerData.Instance.itemsData.UserItems.Select(i => i.item_id).OrderBy(i => i).ToArray());
                run.AssertNoErrors("104");
            }
        }

        // J81 after key H reloaded main: the old scene's craft, achievement, hero item and chat windows have let go of the static events, so
        // three items placed in the new craft window stay placed for a random craft, and a quest update reaches only live windows.
        [Fact]
        public void ReloadedMain_CraftAndAchievementsAnswerOnlyTheNewScene()
        {
            using (var run = new GameRun())
            {
                run.ToMain();
                // Three copies of one item, so a full set of slots makes a random craft and never
                // a merge.
                for (int i = 0; i < 3; i++)
                    run.Server.AddItem(run.Me, 1);
                run.Start();
                run.ToMain();
                // Opening these windows makes each of them subscribe to the static events checked
                // at the end.
                Action wake = () =>
                {
                    UIController.Instance.Get.ActiveWindow(WindowNames.ACHIEV_WINDOW);
                    UIController.Instance.Get.OpenUnitItems(PlayerData.Instance.unitsData.GetUnit(0));
                    UIController.Instance.Get.ActiveWindow(WindowNames.CHAT);
                    UIController.Instance.Get.ActiveWindow(WindowNames.ITEMS_CRAFT);
                };
                // The old scene's windows are woken before the reload so that they, too, have
                // subscribed.
                wake();
                MapData map = MapData.Instance.Get;
                Input.PressKey(KeyCode.H);
                // Unity's equality makes the captured map compare equal to null once destroyed; a
                // non-zero first city marks the new scene's map as loaded.
                run.RunUntil(() => map == null && MapData.Instance.Get.FirstCityID != 0, "main reloaded by H");

                wake();
                run.Frames(1);
                ItemCraftWindow craft = Object.FindObjectOfType<ItemCraftWindow>();
                // Each Place takes another copy from the same cell, filling all three slots.
                for (int slot = 0; slot < 3; slot++)
                    Place(craft, 1, slot);
                craft.TryCraft();
                run.RunUntil(() => Sent(run, "item_upgraderandom") == 1, "random craft answered");
                ServerController.Instance.Get.UpdateQuests();
                run.RunUntil(() => Sent(run, "quest_update") == 1, "quests updated");
                Assert.Equal(0, Sent(run, "item_upgrademerge"));
                // GetInvocationList throws on an event with no subscribers, so each listed event
                // must have at least one live handler here.
                foreach (Delegate d in new Delegate[] { DataParser.OnQuestsUpdate, ItemCraftWindow.OnItemSelect, ItemCraftWindow.OnItemSlotChangeState,
                    ItemCraftWindow.OnSlotDeact, CraftRightContainer.OnPlaceSlotPressed, DataParser.OnItemsUpdate, DataParser.OnChatUpdate, ChatWindow.OnShowContextMenu })
                    Assert.DoesNotContain(d.GetInvocationList(), h => h.Target is Object o && o == null);
                run.AssertNoErrors("104");
            }
        }

        // J82: a won league fight drops an item; the result's new-items panel counts it and its button lists the items
        // gained since the fight search cached the resources.
        [Fact]
        public void WonLeagueFight_DropWindowListsTheNewItem()
        {
            using (var run = new GameRun())
            {
                run.ToMain();
                GameServer.Player me = run.Me;
                // A tournament already in phase 2, starting now, with the player and user 2 as its
                // only members.
                me.Tournament = new GameServer.Tournament { Id = run.Server.NextId(), LeagueId = me.LeagueId, Phase = 2, Start = run.Server.Now };
                foreach (int user in new[] { me.Id, 2 })
                    me.Tournament.Members.Add(new GameServer.TournamentMember { Id = run.Server.NextId(), UserId = user });
                ServerController.Instance.Get.SearchLeagueFight();
                // The enemy preview window opening marks the search as answered.
                run.RunUntil(() => Shown(WindowNames.PVP_ENEMY), "opponent found");
                // Finishing the fight is what makes the server drop the item; the result window
                // follows.
                ServerController.Instance.Get.FinishPVPFight(2, 1, false);
                run.RunUntil(() => Shown(WindowNames.BATTLE_RESULT), "result shown");

                PVPResult pvp = Object.FindObjectOfType<PVPResult>();
                GameObject panel = GameRun.Field<GameObject>(pvp, "newItemsPanel");
                Assert.True(panel.activeInHierarchy);
                Assert.Equal("1", Text(pvp, "newItemsCountLabel"));
                // The panel's button opens the drop window.
                panel.GetComponentInChildren<UnityEngine.UI.Button>().onClick.Invoke();
                ItemsDropWindow drop = Object.FindObjectOfType<ItemsDropWindow>();
                DroppedItem[] cells = GameRun.Field<DroppedItem[]>(drop, "droppedItems");
                // The player held no items before the fight, so the dropped item is the only one.
                int newId = me.Items.Single().ItemId;
                Assert.True(cells[0].gameObject.activeSelf);
                // One new item fills only the first cell; all others stay hidden.
                Assert.All(cells.Skip(1), c => Assert.False(c.gameObject.activeSelf));
                Assert.Equal(LocalizationController.Instance.GetText("N_Item" + newId), Text(cells[0], "itemName"));
                Assert.Equal("Lvl:1", Text(cells[0], "itemLVL"));
                run.AssertNoErrors("104");
            }
        }

        // J85: a new player's tutorial opens in the capital; each press sends its step and runs the step's action; after the
        // ninth (step 80) it hides, and the next start skips it.
        [Fact]
        public void Tutorial_NineStepsSentThenSkippedOnNextStart()
        {
            using (var run = new GameRun())
            {
                run.ToMain();
                Tutorial tutorial = Object.FindObjectOfType<Tutorial>();
                GameObject content = GameRun.Field<GameObject>(tutorial, "tutorContent");
                run.RunUntil(() => content.activeSelf, "tutorial shown");
                Assert.True(CamerasController.IsCapital);
                // Step labels are keyed by step id, and the ids run in tens.
                Func<int, string> step = id => LocalizationController.Instance.GetText("L_Tutor_Step_" + id);
                Assert.Equal(step(0), Text(tutorial, "label"));

                tutorial.ButtonPress();
                Assert.Equal(step(10), Text(tutorial, "label"));
                tutorial.ButtonPress();
                // After the second press the army position window is open; two presses later it is
                // closed again.
                Assert.True(Shown(WindowNames.ARMY_POS_CONTROLLER));
                tutorial.ButtonPress();
                tutorial.ButtonPress();
                Assert.False(Shown(WindowNames.ARMY_POS_CONTROLLER));
                tutorial.ButtonPress();
                tutorial.ButtonPress();
                Assert.Equal(step(60), Text(tutorial, "label"));
                tutorial.ButtonPress();
                // The seventh press leaves the capital and centres the global camera on city 1.
                Assert.False(CamerasController.IsCapital);
                Assert.Equal(MapData.Instance.Get.GetMapCity(1).transform.position.x, CamerasController.Instance.globalCam.camera.transform.position.x);
                tutorial.ButtonPress();
                // The eighth press opens the capture window for city 1 while the tutorial stays on
                // screen.
                Assert.True(Shown(WindowNames.CITY_CAPTURE));
                Assert.Equal(LocalizationController.Instance.GetText("N_City1"), Text(CityCapture.Instance.Get, "cityName"));
                Assert.True(content.activeSelf);
                tutorial.ButtonPress();
                Assert.False(content.activeSelf);
                run.RunUntil(() => run.Me.Tutorial.Count == 9, "nine steps recorded");
                // The server holds steps 0, 10 and so on up to 80, one per press, in any order.
                Assert.Equal(Enumerable.Range(0, 9).Select(i => i * 10), run.Me.Tutorial.OrderBy(i => i));

                // A restart with the steps recorded must keep the tutorial hidden and start
                // outside the capital.
                run.Start();
                run.ToMain();
                run.Frames(2);
                content = GameRun.Field<GameObject>(Object.FindObjectOfType<Tutorial>(), "tutorContent");
                Assert.False(content.activeSelf);
                Assert.False(CamerasController.IsCapital);
                run.AssertNoErrors("104");
            }
        }

        // J86 + J83 + J84: each won city capture queues the storyline; closing the result opens the current step, an answer
        // is rewarded and opens the next one; once the last is answered a won capture just closes. The next start shows the
        // achievements the captures advanced; a complete one, past its target, is claimed and leaves the list.
        [Fact]
        public void Storyline_AfterWonCaptures_ThenAchievementsClaimed()
        {
            using (var run = new GameRun())
            {
                run.ToMain();
                GameServer.Player me = run.Me;
                // true includes inactive objects, since the story window is not open yet.
                StoryLineController story = Object.FindObjectOfType<StoryLineController>(true);
                TextMeshProUGUI[] answers = GameRun.Field<TextMeshProUGUI[]>(story, "answers");
                Action<int> winCapture = city =>
                {
                    var uc = new GameServer.UserCity { Id = run.Server.NextId(), CityId = city };
                    me.Cities.Add(uc);
                    ServerController.Instance.Get.FinishCityCapture(uc.Id, 1);
                    run.RunUntil(() => Shown(WindowNames.BATTLE_RESULT), "capture result shown");
                    // The flag must already be set when the result shows, so that OK opens the
                    // story instead of only closing.
                    Assert.True(UIController.Instance.Get.prepareToStory);
                    BattleResultWindow.Instance.Get.OnOk();
                };

                winCapture(1);
                Assert.True(Shown(WindowNames.STORY_LYNE));
                Assert.False(Shown(WindowNames.BATTLE_RESULT));
                Assert.Equal("Refugees from the burned mill ask you for shelter.", Text(story, "description"));
                Assert.Equal(new[] { "Let them in", "Send them away" }, answers.Where(a => a.gameObject.activeSelf).Select(a => a.text));
                int gold = me.Gold;
                answers[0].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                run.RunUntil(() => Sent(run, "storyline_progress") == 1, "answer taken");
                Assert.Equal("The refugees settle in your capital.", Text(story, "result"));
                Assert.All(answers, a => Assert.False(a.gameObject.activeSelf));
                // The first answer of the first step pays 100 gold and moves the story to step 2
                // on server and client.
                Assert.Equal(gold + 100, me.Gold);
                Assert.Equal(2, me.Story);
                Assert.Equal(2, PlayerData.curStoryLine);
                Assert.Equal(me.Gold, PlayerData.Instance.gold);
                UIController.Instance.Get.CloseWindow();
                Assert.False(Shown(WindowNames.STORY_LYNE));

                winCapture(2);
                Assert.Equal("A stranger offers you a map of the frozen island.", Text(story, "description"));
                answers[1].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                run.RunUntil(() => Sent(run, "storyline_progress") == 2, "second answer taken");
                Assert.Equal("The stranger vanishes in the crowd.", Text(story, "result"));
                // Zero after the last step's answer means no storyline is left.
                Assert.Equal(0, PlayerData.curStoryLine);
                UIController.Instance.Get.CloseWindow();
                // Closing the story reveals the level-up window, which is closed in turn.
                Assert.True(Shown(WindowNames.LEVEL_UP));
                UIController.Instance.Get.CloseWindow();

                winCapture(3);
                Assert.False(Shown(WindowNames.STORY_LYNE));
                Assert.False(Shown(WindowNames.BATTLE_RESULT));
                // With no step left a won capture closes on OK and leaves the flag unset.
                Assert.False(UIController.Instance.Get.prepareToStory);

                // The restart makes the client fetch the achievements the three captures advanced.
                run.Start();
                run.ToMain();
                UIController.Instance.Get.ActiveWindow(WindowNames.ACHIEV_WINDOW);
                run.Frames(1);
                AchievCard[] cards = Object.FindObjectOfType<AchievementsWindow>().GetComponentsInChildren<AchievCard>();
                Assert.Equal(4, cards.Length);
                AchievCard cities = cards.Single(c => Text(c, "achievName") == "Conqueror");
                Assert.Equal("Capture 2 cities", Text(cities, "achievDescr"));
                // Three captures against a target of two: the card is complete and its reward
                // marker shows.
                Assert.Equal("3 / 2", Text(cities, "progressAmount"));
                Assert.Equal("200", Text(cities, "coinReward"));
                Assert.Equal("4", Text(cities, "gemReward"));
                Assert.True(GameRun.Field<GameObject>(cities, "cardReward").activeSelf);
                AchievCard level = cards.Single(c => Text(c, "achievName") == "Veteran");
                Assert.Equal("2 / 5", Text(level, "progressAmount"));
                // Two of five is still in progress, so no reward marker.
                Assert.False(GameRun.Field<GameObject>(level, "cardReward").activeSelf);

                gold = me.Gold;
                cities.ClaimReward();
                run.RunUntil(() => Sent(run, "task_reward") == 1, "reward claimed");
                Assert.Equal(gold + 200, me.Gold);
                // Only the claimed task, id 2, is marked rewarded on the server.
                Assert.True(me.Tasks.Single(t => t.TaskId == 2).Rewarded);
                cards = Object.FindObjectOfType<AchievementsWindow>().GetComponentsInChildren<AchievCard>();
                // The claimed card leaves the list, four cards becoming three.
                Assert.Equal(3, cards.Length);
                Assert.DoesNotContain(cards, c => Text(c, "achievName") == "Conqueror");
                run.AssertNoErrors("104");
            }
        }
    }
}
