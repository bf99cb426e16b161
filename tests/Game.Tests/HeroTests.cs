/*
 * Drives the hero screens end to end through a GameRun harness that holds a game client and an
 * in-process GameServer. Each test starts a run and enters the main scene. It then calls UI
 * methods directly and uses RunUntil to wait until server and client agree. Assertions often check
 * the server's player model (run.Me, GameServer.Unit) and the client's PlayerData together. UI
 * state is read through named fields with GameRun.Field, so a renamed field only fails when the
 * test runs. Every test ends with AssertNoErrors, given one or two codes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // Issue 5: heroes and hiring (J19-J30).
    public class HeroTests
    {
        /// <summary>
        /// Indexes the gameWindows array by the enum's integer value, so WindowNames order must
        /// match the array order. It reads activeSelf, so a window under an inactive parent still
        /// counts as shown.
        /// </summary>
        static bool Shown(WindowNames w)
        {
            return F<GameObject>(F<GameWindow[]>(UIController.Instance.Get, "gameWindows")[(int)w], "windowObj").activeSelf;
        }

        /// <summary>
        /// Reads a field by its string name, so a renamed field breaks here only when the test
        /// runs.
        /// </summary>
        static T F<T>(object target, string field)
        {
            return GameRun.Field<T>(target, field);
        }

        static string Text(object target, string field)
        {
            return F<TextMeshProUGUI>(target, field).text;
        }

        /// <summary>
        /// FindObjectOfType without the include-inactive flag skips inactive objects, so this
        /// returns null for a component that is not yet active.
        /// </summary>
        static T Find<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }

        /// <summary>
        /// Positions in this list shift as heroes are levelled or sold; after the level-up below,
        /// the levelled hero moves from index 1 to index 0.
        /// </summary>
        static List<Unit> Units
        {
            get { return PlayerData.Instance.unitsData.playerUnits; }
        }

        /// <summary>
        /// Read again on every access from the HeroesPanel's "array" field, so no copy of the slots
        /// goes stale.
        /// </summary>
        static HeroSlot[] Slots
        {
            get { return F<HeroSlot[]>(Find<HeroesPanel>(), "array"); }
        }

        /// <summary>
        /// Links a client unit to its server record by ID; Single throws when no server unit, or
        /// more than one, has that ID.
        /// </summary>
        static GameServer.Unit On(GameServer.Player p, Unit u)
        {
            return p.Units.Single(x => x.Id == u.ID);
        }

        // J19 + J20 + J21 + J22 + J29: a slot per hero, a tap opens its profile, paging wraps; level-up is paid and refreshes
        // list and profile; the class due at level 2 is chosen and paid in gems; the player's raised level shows on close.
        // The served skill descriptions end in the value marker, which the profile shows as the skill's value.
        [Fact]
        public void HeroList_ProfileLevelUpClassUpAndPlayerLevelUp()
        {
            // The callback edits the copied locale file before the game loads it. The regex
            // captures each D_Skill_Hero_ key and its value up to the closing quote, then writes
            // the value back with " <x>" appended. For example "D_Skill_Hero_3":"Hits hard"
            // becomes "D_Skill_Hero_3":"Hits hard <x>".
            using (var run = new GameRun(dir =>
            {
                string path = Path.Combine(dir, "locale", "EN.json");
                File.WriteAllText(path, Regex.Replace(File.ReadAllText(path), "(\"D_Skill_Hero_\\d+\":\"[^\"]*)\"", "$1 <x>\""));
            }))
            {
                run.ToMain();
                run.Frames(1);
                var me = run.Me;
                HeroSlot[] slots = Slots;
                // A new player starts with two heroes, so exactly the first two slots are active.
                Assert.Equal(new[] { true, true, false }, slots.Take(3).Select(s => s.gameObject.activeSelf));
                Assert.Equal("1", Text(slots[0], "level"));
                // Assert.Same checks that the slot uses the storage's own MINI sprite object, not
                // just an equal one.
                Assert.Same(MainStorage.Instance.GetHeroStorageByID(Units[1].unitID).GetIco(MainStorage.HeroIcoType.MINI), F<Image>(slots[1], "heroImage").sprite);

                Unit hero = Units[1];
                slots[1].Pressed();
                var profile = Find<HeroProfile>();
                Assert.True(Shown(WindowNames.HERO_PROFILE));
                // The hero's static level entry at index 1. Its condition_gold is the level-up
                // cost shown, and its first bonus is the green increment on the first stat.
                var lv = StaticData.Instance.Get.GetUnit(hero.unitID).level[1];
                Assert.Equal((hero.UnitName, "1"), (profile.heroName.text, Text(profile, "level")));
                // For example, a Strengts of 10 and a stat_bonus of 2 must read "10
                // (<color=green>+2</color>)".
                Assert.Equal(hero.Strengts + " (<color=green>+" + lv.bonus[0].stat_bonus + "</color>)", profile.stats[0].text);
                Assert.Equal("Heavy - Physical", Text(profile, "heroType"));
                string skill = LocalizationController.Instance.GetText("D_Skill_Hero_" + hero.unitID);
                Assert.EndsWith(" <x>", skill);
                // The profile replaces the marker with the skill's superhit_damage_heal_dealed
                // value, formatted by TextController.ToPercents.
                Assert.Equal(skill.Replace("<x>", TextController.ToPercents(hero.UnitSkill.superhit_damage_heal_dealed)),
                    F<TextMeshProUGUI>(F<object>(profile, "heavySkill"), "skillDesc").text);
                Assert.Equal(lv.condition_gold.ToString(), Text(profile, "levelUpCost"));
                Assert.True(profile.levelUpButton.activeSelf && !profile.rarityButton.activeSelf);
                // With two heroes, paging forward from the second one wraps to Units[0], and
                // paging back returns to the same hero.
                profile.ChangeHero(true);
                Assert.Equal(Units[0].UnitName, profile.heroName.text);
                profile.ChangeHero(false);
                Assert.Equal(hero.UnitName, profile.heroName.text);

                // The level is raised on the server before the level-up request, so the reply
                // carries it; the LEVEL_UP window checked near the end depends on this.
                me.Level = 2; // the server has raised the player meanwhile (J29)
                profile.LevelUp();
                run.RunUntil(() => On(me, hero).Level == 2 && Text(profile, "level") == "2", "hero level 2 on server and profile");
                // Each tuple pairs expected with server gold and server with client gold. It
                // assumes a starting gold of 1000, so a cost of 100 must leave 900 on both sides.
                Assert.Equal((1000 - lv.condition_gold, me.Gold), (me.Gold, PlayerData.Instance.gold));
                // After levelling, the hero is first in the client list and slot 0 shows level 2.
                Assert.Equal((hero.ID, "2"), (Units[0].ID, Text(slots[0], "level")));
                // At level 2 the class-up button replaces the level-up button.
                Assert.True(profile.rarityButton.activeSelf && !profile.levelUpButton.activeSelf);

                // J22: nothing is sent until a card is chosen.
                profile.RarityUp();
                Assert.True(Shown(WindowNames.UNIT_CLASS));
                var classes = Find<HeroClassWindow>();
                var next = StaticData.Instance.Get.GetUnit(hero.unitID).unit_class;
                // The shown cost comes from the first class entry's condition_gems.
                Assert.Equal(next[0].condition_gems.ToString(), Text(classes, "upgradeCostText"));
                HeroNewClass[] cards = F<HeroNewClass[]>(classes, "nextClassCards");
                // The level-1 hero is now Units[1] because the list was reordered after the
                // level-up.
                classes.OpenWithHero(Units[1]); // no class is due at level 1: no class to choose
                Assert.All(cards, c => Assert.False(c.gameObject.activeSelf));
                classes.OpenWithHero(Units[0]);
                Assert.All(cards, c => Assert.True(c.gameObject.activeSelf));
                // Upgrading with no card chosen must send nothing; five frames give any request
                // time to reach the log.
                classes.UpgradeClass();
                run.Frames(5);
                Assert.DoesNotContain(run.Log, l => l.StartsWith("unit_upgrade_class"));
                classes.ChooseClass(1);
                classes.UpgradeClass();
                run.RunUntil(() => Shown(WindowNames.HERO_PROFILE), "back on the profile");
                // Card 1 maps to next[1]. The new class id must be on the server, and gems are
                // checked against a start of 100.
                Assert.Equal((next[1].id, 100 - next[1].condition_gems), (On(me, hero).ClassId, me.Gems));
                Assert.True(profile.levelUpButton.activeSelf);
                profile.UpdateBonusStats();
                // The bonusStats array starts at stat id 7, so stat_id 8 selects card 1.
                var card = F<HeroProfileBonusStat[]>(profile, "bonusStats")[next[1].bonus[0].stat_id - 7];
                Assert.True(card.gameObject.activeSelf);
                Assert.Equal("+" + next[1].bonus[0].stat_bonus, Text(card, "amount"));

                // Closing the profile shows the LEVEL_UP window for the player's raised level; a
                // second close hides it.
                UIController.Instance.Get.CloseWindow();
                Assert.True(Shown(WindowNames.LEVEL_UP));
                Assert.Equal("2", Text(Find<LevelUpWindow>(), "level"));
                UIController.Instance.Get.CloseWindow();
                Assert.False(Shown(WindowNames.LEVEL_UP));
                run.AssertNoErrors("104");
            }
        }

        // J28 + J23 + J27: the slot's context menu opens and toggles; its buttons reach profile, level-up, class-up, items and
        // sale; the profile sells too and closes; team slots are bought at static prices once the level allows.
        [Fact]
        public void ContextMenu_SellAndTeamSlots()
        {
            using (var run = new GameRun())
            {
                run.ToMain();
                run.Frames(1);
                var me = run.Me;
                HeroSlot[] slots = Slots;
                var menu = Find<HeroContextMenu>();
                // Index 0 holds the level-up button and index 1 the class-up button, as the checks
                // at level 1 and level 2 show.
                var upButtons = F<GameObject[]>(menu, "levelUpButtons");
                Unit first = Units[0], second = Units[1];

                // ShowContextMenu toggles the menu. The first call scales it up to one within ten
                // frames, and a second call on the same slot scales x back to zero.
                slots[0].ShowContextMenu();
                run.Frames(10);
                Assert.Equal(Vector3.one, menu.transform.localScale);
                Assert.True(upButtons[0].activeSelf && !upButtons[1].activeSelf);
                slots[0].ShowContextMenu();
                run.Frames(10);
                Assert.Equal(0f, menu.transform.localScale.x);

                // On a fresh start no window that listens for unit updates has opened yet.
                slots[0].ShowContextMenu();
                // Levels the first hero from its open context menu; the wait needs both the client
                // list and the server record at level 2.
                menu.LevelUP();
                run.RunUntil(() => Units.Single(u => u.ID == first.ID).level == 2 && On(me, first).Level == 2, "first hero at level 2");

                slots[1].ShowContextMenu();
                // Opening the profile also collapses the menu, which the zero x scale confirms.
                menu.OpenProfile();
                Assert.True(Shown(WindowNames.HERO_PROFILE));
                Assert.Equal((second.UnitName, 0f), (Find<HeroProfile>().heroName.text, menu.transform.localScale.x));
                UIController.Instance.Get.CloseWindow();
                slots[0].ShowContextMenu();
                // Once the first hero reaches level 2, the menu swaps to the class-up button.
                Assert.True(upButtons[1].activeSelf && !upButtons[0].activeSelf);
                menu.ClassUP();
                Assert.True(Shown(WindowNames.UNIT_CLASS));
                Assert.Equal(first.UnitName, Text(Find<HeroClassWindow>(), "unitName"));
                slots[0].ShowContextMenu();
                menu.OpenInventory();
                Assert.True(Shown(WindowNames.UNIT_ITEMS));
                Assert.Equal(first.ID, Find<HeroItemWindow>().ActiveUnit.ID);

                // J23: the sale credits the level 2 and rareness 1 sale bonuses.
                int gold = me.Gold;
                slots[0].ShowContextMenu();
                menu.SellHero();
                run.RunUntil(() => Units.Count == 1, "hero sold");
                Assert.Equal(new[] { second.ID }, me.Units.Select(u => u.Id));
                Assert.Equal(gold + 50 + 50, me.Gold);
                // The slot list compacts after the sale, so the remaining hero moves to slot 0.
                Assert.Equal(new[] { true, false }, slots.Take(2).Select(s => s.gameObject.activeSelf));
                slots[0].Pressed();
                // Selling from the profile also closes it and hides the last slot.
                Find<HeroProfile>().SellHero();
                run.RunUntil(() => Units.Count == 0, "last hero sold");
                Assert.Empty(me.Units);
                Assert.False(Shown(WindowNames.HERO_PROFILE) || slots[0].gameObject.activeSelf);

                // J27: slot 3 is free at level 1; slot 4 needs level 2, then costs its gold.
                ServerController.Instance.Get.BuyTeamSlot();
                run.RunUntil(() => PlayerData.Instance.unitsData.playerSlotsCount == 3 && me.TeamSlots == 3, "third team slot");
                ServerController.Instance.Get.BuyTeamSlot();
                // At player level 1 the fourth slot is refused. The test waits for the client to
                // record an error, and the server count stays at 3.
                run.RunUntil(() => run.Errors.Count > 0, "slot 4 refused at level 1");
                Assert.Equal(3, me.TeamSlots);
                me.Level = 2;
                gold = me.Gold;
                ServerController.Instance.Get.BuyTeamSlot();
                run.RunUntil(() => PlayerData.Instance.unitsData.playerSlotsCount == 4, "fourth team slot");
                // Slot info is zero-based: the fourth slot's price comes from GetSlotInfo(3).
                Assert.Equal((gold - StaticData.Instance.Get.GetSlotInfo(3).condition_gold, me.Gold), (me.Gold, PlayerData.Instance.gold));
                run.AssertNoErrors("104", "206");
            }
        }

        // J24 + J25: a returning player with training points and items trains a hero from its profile, then equips an item
        // (pick it, press an empty slot) and takes it off (two presses); counts, filters and the hero card follow.
        [Fact]
        public void Training_AndEquipItems()
        {
            using (var run = new GameRun())
            {
                // Creates the player on the server before login. It adds two items with id 1 and
                // one each with ids 2 and 9. Setting PlayerPrefsController.PlayerID makes the
                // login use this player.
                var me = run.Server.NewPlayer(0);
                foreach (int id in new[] { 1, 1, 2, 9 })
                    run.Server.AddItem(me, id);
                me.TrainingPoints = 1;
                PlayerPrefsController.PlayerID = me.Id;
                run.ToMain();
                run.Frames(1);
                Unit hero = Units[0];
                Slots[0].Pressed();
                var profile = Find<HeroProfile>();

                profile.ToTrain();
                Assert.True(Shown(WindowNames.TRAINING));
                var training = Find<TrainingWindow>();
                var trainButton = F<GameObject>(training, "trainButton");
                Assert.Equal(hero.UnitName, Text(training, "heroName"));
                Assert.Equal(new[] { "Light", "Hard" }, F<TextMeshProUGUI[]>(training, "groupNames").Where(g => g.gameObject.activeSelf).Select(g => g.text));
                Assert.Equal("Strength Training", F<TextMeshProUGUI[]>(training, "trainingNames")[0].text);
                // The train button stays hidden until both a group and a training are selected.
                Assert.False(trainButton.activeSelf);
                training.SelectGroup(1);
                training.SelectTraining(0);
                Assert.Equal(("100", "1", true), (Text(training, "gold"), Text(training, "points"), trainButton.activeSelf));
                training.Train();
                run.RunUntil(() => !trainButton.activeSelf, "training confirmed");
                Assert.Equal(new[] { 2 }, On(me, hero).Trainings);
                // Gold of 900 after paying 100 implies a starting gold of 1000.
                Assert.Equal((0, 900), (me.TrainingPoints, me.Gold));
                // After training, the gold text is cleared, and the client's gold matches the
                // server's.
                Assert.Equal(("", 900), (Text(training, "gold"), PlayerData.Instance.gold));

                // J25: hero cards, the hero's card, free items by level, free counts per bonus, filter by bonus.
                UIController.Instance.Get.OpenUnitProfile(hero);
                profile.ToInventory();
                Assert.True(Shown(WindowNames.UNIT_ITEMS));
                var window = Find<HeroItemWindow>();
                var card = Find<HeroItems.UnitData>();
                var levels = F<ItemLevel[]>(window, "levels");
                var line = F<ItemSlotBase[]>(F<ItemsLine[]>(levels[0], "lines")[0], "lineSlots");
                var filters = F<TextMeshProUGUI[]>(window, "itemsFilterCount");
                string hp = Text(card, "unitHP");
                Assert.Equal(hero.UnitName, Text(card, "unitName"));
                // Stacked items share one slot: id 1 appears once, with a count text of "2".
                Assert.Equal(new[] { 1, 2 }, line.Where(x => x.gameObject.activeSelf).Select(x => x.CurItem.item_id));
                Assert.Equal("2", Text(line[0], "countText"));
                Assert.True(levels[1].gameObject.activeSelf);
                Assert.Equal(new[] { "3", "1", "0" }, filters.Take(3).Select(f => f.text));
                window.SetFilter(9);
                Assert.Equal(new[] { 2 }, line.Where(x => x.gameObject.activeSelf).Select(x => x.CurItem.item_id));
                Assert.False(levels[1].gameObject.activeSelf);
                // Passing -1 clears the filter so later steps see the whole line again.
                window.SetFilter(-1);

                var controller = window.GetComponent<HeroItemSlotController>();
                var placed = F<HeroItemPlacedSlot[]>(controller, "placedSlots");
                var onServer = me.Items.Single(i => i.Id == line[0].CurItem.id);
                // Equipping takes two presses: first pick the item in the line, then press an
                // empty placed slot. The wait ends when that slot holds the item, with the server
                // item bound to the hero in slot 1.
                line[0].OnPress();
                Assert.Equal(("Amulet of Life I", "+5% health"), (Text(controller, "itemName"), Text(controller, "itemDescr")));
                placed[0].OnPress();
                run.RunUntil(() => placed[0].CurItem != null, "item on slot 1");
                Assert.Equal((hero.ID, 1), (onServer.UnitId, onServer.Slot));
                // The count for id 1 falls from 2 to 1, and the first filter count falls from 3 to
                // 2.
                Assert.Equal(("1", "2"), (Text(line[0], "countText"), filters[0].text));
                Assert.NotEqual(hp, Text(card, "unitHP"));
                // A single press on a filled slot leaves the item on the hero; only the second
                // press removes it and restores the earlier HP text.
                placed[0].OnPress();
                run.Frames(5);
                Assert.Equal(hero.ID, onServer.UnitId);
                placed[0].OnPress();
                run.RunUntil(() => placed[0].CurItem == null, "slot 1 emptied");
                Assert.Equal((0, hp), (onServer.UnitId, Text(card, "unitHP")));

                // Pressing another hero's inventory card switches the window's ActiveUnit and the
                // hero card to that hero.
                Object.FindObjectsOfType<InventoryUnitCard>().Single(c => F<Unit>(c, "unit").ID == Units[1].ID).Pressed();
                Assert.Equal((Units[1].ID, Units[1].UnitName), (window.ActiveUnit.ID, Text(card, "unitName")));
                run.AssertNoErrors("104");
            }
        }

        // J30 + J26: the hire building searches (paid), shows the first offer and buys it; positions are saved for every unit
        // and parsed back, a team over the slot limit is refused, and a battle spawns the team at the saved cells.
        [Fact]
        public void HireHero_ThenArmyPositionsAndBattleSpawn()
        {
            using (var run = new GameRun())
            {
                run.ToMain();
                run.Frames(1);
                var me = run.Me;
                // Passing true includes inactive objects, so the controller is found before its
                // window opens.
                var hire = Object.FindObjectOfType<HireController>(true);
                var content = F<GameObject>(hire, "content");
                var cams = CamerasController.Instance;
                cams.SwitchLocation(true);
                Vector3 at = cams.capitalCam.camera.WorldToScreenPoint(Object.FindObjectsOfType<CapitalBuilding>().Single(x => x.targetWindow == WindowNames.HIRE_UNITS).transform.position);
                // The mouse is placed at the finger first so that pointer checks use the tapped
                // spot.
                Input.SetMouse(at, false);
                DigitalRubyShared.FingersScript.Instance.Tap(at.x, at.y);
                // The window opens at once, but its content stays hidden until the search reply
                // arrives.
                Assert.True(Shown(WindowNames.HIRE_UNITS) && !content.activeSelf);
                run.RunUntil(() => content.activeSelf, "offer shown");
                var offer = me.HireCandidates[0];
                Assert.Equal((900, offer.Price.ToString()), (me.Gold, Text(hire, "buyCost")));
                Assert.Equal(LocalizationController.Instance.GetText(StaticData.Instance.Get.GetUnit(offer.UnitId).name), hire.heroName.text);
                hire.BuyCurrent();
                run.RunUntil(() => !Shown(WindowNames.HIRE_UNITS), "window closed after buying");
                // Assert.Same shows the bought unit is the very candidate object the server
                // offered.
                Assert.Same(offer, me.Units.Last());
                Assert.Equal(900 - offer.Price, me.Gold);
                Assert.Equal(3, Slots.Count(s => s.gameObject.activeSelf));

                // J26, as the army window would place them: three in team is over the 2 slots; then one to cell 4, the rest out.
                int saved = 0;
                // Counts position-saved events. The handler is removed after use because the event
                // is static and would outlive this run.
                Action onSaved = () => saved++;
                ServerController.OnPositionSaved += onSaved;
                Unit a = Units.Single(u => u.ID == me.Units[0].Id), b = Units.Single(u => u.ID == me.Units[1].Id), c = Units.Single(u => u.ID == offer.Id);
                (c.position_x, c.position_y) = (3, 3);
                ServerController.Instance.Get.SaveUnitPotions();
                run.RunUntil(() => run.Errors.Count > 0, "three in team refused");
                // After the refused save, the new hero's server position is still 0,0.
                Assert.Equal((0, 0), (offer.X, offer.Y));
                (a.position_x, a.position_y, b.position_x, b.position_y, c.position_x, c.position_y) = (2, 2, 0, 0, 0, 0);
                ServerController.Instance.Get.SaveUnitPotions();
                run.RunUntil(() => saved == 1, "positions saved");
                ServerController.OnPositionSaved -= onSaved;
                Assert.Equal((2, 2, 0, 0), (me.Units[0].X, me.Units[0].Y, me.Units[1].X, me.Units[1].Y));
                Unit placed = PlayerData.Instance.unitsData.GetUnitsInTeam().Single();
                // The client turns the saved cell 2,2 into armyPos 4.
                Assert.Equal((me.Units[0].Id, 4), (placed.ID, placed.armyPos));

                ServerController.Instance.Get.StartQuest(me.Quests[0].Id);
                BattleController battle = null;
                // The predicate assigns battle as it checks, and waits until at least one cell of
                // the player's grid is taken.
                run.RunUntil(() => (battle = Find<BattleController>()) != null && battle.myTeamData.heroesGrid.cells.Any(x => !x.isFree), "battle spawned");
                // Single requires exactly one spawned hero with TeamID 1. Its GridIndex must equal
                // the saved armyPos.
                var spawned = Object.FindObjectsOfType<HeroAI>().Single(h => h.TeamID == 1);
                Assert.Equal((placed.ID, 4), (spawned.unitData.ID, spawned.GridIndex));
                run.AssertNoErrors("104", "206");
            }
        }
    }
}
