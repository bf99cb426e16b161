using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Server = GameServer.Server;

namespace Game.Tests
{
    // Issue 6: quests (J31-J33) and the battle scene (J34-J43), the ten hero classes.
    public class BattleTests
    {
        static BattleController B { get { return BattleController.Instance; } }

        static List<HeroAI> Mine { get { return B.myTeamData.teamHeroes; } }

        static T F<T>(object target, string field)
        {
            return GameRun.Field<T>(target, field);
        }

        static bool Shown(WindowNames w)
        {
            GameWindow[] windows = F<GameWindow[]>(UIController.Instance.Get, "gameWindows");
            return F<GameObject>(windows[(int)w], "windowObj").activeSelf;
        }

        static int Popups(StatType type)
        {
            return Object.FindObjectsOfType<StatInfoText>().Count(p => p.name == "Stat" + type + "(Clone)");
        }

        static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual);
        }

        // Damage within its 1% noise per hit.
        static void Near(float expected, float actual, string what)
        {
            Assert.True(Math.Abs(actual - expected) <= expected * 0.03f + 0.5f, what + ": " + actual + " != " + expected);
        }

        // The server gives the player these heroes on the first cells and quests 2 and 3 in group 1 (cities 2 and 3 hold three defenders); the client gets the heroes in
        // the reply to a team save, as the team editor sends it.
        static GameRun Boot(int questPoints, params int[] unitIds)
        {
            return Boot(null, questPoints, unitIds);
        }

        static GameRun Boot(Action<string> editServerData, int questPoints, params int[] unitIds)
        {
            var run = new GameRun(editServerData);
            run.ToMain();
            GameServer.Player me = run.Me;
            me.Units.Clear();
            for (int i = 0; i < unitIds.Length; i++)
                run.Server.AddUnit(me, unitIds[i], 1, i);
            me.Quests.RemoveAll(q => q.GroupId == 1);
            for (int i = 1; i <= 2; i++)
                me.Quests.Add(new GameServer.UserQuest { Id = run.Server.NextId(), QuestId = i + 1, GroupId = 1, RewardGold = 60 * i, RewardGems = i });
            me.QuestPoints = questPoints;
            me.TeamSlots = unitIds.Length;
            ServerController.Instance.Get.SaveUnitPotions();
            run.RunUntil(() => PlayerData.Instance.unitsData.playerUnits.Count == unitIds.Length, "team saved");
            return run;
        }

        // Opens the quest window as its capital building does; the cards fill from quest_update.
        static QuestItem[] OpenQuests(GameRun run)
        {
            UIController.Instance.Get.ActiveWindow(WindowNames.QUESTS);
            QuestItem[] items = F<QuestItem[]>(Object.FindObjectOfType<QuestController>(), "questItems");
            string name = LocalizationController.Instance.GetText("QuestGroup1.Name");
            run.RunUntil(() => F<QuestItem.QGInfo>(items[0], "qgInfo").qgName.text == name, "quest cards filled");
            return items;
        }

        static void StartBattle(GameRun run, QuestItem item)
        {
            item.StartQuest();
            run.RunUntil(() => B != null && B.AllHeroes.Count > 0, "battle started");
        }

        // Waits until the hero may cast, casts through its card (the ultimate through the panel's toggle first), runs the attack
        // to its end calling each() at every frame of it, and returns the health the enemies lost meanwhile.
        static float Cast(GameRun run, HeroAI hero, bool ultimate, Action each = null)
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
            return Dealt(run, () =>
            {
                if (hero.AttackHighlight && each != null)
                    each();
                return !hero.AttackHighlight;
            });
        }

        static float Dealt(GameRun run, Func<bool> until)
        {
            float hp = B.enemyTeamData.teamHeroes.Sum(e => e.Health);
            run.RunUntil(until, "attack ends");
            return hp - B.enemyTeamData.teamHeroes.Sum(e => e.Health);
        }

        // J31 + J33 + J32 + J34-J36 + J40 + J41 (quest) + J42: browse, buy points, and a quest battle that plays itself to a win.
        [Fact]
        public void QuestBattle_PlaysItselfToTheEnd_RewardsShownAndPaid()
        {
            using (var run = Boot(3, 1, 2, 3, 4, 5, 7))
            {
                GameServer.Player me = run.Me;
                QuestItem[] items = OpenQuests(run);
                var group = F<QuestItem.QGInfo>(items[0], "qgInfo");
                Assert.Equal("2", group.availableQuestsCount.text);
                Assert.Equal("0 / 100", group.reputationQG.text);
                Assert.False(F<GameObject>(items[1], "activeElem").activeSelf);

                // J33: points bought for gems.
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
                var info = F<QuestItem.QuestInfo>(items[0], "questInfo");
                Func<GameServer.UserQuest> shown = () => me.Quests.Single(q => q.Id == F<ServerResponces.UserQuest>(items[0], "curQuest").id);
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
                Assert.Equal(2, LevelInfo.Instance.LevelID);
                Assert.Equal(PlayerData.Instance.unitsData.playerUnits.Select(u => u.armyPos).OrderBy(x => x), Mine.Select(h => h.GridIndex).OrderBy(x => x));
                // The quest's city defends: its last NPC entry in stage 1, the one before in stage 2.
                var npc = Server.A(run.Server.City(quest.QuestId), "npc");
                Assert.Equal(new[] { Server.I(npc[2], "unit_id") }, B.enemyTeamData.teamHeroes.Select(h => h.HeroID));
                Assert.Equal(6, UnitPanel.Instance.myTeam.teamCards.Count);
                Assert.Equal("6", F<Text>(BattleInterface.Instance.MyTeamUI.RaidInfoPanel, "onField").text);
                Assert.Equal("1", F<Text>(BattleInterface.Instance.EnemyTeamUI.RaidInfoPanel, "onField").text);
                AudioSource music = F<AudioSource>(SoundManager.THIS.Get, "music");
                Assert.Same(F<AudioClip>(SoundManager.THIS.Get, "battleMusic"), music.clip);
                Assert.Equal(10, B.CameraPivot.position.y);

                // J35 + J36: turns run by themselves; hits pop up their numbers, which go when their clip ends; the bar drops.
                StatInfoText popup = null;
                run.RunUntil(() => (popup = Object.FindObjectsOfType<StatInfoText>().FirstOrDefault()) != null, "a hit pop-up");
                Assert.Equal(0, B.CameraPivot.position.y);
                Assert.False(SceneManager.GetSceneByName("main").isLoaded);
                Assert.Matches("^[0-9]+$", F<TextMeshProUGUI>(popup, "Text").text);
                run.RunUntil(() => popup == null, "pop-up gone");
                Image enemyBar = BattleInterface.Instance.EnemyTeamUI.HealthBar.HpBar;
                run.RunUntil(() => enemyBar.fillAmount < 1, "enemy bar drops");

                // J40 + J35: the defender dies, leaves a gravestone and its card; the team walks on and stage 2's defender comes.
                HeroAI defender = B.enemyTeamData.teamHeroes[0];
                run.RunUntil(() => defender.isDead, "defender dies");
                Assert.True(B.enemyTeamData.gravestones.ContainsKey(defender.GridIndex));
                Assert.Empty(UnitPanel.Instance.enemyTeam.teamCards);
                run.RunUntil(() => B.CurrentStage == 2 && !defender.gameObject.activeSelf, "stage 2");
                Assert.Equal(new[] { Server.I(npc[1], "unit_id") }, B.enemyTeamData.teamHeroes.Select(h => h.HeroID));
                Assert.Equal(LevelInfo.Instance.Stages[1].Position, B.CameraPivot.position.x);

                // J41 + J42: the battle ends by itself, is reported won, and the result shows what the server paid.
                run.RunUntil(() => !SceneManager.GetSceneByName("battle").isLoaded && Shown(WindowNames.BATTLE_RESULT), "result window", 20000);
                Assert.Contains(run.Log, l => l.StartsWith("quest_finish\n") && l.Contains("user_quest_id:" + quest.Id + ";is_win:1;"));
                Assert.Equal((gold + quest.RewardGold, gems + quest.RewardGems, reputation + 10), (me.Gold, me.Gems, me.QuestGroups[0].Reputation));
                Assert.DoesNotContain(me.Quests, q => q.Id == quest.Id);
                BattleResultWindow result = Object.FindObjectOfType<BattleResultWindow>();
                Assert.True(F<GameObject[]>(result, "winloosePanels")[1].activeSelf);
                QuestFinishResult panel = result.GetComponentInChildren<QuestFinishResult>();
                Assert.Equal(quest.RewardGold.ToString(), F<TextMeshProUGUI>(panel, "coins").text);
                Assert.Equal(quest.RewardGems.ToString(), F<TextMeshProUGUI>(panel, "crystals").text);
                Assert.Same(F<AudioClip>(SoundManager.THIS.Get, "menuMusic"), music.clip);
                result.OnOk();
                Assert.True(Shown(WindowNames.QUESTS));
                NoErrors(run);
            }
        }

        // J41 + J34 for the other battle types (their own fights are tested with their jobs): each loads its level by type id,
        // shows the unit counter only against NPCs, and its end is reported with its type's command: the starting team wins
        // city 1 by itself, the others surrender.
        [Fact]
        public void EveryBattleType_LoadsItsLevelAndReportsItsEnd()
        {
            using (var run = new GameRun())
            {
                run.ToMain();
                ServerController.Instance.Get.GetUserProfile(1);
                run.RunUntil(() => PlayerData.Instance.otherUser.userData != null, "opponent profile");
                var types = new (BattleType type, int level, string report, string sent)[]
                {
                    (BattleType.CITY_CAPTURE, 2, "city_capture_finish", "is_win:1;stats_sum:10;"), (BattleType.RUSH, 1, "rush_fight_finish", "opponent_id:1;is_win:0;"),
                    (BattleType.LEAGUE, 1, "tournament_fight_finish", "opponent_id:1;is_win:0;"), (BattleType.CLAN_WAR, 1, "clan_war_fight_finish", "opponent_id:1;is_win:0;"),
                    (BattleType.RAID_PERSONAL, 1, "raid_personal_finish", "hp:"), (BattleType.RAID_CLAN, 0, "raid_(clan|personal)_finish", "hp:")
                };
                foreach (var t in types)
                {
                    Func<int> reports = () => run.Log.Count(l => Regex.IsMatch(l, "^" + t.report + "\n"));
                    int before = reports();
                    if (t.type == BattleType.CITY_CAPTURE)
                        ServerController.Instance.Get.StartCityCapture(1, 10);
                    else
                        ServerController.OnBattleStart(t.type);
                    run.RunUntil(() => B != null && B.AllHeroes.Count > 0, t.type + " battle");
                    Assert.Equal(t.level, LevelInfo.Instance.LevelID);
                    Assert.Equal(t.type == BattleType.CITY_CAPTURE, BattleInterface.Instance.MyTeamUI.RaidInfoPanel.gameObject.activeSelf);
                    if (t.type != BattleType.CITY_CAPTURE)
                        B.StartFinishBattle(true);
                    run.RunUntil(() => reports() > before && !SceneManager.GetSceneByName("battle").isLoaded, t.report);
                    Assert.Contains(t.sent, run.Log.Last(l => Regex.IsMatch(l, "^" + t.report + "\n")));
                }
            }
        }

        // The ten classes, five a battle: each one's basic, strong and ultimate attack runs its own code. Set-up: the defender
        // is made unbeatable and harmless, so every hero gets its turns.
        [Fact]
        public void Classes_ArcherKnightCowboyDwarfGoddess()
        {
            ClassBattle(typeof(Archer), typeof(Knight), typeof(Cowboy), typeof(Dwarf), typeof(Goddess));
        }

        [Fact]
        public void Classes_PaladinSmokeTravelerWitchWolf()
        {
            ClassBattle(typeof(Paladin), typeof(Smoke), typeof(Traveler), typeof(Witch), typeof(Wolf));
        }

        static void ClassBattle(params Type[] classes)
        {
            int[] unitIds = Array.ConvertAll(classes, c => Array.IndexOf(Scenes.HeroClasses, c) + 1);
            using (var run = Boot(10, unitIds))
            {
                StartBattle(run, OpenQuests(run)[0]);
                HeroAI enemy = B.enemyTeamData.teamHeroes[0];
                enemy.Health = enemy.RefHealth = 1e6f;
                enemy.HeroHits[0].Damage = 0;
                Vector3 at = enemy.transform.position, root = LevelInfo.Instance.GetStageRootPos(0), center = LevelInfo.Instance.GetTeamCenter(1, 0);
                foreach (int id in unitIds)
                {
                    HeroAI h = Mine.Single(x => x.HeroID == id && !x.isClone);
                    // Basic: the class aims its own rig at the target; the hit takes its damage (doubled when its double-hit chance
                    // rolls; a counter-attack, rolled the same way, may strike an ally who healed).
                    // Its hit pops up as its damage type: magical for the INT classes, physical for the rest.
                    run.RunUntil(() => h.inAction && !h.AttackHighlight && h.CurrentTarget == enemy, h.name + " basic attack");
                    StatType hitType = h is Goddess || h is Witch ? StatType.MagicDamage : StatType.PhysicalDamge;
                    int popped = 0;
                    float dealt = Dealt(run, () =>
                    {
                        popped = Math.Max(popped, Popups(hitType));
                        return !h.inAction;
                    });
                    Near(h.HeroHits[0].Damage * (dealt > h.HeroHits[0].Damage * 1.5f ? 2 : 1), dealt, h.name);
                    Assert.True(popped > 0, h.name + " pops up " + hitType);
                    switch (h)
                    {
                        case Archer a: Near(at, a.ArrowTarget.position); Near(at + Vector3.up, Object.FindObjectOfType<Projectile>().transform.position); break;
                        case Knight k: Near(at, k.RunTransform.position); break;
                        case Dwarf d: Near(at + Vector3.left * 5, d.JumpTransform.position); break;
                        case Goddess g: Near(at + Vector3.up * 3, g.AttackTarget.position); break;
                        case Paladin p: Near(at + Vector3.up * 2.5f, p.SpikeTarget.position); break;
                        case Smoke sm: Near(at, sm.ClothAttackTarget.position); break;
                        case Witch w: Near(at + Vector3.left * 2, w.HammerTarget.position); break;
                        case Wolf f: Near(at + Vector3.left * 4, f.RunTarget.position); break;
                    }

                    // Strong (J37): its hit, heal or lifesteal.
                    int lifesteal = 0, heals = 0;
                    HeroAI target = null;
                    dealt = Cast(run, h, false, () =>
                    {
                        target = h.CurrentTarget;
                        lifesteal = Math.Max(lifesteal, Popups(StatType.Lifesteal));
                        heals = Math.Max(heals, Popups(StatType.Healing));
                    });
                    Near(h.HeroHits[1].Damage, dealt, h.name);
                    Assert.Equal(0, h.CurrentAnger);
                    Assert.Equal(h is Knight || h is Wolf, lifesteal > 0);
                    Assert.Equal(h is Goddess ? B.myTeamData.Count : h is Paladin || h is Witch ? 1 : 0, heals);
                    switch (h)
                    {
                        case Dwarf d: Near(at + Vector3.up * 3, d.MaceTransform.position); break;
                        case Paladin p: Assert.Equal(target.RefHealth * p.StrongAttackData.Damage, p.HeroHits[1].Heal); Assert.Equal(1, target.TeamID); break;
                        case Smoke sm: Near(LevelInfo.Instance.Root.position + Vector3.right * 10, sm.SkullTarget.position); Near(at, sm.Skull.position); break;
                        case Traveler t: Assert.True(t.HeroHits[1].IgnoreDef); break;
                        case Witch w: Assert.Equal(1, target.TeamID); break;
                    }

                    // J40 set-up for the Goddess: an ally falls; card, gravestone, body.
                    HeroAI fallen = null;
                    if (h is Goddess)
                    {
                        fallen = Mine.First(x => x is Knight);
                        run.RunUntil(() => !fallen.inAction && !B.AttackHighlight, "knight idle");
                        fallen.Health = 0;
                        HeroCard card = UnitPanel.Instance.myTeam.teamCards[fallen.ID];
                        run.RunUntil(() => !fallen.gameObject.activeSelf, "dead body deactivated");
                        Assert.True(F<Image>(card, "isDeadImage").gameObject.activeSelf);
                        Assert.True(B.myTeamData.gravestones.ContainsKey(fallen.GridIndex));
                    }

                    // Ultimate (J38, J39: the splash pauses the hero, then lets it go; J43: the Traveler's camera move); an area wave
                    // hits its main target as hard on every cast.
                    bool frozen = false, travelerCam = false;
                    Animator cam = BattleCamera.Instance.animator;
                    dealt = Cast(run, h, true, () =>
                    {
                        frozen |= h.Freezed;
                        travelerCam |= cam.GetCurrentAnimatorStateInfo(0).IsName("TravelerUltimate");
                    });
                    Assert.True(frozen && !h.Freezed && h.animator.enabled);
                    Near(h.HeroHits[2].Damage + (h is Cowboy || h is Traveler ? h.HeroHits[3].Damage : 0), dealt, h.name);
                    if (h is Dwarf || h is Wolf)
                        Near(dealt, Cast(run, h, true), h.name + " again");
                    switch (h)
                    {
                        case Archer a: Near(root, a.MoveTarget.position); break;
                        case Cowboy c: Assert.True(c.UltimateBulletStorm.activeSelf); Near(center, c.UltimateBulletStorm.transform.localPosition); break;
                        case Smoke sm: Near(center, sm.JumpTarget.position); break;
                        case Traveler t: Assert.True(travelerCam && t.UltimateBackground.activeSelf); Assert.True(cam.GetCurrentAnimatorStateInfo(0).IsName("Empty")); break;
                        case Goddess g:
                            HeroAI revived = Mine.Single(x => x is Knight);
                            Assert.Equal(fallen.GridIndex, revived.GridIndex);
                            Assert.Equal(revived.RefHealth * g.UltimateAttackData.Damage, revived.Health);
                            Assert.InRange(revived.Health, 1, revived.RefHealth);
                            Assert.False(B.myTeamData.gravestones.ContainsKey(fallen.GridIndex));
                            break;
                        case Witch w:
                            HeroAI clone = Mine.Single(x => x.isClone);
                            Assert.Equal(clone.RefHealth * w.UltimateAttackData.Damage, clone.Health);
                            Assert.InRange(clone.Health, 1, clone.RefHealth);
                            break;
                    }
                }
                NoErrors(run);
            }
        }

        // Issue 21: battle rules shown by the game's own methods on a running quest battle (the defender made unbeatable, armour,
        // block and dodge off); the spawns come last.
        [Fact]
        public void BattleRules_HitsProjectilesGridAndSpawns()
        {
            using (var run = Boot(10, 3, 4, 7, 10))
            {
                StartBattle(run, OpenQuests(run)[0]);
                HeroAI enemy = B.enemyTeamData.teamHeroes[0];
                enemy.Health = enemy.RefHealth = 1e6f;
                enemy.HeroDef = new Deff();
                var cowboy = (Cowboy)Mine.Single(h => h is Cowboy);
                var smoke = (Smoke)Mine.Single(h => h is Smoke);

                // Every spot the grid (the team on cells 0-3) reports free for a tall or wide footprint takes it.
                BattleGrid grid = B.myTeamData.heroesGrid;
                foreach (var (w, h) in new[] { (1, 2), (2, 2), (2, 1) })
                {
                    Assert.NotEmpty(grid.GetFreeSpots(w, h));
                    Assert.All(grid.GetFreeSpots(w, h), spot => Assert.True(grid.IsSpotIsFree(spot, w, h), w + "x" + h + " at " + spot));
                }

                // A 1% stun chance does not stun on seed 1's roll (0.11); 100% always does.
                UnityEngine.Random.InitState(1);
                enemy.ProcessHit(cowboy, new HeroAI.Hit { ID = 1, Damage = 1, StunChance = 1 }, HeroAI.HeroDamageType.Physical);
                Assert.False(enemy.isStunned);
                enemy.ProcessHit(cowboy, new HeroAI.Hit { ID = 1, Damage = 1, StunChance = 100 }, HeroAI.HeroDamageType.Physical);
                Assert.True(enemy.isStunned);
                enemy.isStunned = false;

                // Damage block: 30 fixed and 20% of 100 leave 50.
                enemy.HeroDef.DamageBlock = 30;
                enemy.HeroDef.DamageBlockPrecent = 0.2f;
                float hp = enemy.Health;
                enemy.ProcessHit(cowboy, new HeroAI.Hit { ID = 1, Damage = 100 }, HeroAI.HeroDamageType.Physical);
                Near(50, hp - enemy.Health, "blocked hit");
                enemy.HeroDef = new Deff();

                // An area wave with no current target still halves its hit onto the team.
                foreach (HeroAI h in Mine.Where(x => x is Dwarf || x is Wolf))
                {
                    h.CurrentTarget = null;
                    hp = enemy.Health;
                    if (h is Dwarf d)
                        d.DoArealWaveDamage(2);
                    else
                        ((Wolf)h).DoArealWaveDamage(2);
                    Near(h.HeroHits[2].Damage / 2, hp - enemy.Health, h.name + " wave");
                }

                // A stunned hero does not cast its strong attack.
                cowboy.CurrentAnger = cowboy.TargetAnger;
                cowboy.isStunned = true;
                cowboy.TryCastStrongAttack();
                Assert.False(cowboy.AttackHighlight);
                cowboy.CancelInvoke();
                cowboy.isStunned = false;

                // Linear projectiles turn toward a target on either side.
                foreach (var (shooter, side) in new (HeroAI, int)[] { (cowboy, -1), (cowboy, 1), (smoke, -1) })
                {
                    shooter.CurrentTarget = enemy;
                    enemy.Pivot.position = shooter.Pivot.position + new Vector3(10 * side, 2, 0);
                    if (shooter is Cowboy)
                        cowboy.InitializeLinearProjectile();
                    else
                        smoke.InitializeLinearProjectile();
                    Transform overrider = shooter is Cowboy ? cowboy.ProjectileOverrider : smoke.ProjectileOverrider;
                    Assert.Equal(side, Math.Sign((overrider.rotation * Vector3.up).x));
                }

                // The Smoke's skull flies to its target's height.
                float y = enemy.transform.position.y;
                smoke.Skull.localPosition = new Vector3(0, y + 10, 0);
                smoke.SetSkullFlyLength(1);
                run.Frames(30);
                Assert.InRange(smoke.Skull.localPosition.y, y - 1, y + 1);

                // A unit whose fixed cell is taken goes to a free one; with no cell free, none is spawned.
                HeroAI first = Mine[0];
                GameObject prefab = MainStorage.Instance.GetHeroStorageByID(first.HeroID).GamePrefab;
                HeroAI extra = B.SpawnHeroAtRandomPos(first.unitData, 1, prefab);
                Assert.NotEqual(first.GridIndex, extra.GridIndex);
                grid.cells.ForEach(c => c.isFree = false);
                Assert.Null(B.SpawnHeroAtRandomPos(first.unitData, 1, prefab));

                // A reinforcement (its prefab holds its hero id) joins once, on the front-most free line it stands on.
                MainStorage.Instance.GetHeroStorageByID(1).GamePrefab.GetComponent<HeroAI>().HeroID = 1;
                int front = B.enemyTeamData.heroesGrid.GetFreeSpots(1, 1).Min(i => 3 - i % 3);
                UnityEngine.Random.InitState(1);
                B.SpawnReinforcement(2, 1);
                HeroAI r = B.AllHeroes.Last();
                Assert.Equal((1, 1), (B.AllHeroes.Count(h => h == r), B.enemyTeamData.teamHeroes.Count(h => h == r)));
                Assert.Equal((front, front), (r.LineID, 3 - r.GridIndex % 3));
                Assert.Equal(new[] { r.LineID }, Enumerable.Range(1, 3).Where(i => F<List<HeroAI>>(B.enemyTeamData.TeamLine[i - 1], "Heroes").Contains(r)));
            }
        }

        // Issue 21: served data (a newer version) with a heavy Witch and four of one defender in each quest city. The fourth
        // finds no wave free of its kind and stays out, so stage 1 holds two; the Witch's ultimate, with no light ally to
        // clone, ends without a clone.
        [Fact]
        public void HeavyWitchAndFourfoldDefender_BattleRunsWithoutClone()
        {
            Action<string> edit = dir =>
            {
                string file = System.IO.Path.Combine(dir, "static.json");
                var data = System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(file));
                data["static_version"] = "2";
                data["units"].AsArray().Single(u => (int)u["id"] == 9)["group_id"] = 1;
                foreach (var city in data["islands"][0]["city"].AsArray())
                    city["npc"][0]["count"] = 4;
                System.IO.File.WriteAllText(file, data.ToJsonString());
            };
            using (var run = Boot(edit, 10, 9))
            {
                StartBattle(run, OpenQuests(run)[0]);
                Assert.Equal(2, B.enemyTeamData.Count);
                B.enemyTeamData.teamHeroes.ForEach(e => e.HeroHits[0].Damage = 0);
                HeroAI witch = Mine.Single();
                witch.UltimateAttack();
                run.RunUntil(() => !witch.AttackHighlight, "ultimate ends");
                Assert.DoesNotContain(Mine, h => h.isClone);
                Assert.DoesNotContain(run.Errors, e => e.Contains("Exception"));
            }
        }

        // The battle logs each stage move as an error ("move1"); anything else is a fault.
        static void NoErrors(GameRun run)
        {
            Assert.Empty(run.Errors.Where(e => e != "move1" && e != "{\"status\":\"error\",\"id\":\"104\"}"));
        }
    }
}
