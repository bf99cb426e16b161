using System;
using System.Collections.Generic;
using System.Linq;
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
        static bool Shown(WindowNames w)
        {
            GameWindow[] windows = F<GameWindow[]>(UIController.Instance.Get, "gameWindows");
            return F<GameObject>(windows[(int)w], "windowObj").activeSelf;
        }

        static T F<T>(object target, string field)
        {
            return GameRun.Field<T>(target, field);
        }

        static string Text(object target, string field)
        {
            return F<TextMeshProUGUI>(target, field).text;
        }

        static List<Unit> Units
        {
            get { return PlayerData.Instance.unitsData.playerUnits; }
        }

        static HeroSlot[] Slots
        {
            get { return Slots; }
        }

        static T Find<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }

        // J19 + J20 + J21 + J22 + J29: the list shows a slot per hero; a tap opens the profile, paging wraps; level-up is paid
        // and refreshes list and profile; the class choice due at level 2 is paid in gems; the raised player level shows on close.
        [Fact]
        public void HeroList_ProfileLevelUpClassUpAndPlayerLevelUp()
        {
            using (var run = new GameRun())
            {
                run.ToMain();
                run.Frames(1);
                GameServer.Player me = run.Me;
                HeroSlot[] slots = Slots;
                Assert.Equal(new[] { true, true, false }, slots.Take(3).Select(s => s.gameObject.activeSelf));
                Assert.Equal("1", Text(slots[0], "level"));
                Assert.Same(MainStorage.Instance.GetHeroStorageByID(Units[1].unitID).GetIco(MainStorage.HeroIcoType.MINI), F<Image>(slots[1], "heroImage").sprite);

                // J20: the profile of the tapped hero; paging wraps both ways.
                Unit hero = Units[1];
                slots[1].Pressed();
                HeroProfile profile = Find<HeroProfile>();
                Assert.True(Shown(WindowNames.HERO_PROFILE));
                StaticClasses.UnitLevel lv = StaticData.Instance.Get.GetUnit(hero.unitID).level[1];
                Assert.Equal((hero.UnitName, "1"), (profile.heroName.text, Text(profile, "level")));
                Assert.Equal(hero.Strengts + " (<color=green>+" + lv.bonus[0].stat_bonus + "</color>)", profile.stats[0].text);
                Assert.Equal("Heavy - Physical", Text(profile, "heroType"));
                Assert.Equal(lv.condition_gold.ToString(), Text(profile, "levelUpCost"));
                Assert.True(profile.levelUpButton.activeSelf && !profile.rarityButton.activeSelf);
                profile.ChangeHero(true);
                Assert.Equal(Units[0].UnitName, profile.heroName.text);
                profile.ChangeHero(false);
                Assert.Equal(hero.UnitName, profile.heroName.text);

                // J21 (+J29 set-up: the server has raised the player to level 2 meanwhile).
                me.Level = 2;
                profile.LevelUp();
                run.RunUntil(() => me.Units.Single(u => u.Id == hero.ID).Level == 2 && Text(profile, "level") == "2", "hero level 2 on server and profile");
                Assert.Equal((1000 - lv.condition_gold, me.Gold), (me.Gold, PlayerData.Instance.gold));
                Assert.Equal("2", Text(slots[0], "level"));
                Assert.Equal(hero.ID, Units[0].ID);
                Assert.True(profile.rarityButton.activeSelf && !profile.levelUpButton.activeSelf);

                // J22: nothing is sent until a card is chosen; the chosen class is paid and the profile comes back.
                profile.RarityUp();
                Assert.True(Shown(WindowNames.UNIT_CLASS));
                HeroClassWindow classes = Find<HeroClassWindow>();
                StaticClasses.UnitClass[] next = StaticData.Instance.Get.GetUnit(hero.unitID).unit_class;
                Assert.Equal(next[0].condition_gems.ToString(), Text(classes, "upgradeCostText"));
                classes.UpgradeClass();
                run.Frames(5);
                Assert.DoesNotContain(run.Log, l => l.StartsWith("unit_upgrade_class"));
                classes.ChooseClass(1);
                classes.UpgradeClass();
                run.RunUntil(() => Shown(WindowNames.HERO_PROFILE), "back on the profile");
                Assert.Equal(next[1].id, me.Units.Single(u => u.Id == hero.ID).ClassId);
                Assert.Equal(100 - next[1].condition_gems, me.Gems);
                Assert.True(profile.levelUpButton.activeSelf);
                profile.UpdateBonusStats();
                HeroProfileBonusStat[] bonus = F<HeroProfileBonusStat[]>(profile, "bonusStats");
                StaticClasses.Bonus classBonus = next[1].bonus[0];
                Assert.True(bonus[classBonus.stat_id - 7].gameObject.activeSelf);
                Assert.Equal("+" + classBonus.stat_bonus, Text(bonus[classBonus.stat_id - 7], "amount"));

                // J29: the next close shows the level-up window instead.
                UIController.Instance.Get.CloseWindow();
                Assert.True(Shown(WindowNames.LEVEL_UP));
                Assert.Equal("2", Text(Find<LevelUpWindow>(), "level"));
                UIController.Instance.Get.CloseWindow();
                Assert.False(Shown(WindowNames.LEVEL_UP));
                run.AssertNoErrors("104");
            }
        }

        // J28 + J23 + J27: the slot's context menu opens and toggles, its buttons reach profile, level-up, class-up, items
        // and sale; the profile sells too; team slots are bought at static prices once the level allows.
        [Fact]
        public void ContextMenu_SellAndTeamSlots()
        {
            using (var run = new GameRun())
            {
                run.ToMain();
                run.Frames(1);
                GameServer.Player me = run.Me;
                HeroSlot[] slots = Slots;
                HeroContextMenu menu = Find<HeroContextMenu>();
                GameObject[] upButtons = F<GameObject[]>(menu, "levelUpButtons");
                Unit first = Units[0], second = Units[1];

                slots[0].ShowContextMenu();
                run.Frames(10);
                Assert.Equal(Vector3.one, menu.transform.localScale);
                Assert.True(upButtons[0].activeSelf && !upButtons[1].activeSelf);
                slots[0].ShowContextMenu();
                run.Frames(10);
                Assert.Equal(0f, menu.transform.localScale.x);

                slots[1].ShowContextMenu();
                menu.OpenProfile();
                Assert.True(Shown(WindowNames.HERO_PROFILE));
                Assert.Equal(second.UnitName, Find<HeroProfile>().heroName.text);
                Assert.Equal(0f, menu.transform.localScale.x);
                UIController.Instance.Get.CloseWindow();

                // Level-up from the menu; at level 2 the menu offers the class choice instead.
                slots[0].ShowContextMenu();
                menu.LevelUP();
                run.RunUntil(() => Units.Single(u => u.ID == first.ID).level == 2, "first hero at level 2");
                Assert.Equal(2, me.Units.Single(u => u.Id == first.ID).Level);
                slots[0].ShowContextMenu();
                Assert.True(upButtons[1].activeSelf && !upButtons[0].activeSelf);
                menu.ClassUP();
                Assert.True(Shown(WindowNames.UNIT_CLASS));
                Assert.Equal(first.UnitName, Text(Find<HeroClassWindow>(), "unitName"));
                slots[0].ShowContextMenu();
                menu.OpenInventory();
                Assert.True(Shown(WindowNames.UNIT_ITEMS));
                Assert.Equal(first.ID, Find<HeroItemWindow>().ActiveUnit.ID);

                // J23: sold from the menu, then from the profile, which closes.
                int gold = me.Gold;
                slots[0].ShowContextMenu();
                menu.SellHero();
                run.RunUntil(() => Units.Count == 1, "hero sold");
                Assert.Equal(new[] { second.ID }, me.Units.Select(u => u.Id));
                Assert.Equal(gold + 50 + 50, me.Gold);
                Assert.Equal(new[] { true, false }, slots.Take(2).Select(s => s.gameObject.activeSelf));
                slots[0].Pressed();
                Find<HeroProfile>().SellHero();
                run.RunUntil(() => Units.Count == 0, "last hero sold");
                Assert.Empty(me.Units);
                Assert.False(Shown(WindowNames.HERO_PROFILE) || slots[0].gameObject.activeSelf);

                // J27: slot 3 is free at level 1; slot 4 needs level 2, then costs its gold.
                ServerController.Instance.Get.BuyTeamSlot();
                run.RunUntil(() => PlayerData.Instance.unitsData.playerSlotsCount == 3, "third team slot");
                Assert.Equal(3, me.TeamSlots);
                ServerController.Instance.Get.BuyTeamSlot();
                run.RunUntil(() => run.Errors.Count > 0, "slot 4 refused at level 1");
                Assert.Equal(3, me.TeamSlots);
                me.Level = 2;
                gold = me.Gold;
                ServerController.Instance.Get.BuyTeamSlot();
                run.RunUntil(() => PlayerData.Instance.unitsData.playerSlotsCount == 4, "fourth team slot");
                Assert.Equal(gold - StaticData.Instance.Get.GetSlotInfo(3).condition_gold, me.Gold);
                Assert.Equal(me.Gold, PlayerData.Instance.gold);
                run.AssertNoErrors("104", "206");
            }
        }

        // J24 + J25: a returning player with training points and items trains a hero from its profile, then equips an item
        // (pick it, press an empty slot) and takes it off (two presses), with the item counts, filters and hero card following.
        [Fact]
        public void Training_AndEquipItems()
        {
            using (var run = new GameRun())
            {
                GameServer.Player me = run.Server.NewPlayer(0);
                foreach (int id in new[] { 1, 1, 2, 9 })
                    run.Server.AddItem(me, id);
                me.TrainingPoints = 1;
                PlayerPrefsController.PlayerID = me.Id;
                run.ToMain();
                run.Frames(1);
                HeroSlot[] slots = Slots;
                Unit hero = Units[0];
                slots[0].Pressed();
                HeroProfile profile = Find<HeroProfile>();

                // J24: groups by intensity, trainings of the chosen group, their costs; training spends and resets the choice.
                profile.ToTrain();
                Assert.True(Shown(WindowNames.TRAINING));
                TrainingWindow training = Find<TrainingWindow>();
                TextMeshProUGUI[] groups = F<TextMeshProUGUI[]>(training, "groupNames");
                TextMeshProUGUI[] names = F<TextMeshProUGUI[]>(training, "trainingNames");
                GameObject trainButton = F<GameObject>(training, "trainButton");
                Assert.Equal(hero.UnitName, Text(training, "heroName"));
                Assert.Equal(new[] { "Light", "Hard" }, groups.Where(g => g.gameObject.activeSelf).Select(g => g.text));
                Assert.Equal("Strength Training", names[0].text);
                Assert.False(trainButton.activeSelf);
                training.SelectGroup(1);
                training.SelectTraining(0);
                Assert.Equal("100", Text(training, "gold"));
                Assert.Equal("1", Text(training, "points"));
                Assert.True(trainButton.activeSelf);
                training.Train();
                run.RunUntil(() => !trainButton.activeSelf, "training confirmed");
                Assert.Equal(new[] { 2 }, me.Units.Single(u => u.Id == hero.ID).Trainings);
                Assert.Equal((0, 900), (me.TrainingPoints, me.Gold));
                Assert.Equal(("", 900), (Text(training, "gold"), PlayerData.Instance.gold));

                // J25: hero cards, the hero's card, free items by level with counts per bonus, filter by bonus.
                UIController.Instance.Get.OpenUnitProfile(hero);
                profile.ToInventory();
                Assert.True(Shown(WindowNames.UNIT_ITEMS));
                HeroItemWindow window = Find<HeroItemWindow>();
                HeroItems.UnitData card = Find<HeroItems.UnitData>();
                ItemLevel[] levels = F<ItemLevel[]>(window, "levels");
                ItemSlotBase[] line = F<ItemSlotBase[]>(F<ItemsLine[]>(levels[0], "lines")[0], "lineSlots");
                TextMeshProUGUI[] filters = F<TextMeshProUGUI[]>(window, "itemsFilterCount");
                InventoryUnitCard[] heroCards = Object.FindObjectsOfType<InventoryUnitCard>();
                Assert.Equal(hero.UnitName, Text(card, "unitName"));
                string hp = Text(card, "unitHP");
                Assert.Equal(new[] { 1, 2 }, line.Where(x => x.gameObject.activeSelf).Select(x => x.CurItem.item_id));
                Assert.Equal("2", Text(line[0], "countText"));
                Assert.True(levels[1].gameObject.activeSelf);
                Assert.Equal(new[] { "3", "1", "0" }, filters.Take(3).Select(f => f.text));
                window.SetFilter(9);
                Assert.Equal(new[] { 2 }, line.Where(x => x.gameObject.activeSelf).Select(x => x.CurItem.item_id));
                Assert.False(levels[1].gameObject.activeSelf);
                window.SetFilter(-1);

                // Equip: pick item 1, press the empty first slot.
                HeroItemSlotController controller = window.GetComponent<HeroItemSlotController>();
                HeroItemPlacedSlot[] placed = F<HeroItemPlacedSlot[]>(controller, "placedSlots");
                ServerResponces.Item item = line[0].CurItem;
                line[0].OnPress();
                Assert.Equal("Amulet of Life I", Text(controller, "itemName"));
                Assert.Equal("+5% health", Text(controller, "itemDescr"));
                placed[0].OnPress();
                run.RunUntil(() => placed[0].CurItem != null, "item on slot 1");
                GameServer.Item onServer = me.Items.Single(i => i.Id == item.id);
                Assert.Equal((hero.ID, 1), (onServer.UnitId, onServer.Slot));
                Assert.Equal(("1", "2"), (Text(line[0], "countText"), filters[0].text));
                Assert.NotEqual(hp, Text(card, "unitHP"));

                // Unequip takes two presses on the same slot.
                placed[0].OnPress();
                run.Frames(5);
                Assert.Equal(hero.ID, onServer.UnitId);
                placed[0].OnPress();
                run.RunUntil(() => placed[0].CurItem == null, "slot 1 emptied");
                Assert.Equal(0, onServer.UnitId);
                Assert.Equal(hp, Text(card, "unitHP"));

                // InventoryUnitCard: pressing the other hero's card shows that hero.
                InventoryUnitCard other = heroCards.Single(c => F<Unit>(c, "unit").ID == Units[1].ID);
                other.Pressed();
                Assert.Equal(Units[1].ID, window.ActiveUnit.ID);
                Assert.Equal(Units[1].UnitName, Text(card, "unitName"));
                run.AssertNoErrors("104");
            }
        }

        // J30 + J26: the hire building searches (paid), shows the first offer and buys it; positions are saved for every
        // unit and parsed back, a team over the slot limit is refused, and a battle spawns the team at the saved cells.
        [Fact]
        public void HireHero_ThenArmyPositionsAndBattleSpawn()
        {
            using (var run = new GameRun())
            {
                run.ToMain();
                run.Frames(1);
                GameServer.Player me = run.Me;
                HireController hire = Object.FindObjectOfType<HireController>(true);
                GameObject content = F<GameObject>(hire, "content");
                CamerasController cams = CamerasController.Instance;
                cams.SwitchLocation(true);
                Vector3 at = cams.capitalCam.camera.WorldToScreenPoint(Object.FindObjectsOfType<CapitalBuilding>().Single(x => x.targetWindow == WindowNames.HIRE_UNITS).transform.position);
                Input.SetMouse(at, false);
                DigitalRubyShared.FingersScript.Instance.Tap(at.x, at.y);
                Assert.True(Shown(WindowNames.HIRE_UNITS));
                Assert.False(content.activeSelf);
                run.RunUntil(() => content.activeSelf, "offer shown");
                GameServer.Unit offer = me.HireCandidates[0];
                Assert.Equal(900, me.Gold);
                Assert.Equal(offer.Price.ToString(), Text(hire, "buyCost"));
                Assert.Equal(LocalizationController.Instance.GetText(StaticData.Instance.Get.GetUnit(offer.UnitId).name), hire.heroName.text);
                hire.BuyCurrent();
                run.RunUntil(() => !Shown(WindowNames.HIRE_UNITS), "window closed after buying");
                Assert.Same(offer, me.Units.Last());
                Assert.Equal(900 - offer.Price, me.Gold);
                Assert.Contains(Units, u => u.ID == offer.Id);
                Assert.Equal(3, Slots.Count(s => s.gameObject.activeSelf));

                // J26: as the army window would: all three placed is over the 2 slots and refused; then one moved to cell 4, one out.
                int saved = 0;
                Action onSaved = () => saved++;
                ServerController.OnPositionSaved += onSaved;
                Unit a = Units.Single(u => u.ID == me.Units[0].Id), b = Units.Single(u => u.ID == me.Units[1].Id), c = Units.Single(u => u.ID == offer.Id);
                (c.position_x, c.position_y) = (3, 3);
                ServerController.Instance.Get.SaveUnitPotions();
                run.RunUntil(() => run.Errors.Count > 0, "three in team refused");
                Assert.Equal((0, 0), (offer.X, offer.Y));
                (a.position_x, a.position_y, b.position_x, b.position_y, c.position_x, c.position_y) = (2, 2, 0, 0, 0, 0);
                ServerController.Instance.Get.SaveUnitPotions();
                run.RunUntil(() => saved == 1, "positions saved");
                ServerController.OnPositionSaved -= onSaved;
                Assert.Equal((2, 2), (me.Units[0].X, me.Units[0].Y));
                Assert.Equal((0, 0), (me.Units[1].X, me.Units[1].Y));
                Unit placed = PlayerData.Instance.unitsData.GetUnitsInTeam().Single();
                Assert.Equal((me.Units[0].Id, 4), (placed.ID, placed.armyPos));

                // The battle spawns the team at those cells.
                ServerController.Instance.Get.StartQuest(me.Quests[0].Id);
                BattleController battle = null;
                run.RunUntil(() => (battle = Find<BattleController>()) != null && battle.myTeamData.heroesGrid.cells.Any(x => !x.isFree), "battle spawned");
                Assert.Equal(new[] { 4 }, Enumerable.Range(0, 9).Where(i => !battle.myTeamData.heroesGrid.cells[i].isFree));
                HeroAI spawned = Object.FindObjectsOfType<HeroAI>().Single(h => h.TeamID == 1);
                Assert.Equal((placed.ID, 4), (spawned.unitData.ID, spawned.GridIndex));
                run.AssertNoErrors("104", "206");
            }
        }
    }
}
