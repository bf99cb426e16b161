// Stands in for the game server's HTTP front: serves data/ files, dispatches the form commands and builds the reply models.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace GameServer
{
    /// <summary>
    /// Start loads static.json and the locale JSON files into an in-memory file table and registers
    /// the command handlers. If the port is 0, it takes a free loopback port. It then runs a
    /// background thread that accepts requests. A GET returns the stored bytes or a 404. Any other
    /// method reads a form body and passes it to Dispatch, holding a lock on the server. Dispatch
    /// looks up cmd_id and, except for hi, login and register, requires a player matching user_id.
    /// A ServerError becomes an error reply carrying its code; any other exception becomes code
    /// 105. The static-table readers are lenient: a missing key gives 0 or "", numeric strings are
    /// parsed in invariant culture, and true counts as 1. The reply models copy Player, Unit, Item
    /// and Clan fields into JsonObjects. Now adds TimeShift to the UTC clock.
    /// </summary>
    public class ServerError : Exception
    {
        public string Code;
        public ServerError(string code) { Code = code; }
    }

    public class Req
    {
        public NameValueCollection F;
        public Player P;
        public string S(string k) { return F[k] ?? ""; }
        public int I(string k)
        {
            double.TryParse(F[k], NumberStyles.Float, CultureInfo.InvariantCulture, out double d);
            return (int)d;
        }
    }

    public partial class Server
    {
        public int Port { get; private set; }
        public string Url { get { return "http://127.0.0.1:" + Port; } }
        public string DataDir { get; private set; }
        public JsonNode Static = new JsonObject();
        public int StaticVersion;
        public string LocaleVersion = "0";
        /// <summary>Seconds added to the clock, so tests can let phases and tax periods pass.</summary>
        public int TimeShift;
        public int Now { get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() + TimeShift; } }

        public Dictionary<int, Player> Players = new Dictionary<int, Player>();
        public Dictionary<int, Clan> Clans = new Dictionary<int, Clan>();
        public Dictionary<string, List<ChatMessage>> Chats = new Dictionary<string, List<ChatMessage>>();
        public List<Invite> Invites = new List<Invite>();
        public List<ClanWar> ClanWars = new List<ClanWar>();
        public Random Rnd = new Random(1);

        int nextId = 1, nextPlayerId = 100;
        Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        Dictionary<string, Func<Req, JsonObject>> commands = new Dictionary<string, Func<Req, JsonObject>>();
        HttpListener listener;
        static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static Server Start(int port, string dataDir)
        {
            var s = new Server { DataDir = dataDir };
            s.Load();
            s.AddPlayerCommands();
            s.AddPvpCommands();
            s.AddClanCommands();
            s.MakeOpponents();
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            s.Port = port;
            s.listener = new HttpListener();
            s.listener.Prefixes.Add(s.Url + "/");
            s.listener.Start();
            new Thread(s.Loop) { IsBackground = true }.Start();
            return s;
        }

        public void Stop()
        {
            listener.Close();
        }

        public int NextId() { return nextId++; }

        void Load()
        {
            string path = Path.Combine(DataDir, "static.json");
            if (File.Exists(path))
            {
                files["/bin/static.json"] = File.ReadAllBytes(path);
                Static = Parse(files["/bin/static.json"]) ?? new JsonObject();
                StaticVersion = I(Static, "static_version");
            }
            string dir = Path.Combine(DataDir, "locale");
            if (!Directory.Exists(dir))
                return;
            foreach (var f in Directory.GetFiles(dir, "*.json").OrderBy(x => x))
            {
                files["/bin/locale/" + Path.GetFileName(f)] = File.ReadAllBytes(f);
                if (LocaleVersion == "0" || Path.GetFileName(f) == "EN.json")
                    LocaleVersion = Str(Parse(files["/bin/locale/" + Path.GetFileName(f)]), "locale_version");
            }
        }

        static JsonNode Parse(byte[] bytes)
        {
            return JsonNode.Parse(Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'));
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                try { c = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(c); }
                catch (Exception e) { Console.Error.WriteLine(e.Message); }
            }
        }

        void Handle(HttpListenerContext c)
        {
            byte[] body;
            if (c.Request.HttpMethod == "GET")
            {
                if (!files.TryGetValue(c.Request.Url.AbsolutePath, out body))
                {
                    c.Response.StatusCode = 404;
                    c.Response.Close();
                    return;
                }
            }
            else
            {
                string text;
                using (var r = new StreamReader(c.Request.InputStream, Encoding.UTF8))
                    text = r.ReadToEnd();
                string reply;
                lock (this)
                    reply = Dispatch(HttpUtility.ParseQueryString(text));
                body = Encoding.UTF8.GetBytes(reply);
            }
            c.Response.StatusCode = 200;
            c.Response.ContentType = "application/json; charset=utf-8";
            c.Response.ContentLength64 = body.Length;
            c.Response.OutputStream.Write(body, 0, body.Length);
            c.Response.Close();
        }

        /// <summary>Answers one command form; errors come back as {"status":"error","id":"code"}.</summary>
        public string Dispatch(NameValueCollection form)
        {
            try
            {
                string cmd = form["cmd_id"] ?? "";
                if (!commands.TryGetValue(cmd, out var fn))
                    throw new ServerError("1");
                var q = new Req { F = form };
                if (cmd != "hi" && cmd != "login" && cmd != "register")
                {
                    Players.TryGetValue(q.I("user_id"), out q.P);
                    Need(q.P != null, "201");
                }
                return fn(q).ToJsonString(jsonOptions);
            }
            catch (ServerError e)
            {
                return "{\"status\":\"error\",\"id\":\"" + e.Code + "\"}";
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return "{\"status\":\"error\",\"id\":\"105\"}";
            }
        }

        public static void Need(bool ok, string code = "206")
        {
            if (!ok)
                throw new ServerError(code);
        }

        public static void Pay(Player p, int gold, int gems = 0)
        {
            Need(p.Gold >= gold && p.Gems >= gems);
            p.Gold -= gold;
            p.Gems -= gems;
        }

        #region static data
        public JsonArray T(string table) { return Static[table] as JsonArray ?? new JsonArray(); }
        public static JsonArray A(JsonNode n, string k) { return n?[k] as JsonArray ?? new JsonArray(); }
        public JsonNode Row(string table, int id) { return RowBy(table, "id", id); }
        public JsonNode RowBy(string table, string key, int value) { return T(table).FirstOrDefault(x => I(x, key) == value); }

        public static double D(JsonNode n, string k)
        {
            var v = n is JsonObject o && o.TryGetPropertyValue(k, out var x) ? x as JsonValue : null;
            if (v == null)
                return 0;
            switch (v.GetValueKind())
            {
                case JsonValueKind.Number: return double.Parse(v.ToJsonString(), CultureInfo.InvariantCulture);
                case JsonValueKind.String:
                    double.TryParse(v.GetValue<string>(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d);
                    return d;
                case JsonValueKind.True: return 1;
            }
            return 0;
        }

        public static int I(JsonNode n, string k) { return (int)D(n, k); }

        public static string Str(JsonNode n, string k)
        {
            var v = n is JsonObject o && o.TryGetPropertyValue(k, out var x) ? x as JsonValue : null;
            return v == null ? "" : v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString();
        }

        public double Const(string name, double def)
        {
            var row = T("constants").FirstOrDefault(x => Str(x, "name") == name);
            return row == null ? def : D(row, "value");
        }

        public JsonNode City(int id)
        {
            return T("islands").SelectMany(i => A(i, "city")).FirstOrDefault(c => I(c, "id") == id);
        }

        public JsonNode League(int id)
        {
            return Row("leagues", id) ?? T("leagues").FirstOrDefault();
        }
        #endregion

        #region reply models
        public Clan ClanOf(Player p)
        {
            return Clans.TryGetValue(p.ClanId, out var c) ? c : null;
        }

        public int TeamStats(Player p)
        {
            return p.Units.Where(u => u.InTeam).Sum(u => u.Level);
        }

        public JsonObject UserModel(Player p)
        {
            return new JsonObject
            {
                ["id"] = p.Id, ["name"] = p.Name, ["gold"] = p.Gold, ["gems"] = p.Gems, ["level"] = p.Level,
                ["quest_points"] = p.QuestPoints, ["trophies"] = p.Trophies, ["team_slots"] = p.TeamSlots, ["exp"] = p.Exp,
                ["team_stats"] = TeamStats(p), ["league_id"] = p.LeagueId, ["raid_personal_points"] = p.RaidPersonalPoints,
                ["raid_clan_points"] = p.RaidClanPoints, ["last_tax_timestamp"] = p.LastTax, ["clan_id"] = p.ClanId,
                ["clan_name"] = ClanOf(p)?.Name ?? "", ["rush_attacker_rating"] = p.RushAttackerRating,
                ["rush_defender_rating"] = p.RushDefenderRating, ["rush_battles_won"] = p.RushWon,
                ["rush_battles_loose"] = p.RushLost, ["rush_gold_grabbed_total"] = p.RushGoldTotal,
                ["rush_gold_grabbed_week"] = p.RushGoldWeek, ["rush_cooldown"] = p.RushCooldown,
                ["rush_shield_timestamp"] = p.RushShield, ["language"] = p.Language, ["island_id"] = p.IslandId,
                ["last_clan_war_tax_timestamp"] = p.LastClanWarTax, ["magic_dust"] = p.MagicDust,
                ["training_points"] = p.TrainingPoints
            };
        }

        public static JsonObject UnitModel(Unit u)
        {
            return new JsonObject
            {
                ["id"] = u.Id, ["user_id"] = u.UserId, ["unit_id"] = u.UnitId, ["name"] = u.Name, ["level"] = u.Level,
                ["in_team"] = u.InTeam ? 1 : 0, ["class_id"] = u.ClassId, ["position_x"] = u.X, ["position_y"] = u.Y
            };
        }

        public static JsonArray Arr<T>(IEnumerable<T> items, Func<T, JsonNode> f)
        {
            var a = new JsonArray();
            foreach (var x in items)
                a.Add(f(x));
            return a;
        }

        public static JsonArray Units(Player p) { return Arr(p.Units, UnitModel); }

        public static JsonObject ItemModel(Item i)
        {
            return new JsonObject { ["id"] = i.Id, ["item_id"] = i.ItemId, ["user_unit_id"] = i.UnitId, ["user_unit_slot"] = i.Slot };
        }

        public static JsonArray Items(Player p) { return Arr(p.Items, ItemModel); }

        public JsonObject ClanModel(Clan c, bool withMembers)
        {
            var members = c.Members.Select(m => Players[m.UserId]).ToList();
            var o = new JsonObject
            {
                ["id"] = c.Id, ["name"] = c.Name, ["description"] = c.Description, ["join_type"] = c.JoinType,
                ["join_min_trophies"] = c.MinTrophies, ["emblem_form"] = c.Emblem, ["emblem_color"] = c.Color,
                ["country_id"] = c.CountryId, ["level"] = c.Level, ["exp"] = c.Exp, ["trophies"] = members.Sum(p => p.Trophies),
                ["clan_war_zones"] = c.Zones, ["members_count"] = c.Members.Count, ["members_limit"] = MembersLimit(c)
            };
            if (withMembers)
                o["members"] = Arr(c.Members, m => new JsonObject
                {
                    ["member_model"] = new JsonObject { ["id"] = m.Id, ["role"] = m.Role },
                    ["user_model"] = UserModel(Players[m.UserId])
                });
            return o;
        }

        public int MembersLimit(Clan c)
        {
            var row = RowBy("clan_level", "id", c.Level);
            return row == null ? 50 : I(row, "members_count");
        }

        /// <summary>The zones a clan holds, each with its daily income from the static zone bonus at the clan's level.</summary>
        public JsonArray Zones(Clan c)
        {
            var a = new JsonArray();
            if (c == null)
                return a;
            var zones = T("clan_war_zone");
            for (int i = 0; i < c.Zones && i < zones.Count; i++)
            {
                var bonus = A(zones[i], "bonus").FirstOrDefault(b => I(b, "clan_level_id") == c.Level) ?? A(zones[i], "bonus").LastOrDefault();
                a.Add(new JsonObject
                {
                    ["id"] = I(zones[i], "id"), ["income_gold"] = I(bonus, "gold_min"), ["income_gems"] = I(bonus, "gems_min")
                });
            }
            return a;
        }

        /// <summary>Another player as the client sees them: profile, team and clan.</summary>
        public JsonObject OtherUser(Player p)
        {
            var team = p.Units.Where(u => u.InTeam).ToList();
            var o = new JsonObject { ["user_model"] = UserModel(p), ["units"] = Arr(team.Count > 0 ? team : p.Units, UnitModel) };
            var c = ClanOf(p);
            if (c != null)
                o["clan_model"] = ClanModel(c, false);
            return o;
        }
        #endregion
    }
}
