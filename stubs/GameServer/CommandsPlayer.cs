// Stands in for the game server's account, hero, quest, city, item, science, achievement, tutorial and story commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        void AddPlayerCommands()
        {
            commands["hi"] = Hi;
            commands["register"] = q => new JsonObject { ["user_id"] = NewPlayer(0).Id };
            commands["login"] = Login;
            commands["user_set_name"] = q => { q.P.Name = q.S("name"); return new JsonObject(); };
            commands["user_get_profile"] = q =>
            {
                Need(Players.TryGetValue(q.I("profile_user_id"), out var other), "201");
                return OtherUser(other);
            };
            commands["user_set_island"] = SetIsland;
            commands["user_set_cheat"] = Cheat;
            commands["unit_create_scout_search"] = ScoutSearch;
            commands["unit_create_scout_select"] = ScoutSelect;
            commands["unit_sell"] = SellUnit;
            commands["unit_upgrade_level"] = UpgradeLevel;
            commands["unit_upgrade_class"] = UpgradeClass;
            commands["unit_upgrade_train"] = Train;
            commands["unit_position"] = Position;
            commands["purchase_teamlimit"] = BuyTeamSlot;
            commands["quest_start"] = QuestStart;
            commands["quest_finish"] = QuestFinish;
            commands["quest_update"] = q => { OpenQuestGroups(q.P); return QuestReply(q.P); };
            commands["purchase_questpoints"] = BuyQuestPoints;
            commands["city_capture_start"] = CaptureStart;
            commands["city_capture_finish"] = CaptureFinish;
            commands["building_create"] = Build;
            commands["city_tax"] = CityTax;
            commands["item_puton"] = q => PutItem(q, true);
            commands["item_putoff"] = q => PutItem(q, false);
            commands["item_upgrademerge"] = q => Craft(q, false);
            commands["item_upgraderandom"] = q => Craft(q, true);
            commands["science_common_upgrade"] = q => ScienceUpgrade(q, 0, "science", "branch_upgrade_id");
            commands["science_skill_upgrade"] = q => ScienceUpgrade(q, 1, "science_skill", "skill_branch_id");
            commands["science_unit_upgrade"] = q => ScienceUpgrade(q, 2, "science_unit", "unit_upgrade_id");
            commands["science_unit_choice"] = ScienceChoice;
            commands["task_reward"] = TaskReward;
            commands["tutorial_step"] = TutorialStep;
            commands["storyline_progress"] = StoryProgress;
        }

        JsonObject Hi(Req q)
        {
            int.TryParse(q.S("static_version"), out int clientStatic);
            Need(clientStatic >= StaticVersion, "102");
            Need(q.S("locale_version") == LocaleVersion, "104");
            return new JsonObject { ["status"] = "ok" };
        }

        #region players
        public Player NewPlayer(int id)
        {
            if (id <= 0)
                id = nextPlayerId;
            nextPlayerId = Math.Max(nextPlayerId, id + 1);
            var p = new Player { Id = id, Name = "Player" + id, Gold = 1000, Gems = 100, LastTax = Now };
            p.QuestPoints = QuestPointsLimit(p);
            p.LeagueId = LeagueFor(p.Trophies, 1);
            p.Cities.Add(new UserCity { Id = NextId(), CityId = 0, Captured = true });
            var units = T("units");
            for (int i = 0; i < 2 && i < units.Count; i++)
                AddUnit(p, I(units[i], "id"), 1, i);
            Players[id] = p;
            OpenQuestGroups(p);
            RefreshTasks(p);
            return p;
        }

        void MakeOpponents()
        {
            var units = T("units");
            var clans = new[] { NewClan("Northern Wolves", 1), NewClan("Iron Crows", 1) };
            for (int i = 1; i <= 12; i++)
            {
                var p = new Player
                {
                    Id = i, IsBot = true, Name = "Player" + i, Level = Math.Min(i, Math.Max(1, T("exp_level").Count)),
                    Gold = 1000 * i, Gems = 10 * i, Trophies = i - 1, RushDefenderRating = 10 * i, LastTax = Now
                };
                p.LeagueId = LeagueFor(p.Trophies, 1);
                for (int k = 0; k < 3 && units.Count > 0; k++)
                {
                    var row = units[(i + k) % units.Count];
                    AddUnit(p, I(row, "id"), Math.Max(1, Math.Min(p.Level, A(row, "level").Count - 1)), k);
                }
                Players[i] = p;
                JoinClan(clans[(i - 1) / 6], p, (i - 1) % 6 == 0 ? RoleHead : 0);
            }
        }

        public Unit AddUnit(Player p, int unitId, int level, int pos)
        {
            var u = new Unit { Id = NextId(), UserId = p.Id, UnitId = unitId, Level = level, Name = Str(Row("units", unitId), "name") };
            if (pos >= 0)
            {
                u.X = pos / 3 + 1;
                u.Y = 3 - pos % 3;
            }
            p.Units.Add(u);
            return u;
        }

        public int LeagueFor(int trophies, int def)
        {
            var row = T("leagues").FirstOrDefault(l => trophies >= I(l, "min_rating") && trophies <= I(l, "max_rating"));
            return row == null ? def : I(row, "id");
        }

        public void AddExp(Player p, int exp)
        {
            p.Exp += exp;
            for (JsonNode row; (row = RowBy("exp_level", "level", p.Level + 1)) != null && p.Exp >= I(row, "total_exp");)
            {
                p.Level++;
                p.Gold += I(row, "reward_gold");
                p.Gems += I(row, "reward_gems");
            }
            OpenQuestGroups(p);
            RefreshTasks(p);
        }

        void Reward(Player p, JsonNode row, string prefix)
        {
            p.Gold += I(row, prefix + "gold");
            p.Gems += I(row, prefix + "gems");
            AddExp(p, I(row, prefix + "exp"));
        }

        JsonObject Login(Req q)
        {
            int id = q.I("user_id");
            if (!Players.TryGetValue(id, out var p))
                p = NewPlayer(id);
            p.AuthKey = Guid.NewGuid().ToString("N");
            RefreshTasks(p);
            var gs = new JsonObject
            {
                ["user_model"] = UserModel(p), ["units"] = Units(p),
                ["cities"] = Arr(p.Cities.Where(c => c.Captured), c => new JsonObject { ["id"] = c.Id, ["city_id"] = c.CityId }),
                ["buildings"] = Buildings(p), ["quests"] = Quests(p), ["quest_groups"] = QuestGroups(p), ["user_tasks"] = Tasks(p),
                ["raids"] = p.PersonalRaid == null ? new JsonObject() : new JsonObject { ["personal"] = RaidModel(p.PersonalRaid) },
                ["science_common"] = Science(p, 0), ["science_skill"] = Science(p, 1), ["science_unit"] = Science(p, 2),
                ["items"] = Items(p), ["clan_war_zones"] = Zones(ClanOf(p)), ["tutorial"] = Tutorial(p), ["storyline"] = Story(p)
            };
            var clan = ClanOf(p);
            if (clan != null)
            {
                gs["clan_model"] = ClanModel(clan, true);
                var war = WarOf(clan);
                if (war != null)
                    gs["clan_war"] = WarModel(war);
            }
            if (p.Tournament != null)
            {
                Advance(p.Tournament);
                gs["tournament"] = TournamentModel(p.Tournament);
            }
            return new JsonObject { ["auth_key"] = p.AuthKey, ["gamestate"] = gs };
        }

        JsonObject UserReply(Player p) { return new JsonObject { ["user_model"] = UserModel(p) }; }

        JsonObject SetIsland(Req q)
        {
            var p = q.P;
            var island = Row("islands", p.IslandId);
            int capital = A(island, "city").Select(c => I(c, "id")).DefaultIfEmpty(-1).Max();
            Need(q.I("island_id") == p.IslandId + 1 && Row("islands", p.IslandId + 1) != null);
            Need(p.Cities.Any(c => c.Captured && c.CityId == capital), "205");
            p.IslandId++;
            return UserReply(p);
        }

        JsonObject Cheat(Req q)
        {
            var p = q.P;
            p.Level = q.I("level");
            p.Gold = q.I("gold");
            p.Gems = q.I("gems");
            p.MagicDust = q.I("magic_dust");
            p.TrainingPoints = q.I("training_points");
            p.QuestPoints = q.I("quest_points");
            OpenQuestGroups(p);
            RefreshTasks(p);
            return UserReply(p);
        }
        #endregion

        #region heroes
        int UnitPrice(int level, bool buy)
        {
            var sell = Static["unit_sell"];
            string k = buy ? "bonus_buy" : "bonus_sell";
            var lv = A(sell, "level_bonus").FirstOrDefault(r => I(r, "level") == level) ?? A(sell, "level_bonus").LastOrDefault();
            return I(lv, k) + I(A(sell, "rareness_bonus").FirstOrDefault(), k);
        }

        Unit GetUnit(Player p, int id)
        {
            var u = p.Units.FirstOrDefault(x => x.Id == id);
            Need(u != null);
            return u;
        }

        JsonObject UnitReply(Player p, Unit u)
        {
            return new JsonObject { ["user_model"] = UserModel(p), ["user_unit"] = UnitModel(u) };
        }

        JsonObject ScoutSearch(Req q)
        {
            var p = q.P;
            var units = T("units");
            Need(units.Count > 0);
            Pay(p, I(Row("unit_generation_search", q.I("scout_id")), "condition_search_gold"));
            p.HireCandidates.Clear();
            for (int i = 0; i < 3; i++)
            {
                int unitId = I(units[Rnd.Next(units.Count)], "id");
                p.HireCandidates.Add(new Unit { Id = NextId(), UserId = p.Id, UnitId = unitId, Name = Str(Row("units", unitId), "name"), Price = UnitPrice(1, true) });
            }
            return new JsonObject
            {
                ["user_model"] = UserModel(p),
                ["user_units_list"] = Arr(p.HireCandidates, u => { var o = UnitModel(u); o["condition_purchase_gold"] = u.Price; return o; })
            };
        }

        JsonObject ScoutSelect(Req q)
        {
            var p = q.P;
            var u = p.HireCandidates.FirstOrDefault(x => x.Id == q.I("gen_unit_id"));
            Need(u != null && p.Units.Count < 10);
            Pay(p, u.Price);
            p.HireCandidates.Clear();
            p.Units.Add(u);
            Count(p, TaskHires);
            if (p.Units.Count(x => x.InTeam) < p.TeamSlots)
            {
                int pos = Enumerable.Range(0, 9).First(i => !p.Units.Any(x => x.X == i / 3 + 1 && x.Y == 3 - i % 3));
                u.X = pos / 3 + 1;
                u.Y = 3 - pos % 3;
            }
            return new JsonObject { ["user_unit"] = UnitModel(u) };
        }

        JsonObject SellUnit(Req q)
        {
            var p = q.P;
            var u = GetUnit(p, q.I("user_unit_id"));
            p.Units.Remove(u);
            foreach (var i in p.Items.Where(i => i.UnitId == u.Id))
            {
                i.UnitId = 0;
                i.Slot = 0;
            }
            p.Gold += UnitPrice(u.Level, false);
            return new JsonObject();
        }

        JsonObject UpgradeLevel(Req q)
        {
            var p = q.P;
            var u = GetUnit(p, q.I("user_unit_id"));
            var levels = A(Row("units", u.UnitId), "level");
            Need(u.Level + 1 < levels.Count);
            Pay(p, I(levels[u.Level], "condition_gold"));
            u.Level++;
            return UnitReply(p, u);
        }

        JsonObject UpgradeClass(Req q)
        {
            var p = q.P;
            var u = GetUnit(p, q.I("user_unit_id"));
            var cls = A(Row("units", u.UnitId), "unit_class").FirstOrDefault(c => I(c, "id") == q.I("class_id"));
            Need(cls != null && u.Level >= I(cls, "condition_unit_level"));
            Pay(p, 0, I(cls, "condition_gems"));
            u.ClassId = q.I("class_id");
            return UnitReply(p, u);
        }

        JsonObject Train(Req q)
        {
            var p = q.P;
            var u = GetUnit(p, q.I("user_unit_id"));
            var tr = Row("units_training", q.I("param_id"));
            Need(tr != null && A(tr, "intensity").Any(x => I(x, "id") == q.I("intensity_id")));
            Need(p.TrainingPoints >= I(tr, "condition_training_points"));
            Pay(p, I(tr, "condition_training_gold"), I(tr, "condition_training_gems"));
            p.TrainingPoints -= I(tr, "condition_training_points");
            u.Trainings.Add(q.I("intensity_id"));
            return UnitReply(p, u);
        }

        JsonObject Position(Req q)
        {
            var p = q.P;
            var moves = new List<(Unit u, int x, int y)>();
            foreach (var e in q.S("units").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var f = e.Split(':');
                var u = p.Units.FirstOrDefault(x => x.Id.ToString() == f[0]);
                if (u != null && f.Length == 3)
                    moves.Add((u, (int)double.Parse(f[1], CultureInfo.InvariantCulture), (int)double.Parse(f[2], CultureInfo.InvariantCulture)));
            }
            Need(moves.Count(m => m.x > 0 && m.y > 0) <= p.TeamSlots);
            foreach (var m in moves)
            {
                m.u.X = m.x;
                m.u.Y = m.y;
            }
            return new JsonObject { ["user_model"] = UserModel(p), ["user_units"] = Units(p) };
        }

        JsonObject BuyTeamSlot(Req q)
        {
            var p = q.P;
            var slots = T("team_slots");
            var row = RowBy("team_slots", "slot_index", p.TeamSlots) ?? (p.TeamSlots - 2 < slots.Count ? slots[p.TeamSlots - 2] : null);
            Need(row != null && p.Level >= I(row, "condition_level"));
            Pay(p, I(row, "condition_gold"));
            p.TeamSlots++;
            return UserReply(p);
        }
        #endregion

        #region quests
        JsonArray Quests(Player p)
        {
            return Arr(p.Quests, x => new JsonObject { ["id"] = x.Id, ["quest_id"] = x.QuestId, ["reward_gold"] = x.RewardGold, ["reward_gems"] = x.RewardGems });
        }

        JsonArray QuestGroups(Player p)
        {
            return Arr(p.QuestGroups, g => new JsonObject { ["id"] = g.Id, ["reputation"] = g.Reputation });
        }

        JsonObject QuestReply(Player p)
        {
            return new JsonObject { ["user_model"] = UserModel(p), ["quest_groups"] = QuestGroups(p), ["quests"] = Quests(p) };
        }

        public int QuestPointsLimit(Player p)
        {
            var row = T("quest_points_limit").Where(r => I(r, "user_level") <= p.Level).OrderBy(r => I(r, "user_level")).LastOrDefault();
            return row == null ? 10 : I(row, "quest_points_limit");
        }

        int Range(JsonNode row, string min, string max)
        {
            return Rnd.Next(I(row, min), Math.Max(I(row, min), I(row, max)) + 1);
        }

        /// <summary>Opens the groups a level or a finished group unlocks and tops each group up to its minimum of quests.</summary>
        void OpenQuestGroups(Player p)
        {
            foreach (var row in T("exp_level").Where(r => I(r, "level") <= p.Level && I(r, "quest_group_id") > 0))
                OpenGroup(p, I(row, "quest_group_id"));
            foreach (var g in T("quest_groups"))
            {
                int cond = I(g, "condition_quest_group_id");
                var done = p.QuestGroups.FirstOrDefault(x => x.Id == cond);
                if (cond == 0 || done != null && done.Reputation >= I(Row("quest_groups", cond), "reputation_max"))
                    OpenGroup(p, I(g, "id"));
            }
            foreach (var s in p.QuestGroups)
            {
                var g = Row("quest_groups", s.Id);
                while (p.Quests.Count(x => x.GroupId == s.Id) < Math.Max(1, I(g, "gen_quests_min")) && A(g, "quests").Count > 0)
                    NewQuest(p, g);
            }
        }

        void OpenGroup(Player p, int id)
        {
            var g = Row("quest_groups", id);
            if (g == null || p.QuestGroups.Any(x => x.Id == id))
                return;
            p.QuestGroups.Add(new QuestGroupState { Id = id });
            p.QuestGroups.Sort((a, b) => a.Id.CompareTo(b.Id));
            int n = Math.Max(1, Range(g, "gen_quests_min", "gen_quests_max"));
            for (int i = 0; i < n && A(g, "quests").Count > 0; i++)
                NewQuest(p, g);
        }

        void NewQuest(Player p, JsonNode g)
        {
            var all = A(g, "quests");
            var q = all[Rnd.Next(all.Count)];
            p.Quests.Add(new UserQuest
            {
                Id = NextId(), QuestId = I(q, "id"), GroupId = I(g, "id"),
                RewardGold = Range(q, "reward_gold_min", "reward_gold_max"), RewardGems = Range(q, "reward_gems_min", "reward_gems_max")
            });
        }

        UserQuest GetQuest(Player p, int id, out JsonNode row)
        {
            var uq = p.Quests.FirstOrDefault(x => x.Id == id);
            Need(uq != null);
            row = A(Row("quest_groups", uq.GroupId), "quests").First(x => I(x, "id") == uq.QuestId);
            return uq;
        }

        JsonObject QuestStart(Req q)
        {
            var p = q.P;
            var uq = GetQuest(p, q.I("user_quest_id"), out var row);
            Need(p.QuestPoints >= I(row, "condition_quest_points"));
            p.QuestPoints -= I(row, "condition_quest_points");
            return new JsonObject { ["user_model"] = UserModel(p), ["user_quest_model"] = new JsonObject { ["id"] = uq.Id, ["quest_id"] = uq.QuestId } };
        }

        JsonObject QuestFinish(Req q)
        {
            var p = q.P;
            var uq = GetQuest(p, q.I("user_quest_id"), out var row);
            if (q.I("is_win") == 1)
            {
                p.Gold += uq.RewardGold;
                p.Gems += uq.RewardGems;
                if (Rnd.Next(100) < I(row, "reward_magic_dust_reward_chance"))
                    p.MagicDust += I(row, "reward_magic_dust_reward_value");
                p.QuestGroups.First(g => g.Id == uq.GroupId).Reputation += I(row, "reputation_bonus");
                p.Quests.Remove(uq);
                NewQuest(p, Row("quest_groups", uq.GroupId));
                Count(p, TaskWins);
                AddExp(p, I(row, "reward_exp"));
            }
            return QuestReply(p);
        }

        JsonObject BuyQuestPoints(Req q)
        {
            var p = q.P;
            var row = RowBy("quest_points_purchasing", "purchases_amount", p.QuestPointsPurchases + 1) ?? T("quest_points_purchasing").LastOrDefault();
            Pay(p, 0, I(row, "gems"));
            p.QuestPoints = Math.Max(p.QuestPoints, QuestPointsLimit(p));
            p.QuestPointsPurchases++;
            return UserReply(p);
        }
        #endregion

        #region cities
        JsonArray Buildings(Player p)
        {
            return Arr(p.Buildings, b => new JsonObject { ["building_id"] = b.BuildingId, ["city_id"] = b.CityId, ["user_city_id"] = b.UserCityId });
        }

        JsonObject CaptureStart(Req q)
        {
            var p = q.P;
            int id = q.I("city_id");
            var city = City(id);
            Need(city != null, "203");
            Need(!p.Cities.Any(c => c.Captured && c.CityId == id), "204");
            Need(p.Cities.Any(c => c.Captured && c.CityId == I(city, "condition_city_id")), "205");
            Pay(p, I(city, "occupation_condition_gold"));
            p.Cities.RemoveAll(c => !c.Captured);
            var uc = new UserCity { Id = NextId(), CityId = id };
            p.Cities.Add(uc);
            return new JsonObject { ["user_model"] = UserModel(p), ["user_city_model"] = new JsonObject { ["id"] = uc.Id, ["city_id"] = id } };
        }

        JsonObject CaptureFinish(Req q)
        {
            var p = q.P;
            var uc = p.Cities.FirstOrDefault(c => !c.Captured && c.Id == q.I("user_city_id"));
            Need(uc != null, "217");
            if (q.I("is_win") == 1)
            {
                var city = City(uc.CityId);
                uc.Captured = true;
                Count(p, TaskWins);
                p.Gold += I(city, "occupation_gold_reward");
                p.Gems += I(city, "occupation_gems_reward");
                AddExp(p, I(city, "occupation_exp_reward"));
            }
            else
                p.Cities.Remove(uc);
            return new JsonObject { ["user_model"] = UserModel(p), ["user_city_model"] = new JsonObject { ["id"] = uc.Id, ["city_id"] = uc.CityId } };
        }

        JsonObject Build(Req q)
        {
            var p = q.P;
            var uc = p.Cities.FirstOrDefault(c => c.Captured && c.Id == q.I("user_city_id") && c.CityId != 0);
            Need(uc != null, "217");
            int id = q.I("building_id");
            var b = Row("buildings", id);
            Need(b != null, "218");
            int type = I(City(uc.CityId), "type");
            Need(p.Buildings.Count(x => x.UserCityId == uc.Id) < (type <= 3 ? 1 : type <= 5 ? 2 : 3));
            int owned = p.Buildings.Count(x => x.BuildingId == id);
            var price = A(b, "price").FirstOrDefault(x => I(x, "count") == owned) ?? A(b, "price").LastOrDefault();
            Pay(p, I(price, "condition_gold"), I(price, "condition_gems"));
            p.Buildings.Add(new UserBuilding { BuildingId = id, UserCityId = uc.Id, CityId = uc.CityId });
            p.MagicDust += I(b, "reward_magic_dust");
            p.QuestPoints += I(b, "reward_quest_points");
            p.TrainingPoints += I(b, "reward_training_points");
            Reward(p, b, "reward_");
            return new JsonObject { ["user_model"] = UserModel(p), ["user_buildings"] = Buildings(p) };
        }

        JsonObject CityTax(Req q)
        {
            var p = q.P;
            int hours = (Now - p.LastTax) / 3600;
            Need(hours > 0, "227");
            var tax = T("tax");
            var period = tax.FirstOrDefault(t => hours >= I(t, "hour_from") && hours <= I(t, "hour_to")) ?? tax.LastOrDefault();
            double koeff = period == null ? 1 : D(period, "koeff");
            var cities = p.Cities.Where(c => c.Captured && c.CityId != 0).Select(c => City(c.CityId)).ToList();
            p.Gold += (int)(cities.Sum(c => I(c, "tax_gold")) * hours * koeff);
            p.Gems += (int)(cities.Sum(c => I(c, "tax_gems")) * hours * koeff);
            p.LastTax = Now;
            return UserReply(p);
        }
        #endregion

        #region items
        public Item AddItem(Player p, int itemId)
        {
            var i = new Item { Id = NextId(), ItemId = itemId };
            p.Items.Add(i);
            return i;
        }

        /// <summary>A random static item of the given level (the lowest level when 0), or none.</summary>
        public void DropItem(Player p, int level)
        {
            var items = T("items");
            if (items.Count == 0)
                return;
            if (level <= 0)
                level = items.Min(x => I(x, "level"));
            var pool = items.Where(x => I(x, "level") == level).ToList();
            if (pool.Count > 0)
                AddItem(p, I(pool[Rnd.Next(pool.Count)], "id"));
        }

        JsonObject PutItem(Req q, bool on)
        {
            var p = q.P;
            var item = p.Items.FirstOrDefault(x => x.Id == q.I("user_item_id"));
            Need(item != null);
            if (on)
            {
                GetUnit(p, q.I("user_unit_id"));
                item.UnitId = q.I("user_unit_id");
                item.Slot = q.I("user_unit_slot");
            }
            else
            {
                item.UnitId = 0;
                item.Slot = 0;
            }
            return new JsonObject { ["user_model"] = UserModel(p), ["item_model"] = ItemModel(item) };
        }

        JsonObject Craft(Req q, bool random)
        {
            var p = q.P;
            var ids = random ? new[] { "user_item_1_id", "user_item_2_id", "user_item_3_id" } : new[] { "user_item_1_id", "user_item_2_id" };
            var used = ids.Select(k => p.Items.FirstOrDefault(x => x.Id == q.I(k))).ToList();
            Need(used.All(x => x != null) && used.Distinct().Count() == used.Count);
            int level = I(Row("items", used[0].ItemId), "level");
            Need(used.All(x => I(Row("items", x.ItemId), "level") == level));
            int next;
            if (random)
            {
                var pool = T("items").Where(x => I(x, "level") == level + 1).ToList();
                Need(pool.Count > 0);
                next = I(pool[Rnd.Next(pool.Count)], "id");
            }
            else
            {
                Need(used[1].ItemId == used[0].ItemId && Row("items", used[0].ItemId + 8) != null);
                next = used[0].ItemId + 8;
            }
            p.Items.RemoveAll(used.Contains);
            AddItem(p, next);
            return new JsonObject { ["user_model"] = UserModel(p), ["items"] = Items(p) };
        }
        #endregion

        #region science, tasks, tutorial, story
        JsonArray Science(Player p, int type)
        {
            return Arr(p.Science.Where(s => s.Type == type), s => new JsonObject
            {
                ["id"] = s.Id, ["science_branch_id"] = s.BranchId, ["upgrade_id"] = s.UpgradeId, ["is_active"] = s.Active ? 1 : 0
            });
        }

        JsonObject ScienceUpgrade(Req q, int type, string table, string field)
        {
            var p = q.P;
            int id = q.I(field);
            var up = T(table).SelectMany(b => A(b, "upgrade")).FirstOrDefault(u => I(u, "id") == id);
            Need(up != null, "218");
            int cond = I(up, "condition_science_branch_upgrade_id");
            Need(!p.Science.Any(s => s.Type == type && s.UpgradeId == id) && p.Level >= I(up, "condition_user_level"));
            Need(cond == 0 || p.Science.Any(s => s.Type == type && s.UpgradeId == cond));
            Pay(p, I(up, "condition_open_gold"), I(up, "condition_open_gems"));
            int branch = I(up, "science_branch_id");
            p.Science.Add(new UserScience
            {
                Id = NextId(), Type = type, BranchId = branch, UpgradeId = id,
                Active = type == 2 && !p.Science.Any(s => s.Type == 2 && s.BranchId == branch && s.Active)
            });
            return new JsonObject
            {
                ["user_model"] = UserModel(p), ["science_common"] = Science(p, 0), ["science_skill"] = Science(p, 1), ["science_unit"] = Science(p, 2)
            };
        }

        JsonObject ScienceChoice(Req q)
        {
            var p = q.P;
            var s = p.Science.FirstOrDefault(x => x.Type == 2 && x.Id == q.I("user_science_unit_id"));
            Need(s != null);
            foreach (var o in p.Science.Where(x => x.Type == 2 && x.BranchId == s.BranchId))
                o.Active = o == s;
            return new JsonObject { ["unit_sciences"] = Science(p, 2) };
        }

        /// <summary>task_type_id values: battles won, cities captured, heroes hired, level reached.</summary>
        public const int TaskWins = 1, TaskCities = 2, TaskHires = 3, TaskLevel = 4;

        public static void Count(Player p, int type)
        {
            p.Counters.TryGetValue(type, out int n);
            p.Counters[type] = n + 1;
        }

        /// <summary>Progress of a task by its task_type_id; it may pass its condition_param.</summary>
        public int Progress(Player p, UserTask t)
        {
            var row = Row("tasks", t.TaskId);
            int type = I(row, "task_type_id"), param = I(row, "condition_param");
            p.Counters.TryGetValue(type, out int v);
            switch (type)
            {
                case TaskLevel: v = p.Level; break;
                case TaskCities: v = p.Cities.Count(c => c.Captured && c.CityId != 0); break;
            }
            return t.Rewarded ? param : v;
        }

        public void RefreshTasks(Player p)
        {
            foreach (var t in T("tasks"))
            {
                int id = I(t, "id"), cond = I(t, "condition_task_id");
                if (!p.Tasks.Any(x => x.TaskId == id) && p.Level >= I(t, "condition_level") && (cond == 0 || p.Tasks.Any(x => x.TaskId == cond && x.Rewarded)))
                    p.Tasks.Add(new UserTask { Id = NextId(), TaskId = id });
            }
        }

        JsonArray Tasks(Player p)
        {
            return Arr(p.Tasks, t => new JsonObject { ["id"] = t.Id, ["task_id"] = t.TaskId, ["progress"] = Progress(p, t), ["is_rewarded"] = t.Rewarded ? 1 : 0 });
        }

        JsonObject TaskReward(Req q)
        {
            var p = q.P;
            var t = p.Tasks.FirstOrDefault(x => x.Id == q.I("user_task_id"));
            Need(t != null && !t.Rewarded);
            var row = Row("tasks", t.TaskId);
            Need(Progress(p, t) >= I(row, "condition_param"));
            t.Rewarded = true;
            Reward(p, row, "reward_");
            return new JsonObject { ["user_model"] = UserModel(p), ["user_tasks"] = Tasks(p) };
        }

        static JsonArray Tutorial(Player p)
        {
            return Arr(p.Tutorial, s => new JsonObject { ["tutorial_step_id"] = s });
        }

        JsonObject TutorialStep(Req q)
        {
            var p = q.P;
            if (!p.Tutorial.Contains(q.I("tutorial_step_id")))
                p.Tutorial.Add(q.I("tutorial_step_id"));
            return new JsonObject { ["user_model"] = UserModel(p), ["tutorial"] = Tutorial(p) };
        }

        static JsonObject Story(Player p)
        {
            return new JsonObject { ["id"] = p.Story };
        }

        JsonObject StoryProgress(Req q)
        {
            var p = q.P;
            var res = T("storyline").SelectMany(s => A(s, "results")).FirstOrDefault(r => I(r, "id") == q.I("storyline_result_id"));
            Need(res != null, "218");
            Reward(p, res, "reward_");
            p.Story = I(res, "opening_storyline_id");
            return new JsonObject { ["user_model"] = UserModel(p), ["storyline"] = Story(p) };
        }
        #endregion
    }
}
