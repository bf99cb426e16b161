// Stands in for the game server's clan, clan invite/request and chat commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>Clan roles rising with rank, as the client compares them.</summary>
        public const int RoleMember = 0, RoleOfficer = 1, RoleCoLeader = 2, RoleHead = 3;

        void AddClanCommands()
        {
            commands["clan_create"] = q => ClanManage(q, false);
            commands["clan_edit"] = q => ClanManage(q, true);
            commands["clan_join"] = ClanJoin;
            commands["clan_leave"] = q => { Need(ClanOf(q.P) != null); LeaveClan(q.P); return UserReply(q.P); };
            commands["clan_list"] = q => new JsonObject { ["user_model"] = UserModel(q.P), ["clans_list"] = Arr(Clans.Values.Take(20), c => ClanModel(c, false)) };
            commands["clan_search"] = ClanSearch;
            commands["clan_member_promote"] = q => MemberAction(q, 1);
            commands["clan_member_demote"] = q => MemberAction(q, -1);
            commands["clan_member_kick"] = q => MemberAction(q, 0);
            commands["clan_get_members"] = q =>
            {
                Need(Clans.TryGetValue(q.I("clan_id"), out var c));
                return new JsonObject { ["user_model"] = UserModel(q.P), ["clans_list"] = ClanModel(c, true) };
            };
            commands["clan_invite_send"] = q => SendInvite(q, true);
            commands["clan_request_send"] = q => SendInvite(q, false);
            commands["clan_invite_get"] = q => new JsonObject { ["clan_invites"] = ServiceList(q.P, true) };
            commands["clan_request_get"] = q => new JsonObject { ["clan_requests"] = ServiceList(q.P, false) };
            commands["clan_invite_accept"] = q => Answer(q, true, true);
            commands["clan_invite_decline"] = q => Answer(q, true, false);
            commands["clan_request_accept"] = q => Answer(q, false, true);
            commands["clan_request_decline"] = q => Answer(q, false, false);
            string[] chats = { "global", "locale", "clan" };
            for (int i = 0; i < 3; i++)
            {
                int type = i;
                commands["chat_" + chats[i] + "_get"] = q => Chat(q, type, false);
                commands["chat_" + chats[i] + "_send"] = q => Chat(q, type, true);
            }
        }

        public Clan NewClan(string name, int country)
        {
            var c = new Clan { Id = NextId(), Name = name, CountryId = country, Zones = T("clan_war_zone").Count(z => I(z, "is_default") == 1) };
            Clans[c.Id] = c;
            return c;
        }

        public void JoinClan(Clan c, Player p, int role)
        {
            c.Members.Add(new Member { Id = NextId(), UserId = p.Id, Role = role });
            p.ClanId = c.Id;
        }

        /// <summary>Removes the player; the highest remaining member becomes head, and an empty clan is dissolved.</summary>
        public void LeaveClan(Player p)
        {
            var c = ClanOf(p);
            var m = c.Members.First(x => x.UserId == p.Id);
            c.Members.Remove(m);
            c.Raid?.Members.Remove(p.Id);
            p.ClanId = 0;
            if (c.Members.Count == 0)
            {
                Clans.Remove(c.Id);
                ClanWars.RemoveAll(w => w.Clan1Id == c.Id || w.Clan2Id == c.Id);
                Invites.RemoveAll(i => i.ClanId == c.Id);
            }
            else if (m.Role == RoleHead)
                c.Members.OrderByDescending(x => x.Role).First().Role = RoleHead;
        }

        JsonObject ClanReply(Player p)
        {
            var c = ClanOf(p);
            var o = new JsonObject { ["user_model"] = UserModel(p), ["clan_war_zone"] = Zones(c) };
            if (c != null)
                o["clan_model"] = ClanModel(c, true);
            return o;
        }

        JsonObject ClanManage(Req q, bool edit)
        {
            var p = q.P;
            var c = ClanOf(p);
            if (edit)
                Need(c != null && c.Members.First(m => m.UserId == p.Id).Role == RoleHead);
            else
            {
                Need(c == null && q.S("name") != "");
                Pay(p, (int)Const("CLAN_CREATE_GOLD_PRICE", 0));
                c = NewClan(q.S("name"), q.I("country_id"));
                JoinClan(c, p, RoleHead);
            }
            if (q.S("name") != "")
                c.Name = q.S("name");
            c.Description = q.S("description");
            c.JoinType = q.I("join_type");
            c.MinTrophies = q.I("join_min_trophies");
            c.Emblem = q.I("emblem_form");
            c.Color = q.I("emblem_color");
            c.CountryId = q.I("country_id");
            return ClanReply(p);
        }

        JsonObject ClanJoin(Req q)
        {
            var p = q.P;
            Clans.TryGetValue(q.I("clan_id"), out var c);
            Need(ClanOf(p) == null && c != null);
            Need(c.JoinType != 3 && p.Trophies >= c.MinTrophies && c.Members.Count < MembersLimit(c));
            JoinClan(c, p, RoleMember);
            return ClanReply(p);
        }

        JsonObject ClanSearch(Req q)
        {
            int type = q.I("join_type");
            var found = Clans.Values.Where(c =>
            {
                int trophies = c.Members.Sum(m => Players[m.UserId].Trophies);
                return c.Level >= q.I("min_level") && (q.I("max_level") == 0 || c.Level <= q.I("max_level"))
                    && trophies >= q.I("min_glory") && (q.I("max_glory") == 0 || trophies <= q.I("max_glory"))
                    && c.Members.Count >= q.I("min_members") && (q.I("max_members") == 0 || c.Members.Count <= q.I("max_members"))
                    && (type == 0 || c.JoinType == type) && c.MinTrophies >= q.I("join_min_trophies")
                    && (q.S("name") == "" || c.Name.Contains(q.S("name"), StringComparison.OrdinalIgnoreCase));
            });
            return new JsonObject { ["user_model"] = UserModel(q.P), ["clans_list"] = Arr(found.Take(20), c => ClanModel(c, false)) };
        }

        /// <summary>dir 1 promotes, -1 demotes, 0 kicks; a kick on oneself leaves the clan.</summary>
        JsonObject MemberAction(Req q, int dir)
        {
            var p = q.P;
            var c = ClanOf(p);
            Need(c != null);
            var me = c.Members.First(m => m.UserId == p.Id);
            var target = c.Members.FirstOrDefault(m => m.Id == q.I("clan_member_id"));
            Need(target != null);
            if (dir == 0 && target == me)
                LeaveClan(p);
            else
            {
                Need(me.Role > target.Role);
                if (dir == 0)
                    LeaveClan(Players[target.UserId]);
                else
                {
                    Need(target.Role + dir >= RoleMember && target.Role + dir < me.Role);
                    target.Role += dir;
                }
            }
            return ClanReply(p);
        }

        #region invites and requests
        JsonObject SendInvite(Req q, bool invite)
        {
            var p = q.P;
            if (invite)
                Need(p.ClanId != 0 && Players.ContainsKey(q.I("target_user_id")), "201");
            else
                Need(Clans.ContainsKey(q.I("target_clan_id")));
            Invites.Add(new Invite
            {
                Id = NextId(), ClanId = invite ? p.ClanId : q.I("target_clan_id"), FromUserId = p.Id,
                ToUserId = invite ? q.I("target_user_id") : 0, IsInvite = invite, Message = q.S("message"), Time = Now
            });
            return new JsonObject();
        }

        /// <summary>Invites sent to the player, or join requests sent to the player's clan.</summary>
        JsonArray ServiceList(Player p, bool invite)
        {
            var list = Invites.Where(i => i.IsInvite == invite && (invite ? i.ToUserId == p.Id : p.ClanId != 0 && i.ClanId == p.ClanId));
            return Arr(list, i => new JsonObject
            {
                ["id"] = i.Id, ["message"] = i.Message, ["timestamp"] = i.Time, ["user_model"] = UserModel(Players[i.FromUserId]), ["clan_id"] = i.ClanId
            });
        }

        JsonObject Answer(Req q, bool invite, bool accept)
        {
            var p = q.P;
            int id = q.I(invite ? "clan_invite_id" : "clan_request_id");
            var inv = Invites.FirstOrDefault(i => i.Id == id && i.IsInvite == invite && (invite ? i.ToUserId == p.Id : i.ClanId == p.ClanId));
            Need(inv != null);
            if (accept)
            {
                var joiner = Players[invite ? p.Id : inv.FromUserId];
                Clans.TryGetValue(inv.ClanId, out var c);
                Need(ClanOf(joiner) == null && c != null && c.Members.Count < MembersLimit(c));
                JoinClan(c, joiner, RoleMember);
            }
            Invites.Remove(inv);
            return new JsonObject { [invite ? "clan_invites" : "clan_requests"] = ServiceList(p, invite) };
        }
        #endregion

        /// <summary>type 0 global, 1 one language (form field "locale"), 2 the player's clan; the last 50 messages.</summary>
        JsonObject Chat(Req q, int type, bool send)
        {
            var p = q.P;
            string key = type == 0 ? "global" : type == 1 ? "locale:" + q.S("locale") : "clan:" + p.ClanId;
            if (!Chats.TryGetValue(key, out var list))
                Chats[key] = list = new List<ChatMessage>();
            if (send)
            {
                Need(type != 2 || p.ClanId != 0);
                list.Add(new ChatMessage { UserId = p.Id, ClanId = p.ClanId, Text = q.S("message"), Time = Now });
                if (list.Count > 50)
                    list.RemoveAt(0);
            }
            return new JsonObject
            {
                ["messages"] = Arr(list, m => new JsonObject
                {
                    ["user_model"] = UserModel(Players[m.UserId]),
                    ["clan_model"] = Clans.TryGetValue(m.ClanId, out var c) ? ClanModel(c, false) : new JsonObject { ["id"] = 0 },
                    ["message"] = m.Text, ["timestamp"] = m.Time
                })
            };
        }
    }
}
