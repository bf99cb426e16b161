// Stands in for the game server's tournament, rush, raid and clan war commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        void AddPvpCommands()
        {
            commands["tournament_join"] = TournamentJoin;
            commands["tournament_update"] = q => TournamentReply(q.P);
            commands["tournament_fight_search"] = TournamentSearch;
            commands["tournament_fight_finish"] = q => PvpFinish(q, false);
            commands["tournament_reward"] = TournamentReward;
            commands["rush_list"] = RushList;
            commands["rush_search"] = q => RushSearch(q, 0);
            commands["rush_research"] = q => RushSearch(q, 1);
            commands["rush_fight_revenge"] = q => RushSearch(q, 2);
            commands["rush_fight_finish"] = RushFinish;
            foreach (var clan in new[] { false, true })
            {
                string kind = clan ? "raid_clan_" : "raid_personal_";
                commands[kind + "list"] = q => RaidList(q, clan);
                commands[kind + "register"] = q => RaidRegister(q, clan);
                commands[kind + "start"] = q => RaidStart(q, clan);
                commands[kind + "finish"] = q => RaidFinish(q, clan);
            }
            commands["clan_war_update"] = q => ClanWarReply(q.P);
            commands["clan_war_join"] = ClanWarJoin;
            commands["clan_war_tax"] = ClanWarTax;
            commands["clan_war_fight_search"] = ClanWarSearch;
            commands["clan_war_fight_finish"] = q => PvpFinish(q, true);
        }

        static double Pct(double v) { return v > 1 ? v / 100 : v; }

        #region tournament
        int TournamentCooldown(int phase)
        {
            return (int)Const(phase == 1 ? "TOURNAMENT_FIRST_PHASE_COOLDOWN" : "TOURNAMENT_SECOND_PHASE_COOLDOWN", 3600);
        }

        /// <summary>Moves the phase on by time: 1 waiting, 2 fighting, 3 ended; start_timestamp is the current phase's start.</summary>
        public void Advance(Tournament t)
        {
            while (t.Phase < 3 && Now >= t.Start + TournamentCooldown(t.Phase))
            {
                t.Start += TournamentCooldown(t.Phase);
                t.Phase++;
            }
        }

        public List<TournamentMember> Ranked(Tournament t)
        {
            return t.Members.OrderByDescending(m => m.AttacksWon + m.DefendsWon).ThenBy(m => m.AttacksLose + m.DefendsLose)
                .ThenByDescending(m => Players[m.UserId].Trophies).ToList();
        }

        JsonObject TournamentModel(Tournament t)
        {
            return new JsonObject
            {
                ["id"] = t.Id, ["league_id"] = t.LeagueId, ["phase"] = t.Phase, ["start_timestamp"] = t.Start,
                ["members"] = Arr(Ranked(t), m => new JsonObject
                {
                    ["id"] = m.Id, ["tournament_id"] = t.Id, ["user_id"] = m.UserId, ["attacks_won"] = m.AttacksWon,
                    ["attacks_lose"] = m.AttacksLose, ["defends_won"] = m.DefendsWon, ["defends_lose"] = m.DefendsLose,
                    ["is_fight_performed"] = m.Fought, ["user_model"] = UserModel(Players[m.UserId])
                })
            };
        }

        JsonObject TournamentReply(Player p)
        {
            var o = UserReply(p);
            if (p.Tournament != null)
            {
                Advance(p.Tournament);
                o["tournament"] = TournamentModel(p.Tournament);
            }
            return o;
        }

        JsonObject TournamentJoin(Req q)
        {
            var p = q.P;
            if (p.Tournament == null)
            {
                var t = new Tournament { Id = NextId(), LeagueId = p.LeagueId, Start = Now };
                foreach (var o in Players.Values.Where(x => x != p).OrderBy(x => Math.Abs(x.LeagueId - p.LeagueId)).ThenBy(x => x.Id).Take(9).Prepend(p))
                    t.Members.Add(new TournamentMember { Id = NextId(), UserId = o.Id });
                p.Tournament = t;
            }
            return TournamentReply(p);
        }

        JsonObject TournamentSearch(Req q)
        {
            var p = q.P;
            var t = p.Tournament;
            Need(t != null);
            Advance(t);
            var left = t.Members.Where(m => m.UserId != p.Id && !m.Fought).ToList();
            Need(t.Phase == 2 && left.Count > 0);
            p.PvpOpponent = left[Rnd.Next(left.Count)].UserId;
            return new JsonObject { ["user_model"] = UserModel(p), ["opponent_model"] = OtherUser(Players[p.PvpOpponent]) };
        }

        JsonObject PvpFinish(Req q, bool clanWar)
        {
            var p = q.P;
            bool win = q.I("is_win") == 1;
            Need(Players.TryGetValue(q.I("opponent_id"), out var opp), "201");
            if (clanWar)
            {
                var clan = ClanOf(p);
                var war = clan == null ? null : WarOf(clan);
                Need(war != null && war.Phase == 2 && opp.ClanId == (war.Clan1Id == clan.Id ? war.Clan2Id : war.Clan1Id));
                war.Fights.Add(new[] { p.Id, opp.Id, win ? 1 : 0 });
                if ((war.Clan1Id == clan.Id) == win)
                    war.Score1++;
                else
                    war.Score2++;
            }
            else
            {
                var t = p.Tournament;
                var m = t?.Members.FirstOrDefault(x => x.UserId == opp.Id && x.UserId != p.Id);
                Need(m != null && !m.Fought);
                var me = t.Members.First(x => x.UserId == p.Id);
                m.Fought = true;
                if (win)
                {
                    me.AttacksWon++;
                    m.DefendsLose++;
                }
                else
                {
                    me.AttacksLose++;
                    m.DefendsWon++;
                }
                p.Trophies = Math.Max(0, p.Trophies + (win ? 10 : -5));
            }
            p.Gold += I(League(p.LeagueId), win ? "tourn_fight_win_gold" : "tourn_fight_lose_gold");
            if (win)
            {
                Count(p, TaskWins);
                DropItem(p, 0);
            }
            return new JsonObject { ["user_model"] = UserModel(p), ["items"] = Items(p) };
        }

        JsonObject TournamentReward(Req q)
        {
            var p = q.P;
            var t = p.Tournament;
            Need(t != null);
            Advance(t);
            Need(t.Phase == 3);
            int place = Ranked(t).FindIndex(m => m.UserId == p.Id) + 1;
            var league = Row("leagues", t.LeagueId);
            string k = place <= 3 ? "tourn_win_" + place + "_" : "tourn_win_other_";
            p.Gold += I(league, k + "gold");
            p.Gems += I(league, k + "gems");
            p.LeagueId = LeagueFor(p.Trophies, p.LeagueId);
            p.Tournament = null;
            return UserReply(p);
        }
        #endregion

        #region rush
        JsonNode RushRow(Player p)
        {
            var rush = T("rush");
            return RowBy("rush", "user_level", p.Level) ?? (p.Level - 1 < rush.Count ? rush[p.Level - 1] : rush.LastOrDefault());
        }

        JsonObject RushList(Req q)
        {
            var p = q.P;
            return new JsonObject
            {
                ["user_model"] = UserModel(p),
                ["rush_list"] = Arr(Enumerable.Reverse(p.RushLog), f =>
                {
                    var other = Players[f.AttackerId == p.Id ? f.DefenderId : f.AttackerId];
                    return new JsonObject
                    {
                        ["id"] = f.Id, ["attacker_id"] = f.AttackerId, ["defender_id"] = f.DefenderId, ["is_win"] = f.Win ? 1 : 0,
                        ["gold"] = f.Gold, ["timestamp"] = f.Time, ["user_model"] = UserModel(other),
                        ["units"] = Arr(other.Units.Where(u => u.InTeam), u => new JsonObject { ["unit_id"] = u.UnitId, ["unit_level"] = u.Level })
                    };
                })
            };
        }

        JsonObject RushSearch(Req q, int kind)
        {
            var p = q.P;
            var row = RushRow(p);
            Player opp;
            if (kind == 2)
                Need(Players.TryGetValue(q.I("opponent_id"), out opp) && opp != p, "201");
            else
            {
                int maxLevel = I(row, "max_opponent_level");
                var pool = Players.Values.Where(x => x != p && x.Units.Count > 0 && x.RushShield <= Now && (maxLevel == 0 || x.Level <= maxLevel)
                    && (kind == 0 || x.Id != p.RushOpponent)).ToList();
                Need(pool.Count > 0);
                opp = pool[Rnd.Next(pool.Count)];
            }
            Pay(p, I(row, kind == 1 ? "condition_gold_change" : "condition_gold_search"));
            int available = (int)(opp.Gold * Pct(D(row, "reward_gold_limit_percent")));
            if (I(row, "reward_gold_limit_absolute") > 0)
                available = Math.Min(available, I(row, "reward_gold_limit_absolute"));
            int b = Math.Max(3, 10 + (opp.RushDefenderRating - p.RushAttackerRating) / 20);
            p.RushRatings = new[] { -b, b / 3, 2 * b / 3, b };
            p.RushOpponent = opp.Id;
            p.RushGoldAvailable = available;
            return new JsonObject
            {
                ["user_model"] = UserModel(p), ["opponent_model"] = OtherUser(opp),
                ["opponent_rating_no_star"] = p.RushRatings[0], ["opponent_rating_one_star"] = p.RushRatings[1],
                ["opponent_rating_two_star"] = p.RushRatings[2], ["opponent_rating_three_star"] = p.RushRatings[3],
                ["opponent_gold_available"] = available
            };
        }

        JsonObject RushFinish(Req q)
        {
            var p = q.P;
            Players.TryGetValue(p.RushOpponent, out var opp);
            Need(q.I("opponent_id") == p.RushOpponent && opp != null);
            bool win = q.I("is_win") == 1;
            int gold = win ? Math.Min(p.RushGoldAvailable, opp.Gold) : 0;
            int rating = win ? p.RushRatings[3] : p.RushRatings[0];
            p.Gold += gold;
            opp.Gold -= gold;
            p.RushGoldTotal += gold;
            p.RushGoldWeek += gold;
            p.RushAttackerRating = Math.Max(0, p.RushAttackerRating + rating);
            opp.RushDefenderRating = Math.Max(0, opp.RushDefenderRating - rating);
            if (win)
            {
                Count(p, TaskWins);
                p.RushWon++;
                opp.RushShield = Now + 3600;
            }
            else
                p.RushLost++;
            p.RushCooldown = Now + I(RushRow(p), "condition_time_search");
            var f = new RushFight { Id = NextId(), AttackerId = p.Id, DefenderId = opp.Id, Gold = gold, Win = win, Time = Now };
            p.RushLog.Add(f);
            opp.RushLog.Add(f);
            p.RushOpponent = 0;
            return UserReply(p);
        }
        #endregion

        #region raids
        Raid RaidOf(Player p, bool clan)
        {
            return clan ? ClanOf(p)?.Raid : p.PersonalRaid;
        }

        static JsonObject RaidModel(Raid r)
        {
            return new JsonObject
            {
                ["id"] = r.Id, ["raid_id"] = r.RaidId, ["difficulty"] = r.Difficulty, ["damage"] = r.Damage,
                ["clan_id"] = r.ClanId, ["is_clan"] = r.ClanId != 0 ? 1 : 0, ["members_count"] = r.Members.Count
            };
        }

        JsonObject RaidList(Req q, bool clan)
        {
            var r = RaidOf(q.P, clan);
            var o = UserReply(q.P);
            o["members_list"] = Arr(r == null ? new List<int>() : r.Members, id => new JsonObject { ["id"] = id });
            return o;
        }

        JsonObject RaidRegister(Req q, bool clan)
        {
            var p = q.P;
            var c = ClanOf(p);
            Need(!clan || c != null);
            var raid = RaidOf(p, clan);
            if (raid == null)
            {
                int d = q.I("difficulty");
                var row = T("raids").FirstOrDefault(r => I(r, "difficulty") == d && p.Level >= I(r, "user_level_from") && p.Level <= I(r, "user_level_to"))
                    ?? T("raids").FirstOrDefault(r => I(r, "difficulty") == d);
                Need(row != null, "218");
                raid = new Raid { Id = NextId(), RaidId = I(row, "id"), Difficulty = d, ClanId = clan ? c.Id : 0 };
                if (clan)
                    c.Raid = raid;
                else
                    p.PersonalRaid = raid;
            }
            if (!raid.Members.Contains(p.Id))
                raid.Members.Add(p.Id);
            var o = UserReply(p);
            o["raid_model"] = RaidModel(raid);
            return o;
        }

        /// <summary>The raid is fought against its guard: the opponent player whose id is the static raid's.</summary>
        JsonObject RaidStart(Req q, bool clan)
        {
            var r = RaidOf(q.P, clan);
            Need(r != null && r.Members.Contains(q.P.Id));
            var o = UserReply(q.P);
            o["opponent_model"] = OtherUser(Players[r.RaidId]);
            return o;
        }

        JsonObject RaidFinish(Req q, bool clan)
        {
            var p = q.P;
            var r = RaidOf(p, clan);
            Need(r != null && r.Members.Contains(p.Id));
            int hp = q.I("hp");
            r.Damage += hp;
            var row = Row("raids", r.RaidId);
            var rewards = A(row, clan ? "clan_reward" : "personal_reward");
            var reward = rewards.Where(x => I(x, "reward_hp_package") <= hp).OrderBy(x => I(x, "reward_hp_package")).LastOrDefault() ?? rewards.FirstOrDefault();
            if (clan)
            {
                p.RaidClanPoints += hp;
                for (int i = 0; reward != null && i < Math.Max(1, I(reward, "item_count")); i++)
                    DropItem(p, I(reward, "item_level"));
                r.Members.Remove(p.Id);
                if (r.Members.Count == 0)
                    ClanOf(p).Raid = null;
            }
            else
            {
                p.RaidPersonalPoints += hp;
                int dailyTax = p.Cities.Where(c => c.Captured && c.CityId != 0).Sum(c => I(City(c.CityId), "tax_gold")) * 24;
                p.Gold += (int)(dailyTax * Pct(D(reward, "gold_tax_percent")));
                p.MagicDust += I(reward, "magic_dust");
                AddExp(p, I(reward, "user_exp"));
                p.PersonalRaid = null;
            }
            return UserReply(p);
        }
        #endregion

        #region clan war
        /// <summary>The clan's running war after moving it on by time: phase 1 search (10 minutes), 2 war (a day); at the end the winner takes a zone.</summary>
        public ClanWar WarOf(Clan c)
        {
            var w = ClanWars.FirstOrDefault(x => x.Clan1Id == c.Id || x.Clan2Id == c.Id);
            if (w == null)
                return null;
            if (w.Phase == 1 && Now >= w.Timestamp)
            {
                w.Phase = 2;
                w.Timestamp += 86400;
            }
            if (w.Phase == 2 && Now >= w.Timestamp)
            {
                if (w.Score1 != w.Score2 && Clans.TryGetValue(w.Score1 > w.Score2 ? w.Clan1Id : w.Clan2Id, out var winner))
                    winner.Zones = Math.Min(winner.Zones + 1, T("clan_war_zone").Count);
                ClanWars.Remove(w);
                return WarOf(c);
            }
            return w;
        }

        JsonObject WarModel(ClanWar w)
        {
            Clan c1 = Clans[w.Clan1Id], c2 = Clans[w.Clan2Id];
            var ids = c1.Members.Concat(c2.Members).Select(m => m.UserId).ToList();
            return new JsonObject
            {
                ["clan_war_model"] = new JsonObject
                {
                    ["id"] = w.Id, ["phase"] = w.Phase, ["clan_1_id"] = w.Clan1Id, ["clan_2_id"] = w.Clan2Id,
                    ["clan_1_score"] = w.Score1, ["clan_2_score"] = w.Score2, ["timestamp"] = w.Timestamp
                },
                ["clan_1_model"] = ClanModel(c1, true), ["clan_2_model"] = ClanModel(c2, true),
                ["clan_war_fights"] = Arr(w.Fights.Where(f => ids.Contains(f[0]) && ids.Contains(f[1])), f => new JsonObject
                {
                    ["attacker_user_id"] = f[0], ["defender_user_id"] = f[1], ["is_win"] = f[2]
                })
            };
        }

        JsonObject ClanWarReply(Player p)
        {
            var c = ClanOf(p);
            Need(c != null);
            var o = UserReply(p);
            var w = WarOf(c);
            if (w != null)
                o["clan_war"] = WarModel(w);
            return o;
        }

        JsonObject ClanWarJoin(Req q)
        {
            var c = ClanOf(q.P);
            Need(c != null);
            if (WarOf(c) == null)
            {
                var enemies = Clans.Values.Where(x => x != c && WarOf(x) == null).ToList();
                if (enemies.Count == 0)
                    enemies = Clans.Values.Where(x => x != c).ToList();
                Need(enemies.Count > 0);
                ClanWars.Add(new ClanWar
                {
                    Id = NextId(), Clan1Id = c.Id, Clan2Id = enemies[Rnd.Next(enemies.Count)].Id,
                    Timestamp = Now + 600
                });
            }
            return ClanWarReply(q.P);
        }

        JsonObject ClanWarTax(Req q)
        {
            var p = q.P;
            var c = ClanOf(p);
            Need(c != null);
            int days = (Now - p.LastClanWarTax) / 86400;
            if (p.LastClanWarTax == 0)
                days = Math.Min(days, 1);
            Need(days > 0, "227");
            var zones = Zones(c);
            var level = Row("clan_level", c.Level);
            int role = c.Members.First(m => m.UserId == p.Id).Role;
            double bonus = D(level, role == RoleHead ? "reward_income_bonus_leader" : role == RoleCoLeader ? "reward_income_bonus_coleader" : "reward_income_bonus_member");
            p.Gold += (int)(zones.Sum(z => I(z, "income_gold")) * (1 + bonus)) * days;
            p.Gems += zones.Sum(z => I(z, "income_gems")) * days;
            p.LastClanWarTax = Now;
            return UserReply(p);
        }

        JsonObject ClanWarSearch(Req q)
        {
            var p = q.P;
            var c = ClanOf(p);
            var w = c == null ? null : WarOf(c);
            Need(w != null && w.Phase == 2);
            var enemy = Clans[w.Clan1Id == c.Id ? w.Clan2Id : w.Clan1Id];
            Need(enemy.Members.Count > 0);
            p.PvpOpponent = enemy.Members[Rnd.Next(enemy.Members.Count)].UserId;
            return new JsonObject { ["opponent_model"] = OtherUser(Players[p.PvpOpponent]) };
        }
        #endregion
    }
}
