using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // Issue 6: quests (J31-J33) and the battle scene (J34-J43), the ten hero classes.
    public class BattleTests
    {
        static BattleController B
        {
            get { return BattleController.Instance; }
        }

        static bool Shown(WindowNames w)
        {
            GameWindow[] windows = GameRun.Field<GameWindow[]>(UIController.Instance.Get, "gameWindows");
            return GameRun.Field<GameObject>(windows[(int)w], "windowObj").activeSelf;
        }

        static int Popups(StatType type)
        {
            return Object.FindObjectsOfType<StatInfoText>().Count(p => p.name == "Stat" + type + "(Clone)");
        }

        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual);
        }

        static void Near(float expected, float actual)
        {
            Assert.InRange(actual, expected * 0.97f - 0.5f, expected * 1.03f + 0.5f);
        }

        // The server gives the player these heroes on the first cells (and a second quest in group 1); a new start logs them in.
        static GameRun Boot(int questPoints, params int[] unitIds)
        {
            var run = new GameRun();
            run.ToMain();
            GameServer.Player me = run.Me;
            me.Units.Clear();
            for (int i = 0; i < unitIds.Length; i++)
                run.Server.AddUnit(me, unitIds[i], 1, i);
            me.Quests.Add(new GameServer.UserQuest { Id = run.Server.NextId(), QuestId = 2, GroupId = 1, RewardGold = 140, RewardGems = 1 });
            me.QuestPoints = questPoints;
            run.Start();
            run.ToMain();
            return run;
        }

        // Opens the quest window as its capital building does; the cards fill from quest_update.
        static QuestItem[] OpenQuests(GameRun run)
        {
            UIController.Instance.Get.ActiveWindow(WindowNames.QUESTS);
            QuestItem[] items = GameRun.Field<QuestItem[]>(Object.FindObjectOfType<QuestController>(), "questItems");
            string name = LocalizationController.Instance.GetText("QuestGroup1.Name");
            run.RunUntil(() => GameRun.Field<QuestItem.QGInfo>(items[0], "qgInfo").qgName.text == name, "quest cards filled");
            return items;
        }

        static void StartBattle(GameRun run, QuestItem item)
        {
            item.StartQuest();
            run.RunUntil(() => B != null && B.AllHeroes.Count > 0, "battle started");
        }

        // Waits until the hero may cast, casts through its card (the ultimate through the panel's toggle first) and runs the
        // attack to its end; returns the health the enemies lost meanwhile and whether seen() held at some frame.
        static (float dealt, bool seen) Cast(GameRun run, HeroAI hero, bool ultimate, Func<bool> seen = null)
        {
            HeroCard card = UnitPanel.Instance.myTeam.teamCards[hero.ID];
            Func<bool> free = () => !B.AttackHighlight && !B.SpecialAttack.IsHaveAttack;
            if (ultimate)
            {
                run.RunUntil(() => free() && B.myTeamData.TeamFocus >= B.TargetFocus, "focus bar full");
                UnitPanel.Instance.Ultimate();
                Assert.True(card.UltimateMoveButton.activeSelf);
                card.UltimateMove();
                Assert.Equal(0, B.myTeamData.TeamFocus);
            }
            else
            {
                run.RunUntil(() => free() && card.SpecialMoveButton.activeSelf, hero.name + " special button");
                card.SpecialMove();
            }
            run.RunUntil(() => hero.AttackHighlight, hero.name + " attack starts");
            float hp = B.enemyTeamData.teamHeroes.Sum(e => e.Health);
            bool saw = false;
            run.RunUntil(() => { saw |= seen != null && seen(); return !hero.AttackHighlight; }, hero.name + " attack ends");
            return (hp - B.enemyTeamData.teamHeroes.Sum(e => e.Health), saw);
        }

        // J31 + J33 + J32 + J34-J36 + J40 + J41 (quest) + J42: browse, buy points, and a quest battle that plays itself to a win.
        [Fact]
        public void QuestBattle_PlaysItselfToTheEnd_RewardsShownAndPaid()
        {
            using (var run = Boot(3, 1, 2, 3, 4, 5, 7))
            {
                GameServer.Player me = run.Me;
                QuestItem[] items = OpenQuests(run);
                var group = GameRun.Field<QuestItem.QGInfo>(items[0], "qgInfo");
                Assert.Equal(me.Quests.Count(q => q.GroupId == 1).ToString(), group.availableQuestsCount.text);
                Assert.Equal("0 / 100", group.reputationQG.text);
                Assert.True(GameRun.Field<GameObject>(items[0], "activeElem").activeSelf);
                Assert.False(GameRun.Field<GameObject>(items[1], "activeElem").activeSelf);

                // J33: points bought for gems; the cards refresh.
                ServerController.Instance.Get.BuyQuestPoints();
                run.RunUntil(() => PlayerData.Instance.questPoints == 10, "quest points bought");
                Assert.Equal(95, me.Gems);

                // J31: an inactive group does not expand; the active one does, then a left swipe shows the next quest.
                RectTransform rect = items[0].GetComponent<RectTransform>();
                items[1].ExpandQuest();
                items[0].ExpandQuest();
                run.RunUntil(() => rect.sizeDelta.y == 400, "card expanded");
                run.Frames(1);
                Assert.Equal(100, items[1].GetComponent<RectTransform>().sizeDelta.y);
                var info = GameRun.Field<QuestItem.QuestInfo>(items[0], "questInfo");
                Func<GameServer.UserQuest> shown = () => me.Quests.Single(q => q.Id == GameRun.Field<ServerResponces.UserQuest>(items[0], "curQuest").id);
                GameServer.UserQuest first = shown();
                Assert.Equal(LocalizationController.Instance.GetText("Quest" + first.QuestId + ".Name"), info.questName.text);
                Assert.Equal(first.RewardGold.ToString(), info.rewardGold.text);
                Input.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(400, 300) });
                run.Frames(1);
                Input.SetTouches(new Touch { phase = TouchPhase.Ended, position = new Vector2(100, 310) });
                run.Frames(1);
                Input.SetTouches();
                run.RunUntil(() => shown() != first && info.rewardGold.text == shown().RewardGold.ToString(), "next quest shown");

                // J32 + J34: the quest starts; the battle sets up on the quest level with the saved cells and stage 1's defenders.
                GameServer.UserQuest quest = shown();
                int gold = me.Gold, gems = me.Gems, reputation = me.QuestGroups[0].Reputation;
                StartBattle(run, items[0]);
                Assert.Equal(9, me.QuestPoints);
                Assert.False(SceneManager.GetSceneByName("main").isLoaded);
                Assert.Equal(2, LevelInfo.Instance.LevelID);
                Assert.True(run.Errors.Count < 2, string.Join("\n", run.Errors));
                HeroAI[] mine = B.myTeamData.teamHeroes.ToArray();
                Assert.Equal(PlayerData.Instance.unitsData.playerUnits.Select(u => u.armyPos).OrderBy(x => x), mine.Select(h => h.GridIndex).OrderBy(x => x));
                // The quest's city defends: its last NPC entry in stage 1, the one before in stage 2.
                var npc = GameServer.Server.A(run.Server.City(quest.QuestId), "npc");
                Assert.Equal(new[] { GameServer.Server.I(npc[2], "unit_id") }, B.enemyTeamData.teamHeroes.Select(h => h.HeroID));
                Assert.Equal(6, UnitPanel.Instance.myTeam.teamCards.Count);
                Assert.Single(UnitPanel.Instance.enemyTeam.teamCards);
                Interface.TeamUI hud = BattleInterface.Instance.MyTeamUI;
                Assert.True(hud.RaidInfoPanel.gameObject.activeSelf);
                Assert.Equal("6", GameRun.Field<Text>(hud.RaidInfoPanel, "onField").text);
                Assert.Equal(10, B.CameraPivot.position.y);

                // J35 + J36: turns run by themselves; hits pop up their numbers, which go when their clip ends; the bar drops.
                StatInfoText popup = null;
                run.RunUntil(() => (popup = Object.FindObjectsOfType<StatInfoText>().FirstOrDefault()) != null, "a hit pop-up");
                Assert.Equal(0, B.CameraPivot.position.y);
                Assert.Matches("^[0-9]+$", GameRun.Field<TextMeshProUGUI>(popup, "Text").text);
                run.RunUntil(() => popup == null, "pop-up gone");
                Image enemyBar = BattleInterface.Instance.EnemyTeamUI.HealthBar.HpBar;
                run.RunUntil(() => enemyBar.fillAmount < 1, "enemy bar drops");

                // J40 + J35: the defender dies, leaves a gravestone and its card; the team walks on and stage 2's defender comes.
                HeroAI defender = B.enemyTeamData.teamHeroes[0];
                run.RunUntil(() => defender.isDead, "defender dies");
                Assert.True(B.enemyTeamData.gravestones.ContainsKey(defender.GridIndex));
                Assert.Empty(UnitPanel.Instance.enemyTeam.teamCards);
                run.RunUntil(() => B.CurrentStage == 2 && !defender.gameObject.activeSelf, "stage 2");
                Assert.Equal(new[] { GameServer.Server.I(npc[1], "unit_id") }, B.enemyTeamData.teamHeroes.Select(h => h.HeroID));
                Assert.Equal(LevelInfo.Instance.Stages[1].Position, B.CameraPivot.position.x);

                // J41 + J42: the battle ends by itself, is reported won, and the result shows what the server paid.
                run.RunUntil(() => !SceneManager.GetSceneByName("battle").isLoaded && Shown(WindowNames.BATTLE_RESULT), "result window", 20000);
                Assert.Contains(run.Log, l => l.StartsWith("quest_finish\n") && l.Contains("user_quest_id:" + quest.Id + ";is_win:1;"));
                Assert.Equal(gold + quest.RewardGold, me.Gold);
                Assert.Equal(gems + quest.RewardGems, me.Gems);
                Assert.Equal(reputation + 10, me.QuestGroups[0].Reputation);
                Assert.DoesNotContain(me.Quests, q => q.Id == quest.Id);
                BattleResultWindow result = Object.FindObjectOfType<BattleResultWindow>();
                Assert.True(GameRun.Field<GameObject[]>(result, "winloosePanels")[1].activeSelf);
                QuestFinishResult panel = result.GetComponentInChildren<QuestFinishResult>();
                Assert.Equal(quest.RewardGold.ToString(), GameRun.Field<TextMeshProUGUI>(panel, "coins").text);
                Assert.Equal(quest.RewardGems.ToString(), GameRun.Field<TextMeshProUGUI>(panel, "crystals").text);
                result.OnOk();
                Assert.True(Shown(WindowNames.QUESTS));
                NoErrors(run);
            }
        }

        // The battle logs each stage move as an error ("move1"); anything else is a fault.
        static void NoErrors(GameRun run)
        {
            Assert.Empty(run.Errors.Where(e => e != "move1" && e != "{\"status\":\"error\",\"id\":\"104\"}"));
        }
    }
}
