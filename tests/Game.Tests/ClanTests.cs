/*
 * Tests drive the game client's clan and chat screens against the in-process game server that
 * GameRun hosts. Each test gets its own GameRun and waits on it with RunUntil or Frames until a
 * window shows the expected text. The helpers reach private fields by name through GameRun.Field.
 * They render label texts joined by "|" and visibility as strings of 1 and 0, so one Assert.Equal
 * can check a whole screen. Other players act by sending command forms straight to the server
 * under a lock on it. Every test ends with AssertNoErrors, passing the error codes it allows.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static WindowNames;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    // Issue 8: clans and chat (J51-J63).
    public class ClanTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test starts its own
        /// GameRun, and Dispose below ends it after that test.
        /// </summary>
        readonly GameRun run = new GameRun();
        public void Dispose() { run.Dispose(); }
        static UIController UI { get { return UIController.Instance.Get; } }
        static T F<T>(object o, string field) { return GameRun.Field<T>(o, field); }
        /// <summary>
        /// Indexes the controller's private gameWindows array by the enum value, so that array's
        /// order has to follow WindowNames.
        /// </summary>
        static GameObject Obj(WindowNames w) { return F<GameObject>(F<GameWindow[]>(UI, "gameWindows")[(int)w], "windowObj"); }
        static bool Shown(WindowNames w) { return Obj(w).activeSelf; }
        static T Win<T>(WindowNames w) where T : Component { return Obj(w).GetComponent<T>(); }
        static bool On(object o, string field) { return F<GameObject>(o, field).activeSelf; }
        // The labels' texts joined by "|"; which of the objects are shown, as 1/0.
        static string Text(object o, params string[] fields) { return string.Join("|", fields.Select(f => F<TextMeshProUGUI>(o, f).text)); }
        /// <summary>
        /// Renders one digit per object in sequence order; three objects with only the middle one
        /// hidden give "101".
        /// </summary>
        static string Shows(IEnumerable<Component> c) { return Shows(c.Select(x => x.gameObject)); }
        static string Shows(IEnumerable<GameObject> g) { return string.Concat(g.Select(x => x.activeSelf ? "1" : "0")); }
        /// <summary>
        /// Counts the logged requests whose first line is exactly this command; the added newline
        /// keeps a longer command that begins with the same name from matching.
        /// </summary>
        int Sent(string cmd) { return run.Log.Count(l => l.StartsWith(cmd + "\n")); }
        /// <summary>
        /// Single throws if the player is not in the clan the server returns for them.
        /// </summary>
        int Role(GameServer.Player p) { return run.Server.ClanOf(p).Members.Single(m => m.UserId == p.Id).Role; }

        // Another player's own command, straight to the server.
        void As(int userId, string cmd, params object[] kv)
        {
            // kv holds name, value pairs after the command and the acting user id; an odd count
            // makes the loop read past the end and throw.
            var form = new NameValueCollection { { "cmd_id", cmd }, { "user_id", userId.ToString() } };
            for (int i = 0; i < kv.Length; i += 2)
                form.Add((string)kv[i], kv[i + 1].ToString());
            // Takes the same lock the tests hold for every direct change to server state; the
            // answer must not contain "error", so a refused command fails the test at once.
            lock (run.Server)
                Assert.DoesNotContain("error", run.Server.Dispatch(form));
        }

        void Await(WindowNames w, object window, string field, string text)
        {
            // Waits for both the window being shown and the exact text; the joined window name and
            // text label the wait.
            run.RunUntil(() => Shown(w) && Text(window, field) == text, w + " shows " + text);
        }

        // The member popup's buttons shown after a press on that member's card.
        static string Menu(ClanProfileWindow w, string name)
        {
            // Single requires exactly one card with that user name; showing its menu also makes
            // that member the target of the next ClanUserAction.
            ClanUserCard card = w.GetComponentsInChildren<ClanUserCard>().Single(c => Text(c, "userName") == name);
            card.ShowContextMenu(card.transform);
            return Shows(F<Button[]>(F<object>(w, "contextMenu"), "buttons"));
        }

        // The chat lines shown, newest first, each as the bubble the player sees.
        static List<ChatMessageData> Lines(ChatWindow chat)
        {
            // Only active pooled messages count; each message holds a myMessage and an
            // otherMessage variant, and whichever has its own object active is the bubble taken.
            return F<ChatMessage[]>(chat, "messages").Where(m => m.gameObject.activeSelf)
                .Select(m => F<ChatMessageData>(m, F<ChatMessageData>(m, "myMessage").gameObject.activeSelf ? "myMessage" : "otherMessage")).ToList();
        }

        ChatMessageServiceCard[] Service(ChatWindow chat, int count)
        {
            // The chat is reopened and switched to service messages first, because a profile
            // opened from a card may have replaced it.
            UI.ActiveWindow(CHAT);
            chat.ShowServiceMessages();
            run.RunUntil(() => chat.GetComponentsInChildren<ChatMessageServiceCard>().Length == count, count + " service messages");
            // The cards are looked up again after the wait, so the array holds exactly the count
            // awaited.
            return chat.GetComponentsInChildren<ChatMessageServiceCard>();
        }

        // J51 + J54: price, join type and glory on the form; blank text is not sent; create pays and opens the profile; edit changes it.
        [Fact]
        public void CreateClan_BlankNotSent_CreateOpensProfile_Edit()
        {
            run.ToMain();
            UI.ActiveWindow(CLAN_CREATE);
            ClanCreateWindow create = Win<ClanCreateWindow>(CLAN_CREATE);
            GameObject[] buttons = F<GameObject[]>(create, "buttons");
            // A fresh form: price 1000, join type Open, entry glory 0, and only the first of the
            // two action buttons shown ("10").
            Assert.Equal(("1000|Open|0", "10"), (Text(create, "createPrice", "jointTypeLabel", "curMinGlory"), Shows(buttons)));
            // From Open, one step back gives Closed and two steps forward give Open, then By
            // invitation.
            create.ChangeJoinType(false);
            Assert.Equal("Closed", Text(create, "jointTypeLabel"));
            create.ChangeJoinType(true);
            create.ChangeJoinType(true);
            // Glory stays at 0 when stepped down from 0; the two steps up after that give 2.
            create.ChangeGlory(false);
            Assert.Equal("By invitation|0", Text(create, "jointTypeLabel", "curMinGlory"));
            create.ChangeGlory(true);
            create.ChangeGlory(true);
            Assert.Equal("2", Text(create, "curMinGlory"));
            // The server check below reads 3 as the colour and 5 as the emblem.
            create.UpdateFlagData(3, 5);

            TMP_InputField name = F<TMP_InputField>(create, "clanNameInput"), descr = F<TMP_InputField>(create, "clanDescrInput");
            name.text = "Wolfpack";
            // Spaces alone still leave the button interactable, but CreateClan sends nothing, as
            // the zero request count below shows.
            descr.text = "   ";
            run.Frames(1);
            Assert.True(F<Button>(create, "actionButton").interactable);
            create.CreateClan();
            // Ten frames give any request time to reach the log before its absence is asserted.
            run.Frames(10);
            Assert.Equal((0, 0), (Sent("clan_create"), run.Me.ClanId));

            descr.text = "We hunt together";
            create.CreateClan();
            ClanProfileWindow profile = Win<ClanProfileWindow>(CLAN_PROFILE);
            Await(CLAN_PROFILE, profile, "clanName", "Wolfpack");
            GameServer.Clan clan = run.Server.ClanOf(run.Me);
            // JoinType 2 and MinTrophies 2 are the form's By invitation and glory 2; gold is 0 on
            // server and client after the price is paid.
            Assert.Equal(("We hunt together", 2, 2, 5, 3, (int)Languages.EN, GameServer.Server.RoleHead, 0, 0),
                (clan.Description, clan.JoinType, clan.MinTrophies, clan.Emblem, clan.Color, clan.CountryId, Role(run.Me), run.Me.Gold, PlayerData.Instance.gold));
            Assert.Equal("We hunt together|1/10|By invitation|2", Text(profile, "clanDescr", "clanUsersCount", "clanType", "minGlory"));
            FlagItem flag = F<FlagItem>(profile, "flag");
            Assert.Equal(F<Color[]>(flag, "colors")[3], F<Image>(flag, "background").color);
            Assert.Same(F<Sprite[]>(flag, "emblems")[5], F<Image>(flag, "emblem").sprite);
            // On the head's own card only the first popup button shows.
            Assert.Equal("1000", Menu(profile, PlayerData.Instance.name));
            Assert.True(On(profile, "clanLeaveButton") && On(profile, "clanEditButton"));

            UI.ActiveWindow(CLAN_CREATE);
            // Reopened by a clan member, the form shows only the second button ("01") and keeps
            // the clan's name and description.
            Assert.Equal(("01", "Wolfpack", "We hunt together"), (Shows(buttons), name.text, descr.text));
            descr.text = "Open to all";
            create.ChangeJoinType(false);
            create.CreateClan();
            Await(CLAN_PROFILE, profile, "clanDescr", "Open to all");
            // The edit goes out as one clan_edit, returns the join type to Open (1) and costs no
            // gold.
            Assert.Equal((1, "Open to all", 1, "Open", 0), (Sent("clan_edit"), clan.Description, clan.JoinType, Text(profile, "clanType"), run.Me.Gold));
            run.AssertNoErrors("104");
        }

        // J58 + J63 + J57 + J61 + J62 + J55 + J56: the head takes a request, invites from chat, talks in the clan tab,
        // acts on a member by rank and leaves.
        [Fact]
        public void OwnClan_AcceptRequest_InviteFromChat_ClanChat_HeadActions_Leave()
        {
            run.ToMain();
            UI.ActiveWindow(CLAN_CREATE);
            ClanCreateWindow create = Win<ClanCreateWindow>(CLAN_CREATE);
            // The chained assignment gives the name and the description the same text.
            F<TMP_InputField>(create, "clanNameInput").text = F<TMP_InputField>(create, "clanDescrInput").text = "Wolfpack";
            create.CreateClan();
            ClanProfileWindow profile = Win<ClanProfileWindow>(CLAN_PROFILE);
            Await(CLAN_PROFILE, profile, "clanName", "Wolfpack");
            int clanId = run.Me.ClanId;
            GameServer.Player asker, guest;
            lock (run.Server)
            {
                asker = run.Server.NewPlayer(0);
                guest = run.Server.NewPlayer(0);
            }
            // The asker's join request carries its own name as the message, which the service card
            // shows.
            As(asker.Id, "clan_request_send", "target_clan_id", clanId, "message", asker.Name);
            // The guest's global line is what the invite from chat is made on later.
            As(guest.Id, "chat_global_send", "message", "any clan?");

            ChatWindow chat = Win<ChatWindow>(CHAT);
            ChatMessageServiceCard card = Service(chat, 1)[0];
            ChatServiceMessagesTab tab = chat.GetComponentInChildren<ChatServiceMessagesTab>();
            Assert.Equal(asker.Name + " 1 Lvl.|asks to join your clan|Player profile", Text(card, "userName", "messageDesc", "buttonText"));
            Assert.Equal("1", Text(tab, "messagesAmount"));
            card.OpenProfile();
            UserProfileWindow user = Win<UserProfileWindow>(USER_PROFILE);
            Await(USER_PROFILE, user, "userName", asker.Name);
            // The asker has no clan yet: an empty clan name and a hidden flag.
            Assert.Equal(("", false), (Text(user, "clanName"), F<FlagItem>(user, "flag").gameObject.activeSelf));
            Service(chat, 1)[0].UserChoice(true);
            run.RunUntil(() => chat.GetComponentsInChildren<ChatMessageServiceCard>().Length == 0, "request answered");
            // Accepting removes the stored request, hides the tab's count badge and puts the asker
            // in the clan.
            Assert.Equal((false, 0, clanId), (On(tab, "messagesAmountGO"), run.Server.Invites.Count, asker.ClanId));

            chat.ChangeTab(0);
            run.RunUntil(() => Lines(chat).Count == 1, "global line");
            Lines(chat)[0].PressOnCard();
            ChatContextMenu menu = F<ChatContextMenu>(chat, "contextMenu");
            // A player without a clan gets the menu "1010"; the third button, which for a clan
            // member later makes a join request, is hidden here.
            Assert.Equal("1010", Shows(F<GameObject[]>(menu, "buttons")));
            menu.SendInviteRequest(true);
            // The menu closes as soon as the invite is sent, before the server answers.
            Assert.False(menu.gameObject.activeSelf);
            run.RunUntil(() => run.Server.Invites.Count == 1, "invite stored");
            GameServer.Invite invite = run.Server.Invites[0];
            // An invite is stored with IsInvite true and the sender's name as its message.
            Assert.Equal((true, guest.Id, clanId, PlayerData.Instance.name), (invite.IsInvite, invite.ToUserId, invite.ClanId, invite.Message));
            As(guest.Id, "clan_invite_accept", "clan_invite_id", invite.Id);

            GameObject[] tabs = F<GameObject[]>(chat, "tabs");
            Assert.True(tabs[2].GetComponent<Button>().enabled);
            // Once the player has a clan, the clan tab's button is enabled and uses the second
            // background; without a clan it is disabled and uses the first.
            Assert.Same(F<Sprite[]>(chat, "tabClanBGs")[1], tabs[2].GetComponent<Image>().sprite);
            chat.ChangeTab(2);
            // The selected tab's own button object is hidden, so its going inactive marks the
            // switch.
            run.RunUntil(() => !tabs[2].activeSelf, "clan tab");
            TMP_InputField input = F<TMP_InputField>(chat, "messageInput");
            input.text = "welcome";
            input.onSubmit.Invoke(input.text);
            run.RunUntil(() => Lines(chat).Count == 1, "clan line");
            // The line is stored only in this clan's chat; the global chat still holds just the
            // guest's line.
            Assert.Equal(("welcome", 1, 1), (Text(Lines(chat)[0], "message"), run.Server.Chats["clan:" + clanId].Count, run.Server.Chats["global"].Count));

            UI.OpenClanProfile(clanId);
            // Three members now: the head, the asker and the guest.
            Await(CLAN_PROFILE, profile, "clanUsersCount", "3/10");
            Assert.Equal("1111", Menu(profile, asker.Name));
            // PROMOTE gives role 1 and DEMOTE returns 0; each wait keys on a new clan_get_members
            // request, which the client sends to refresh the list after the answer.
            foreach (var (act, role) in new[] { (ClanMemberAction.PROMOTE, 1), (ClanMemberAction.DEMOTE, 0) })
            {
                int n = Sent("clan_get_members");
                profile.ClanUserAction((int)act);
                run.RunUntil(() => Sent("clan_get_members") > n, act + " answered");
                Assert.Equal(role, Role(asker));
            }
            profile.ClanUserAction((int)ClanMemberAction.KICK);
            Await(CLAN_PROFILE, profile, "clanUsersCount", "2/10");
            Assert.Equal(0, asker.ClanId);

            // When the head leaves, the client drops its clan and the only other member, the
            // guest, becomes head.
            profile.LeaveClan();
            run.RunUntil(() => !Shown(CLAN_PROFILE), "profile closed");
            Assert.Equal((0, (Clan)null, GameServer.Server.RoleHead), (run.Me.ClanId, ClanController.Instance.Get.userClan, Role(guest)));
            run.AssertNoErrors("104");
        }

        // J52 + J53 + J54 + J55 + J59 + J60: search with filters, join, a member's one-button menu opens a profile;
        // an officer (after the next login) gets three toward a member.
        [Fact]
        public void SearchJoin_MemberMenu_UserProfile_OfficerAfterLogin()
        {
            run.ToMain();
            Object.FindObjectOfType<CapitalSpecificTriggers>().OpenClanCapitaButton();
            ClanSearchWindow search = Win<ClanSearchWindow>(CLAN_SEARCH);
            // Without a clan the search window shows only the second profile button ("01").
            Assert.Equal((true, "01"), (Shown(CLAN_SEARCH), Shows(F<GameObject[]>(search, "clanProfileButtons"))));
            ServerController.Instance.Get.ClanList();
            run.RunUntil(() => search.GetComponentsInChildren<ClanSearchCard>().Length == 2, "two clans listed");
            // A cleared or non-numeric field is sent as its default.
            F<TMP_InputField>(F<object>(search, "filters"), "levelMax").text = "";
            F<TMP_InputField>(F<object>(search, "filters"), "gloryMin").text = "any";
            search.SendClanSearch();
            run.RunUntil(() => search.GetComponentsInChildren<ClanSearchCard>().Length == 2, "two clans found");
            run.RunUntil(() => run.Log.Any(l => l.StartsWith("clan_search\n") && l.Contains("min_level:0;max_level:10;min_glory:0;max_glory:100;")), "defaults sent");
            ClanSearchCard[] cards = search.GetComponentsInChildren<ClanSearchCard>();
            string[] fields = { "index", "level", "clanName", "clanJoinType", "minGlory", "members", "glory" };
            // Wolves have glory 15 and Crows 51, so the minimum of 20 set next leaves only Crows.
            Assert.Equal(("1|1|Northern Wolves|Open|0|6/10|15", "2|1|Iron Crows|Open|0|6/10|51"), (Text(cards[0], fields), Text(cards[1], fields)));

            F<TMP_InputField>(F<object>(search, "filters"), "gloryMin").text = "20";
            search.SendClanSearch();
            run.RunUntil(() => search.GetComponentsInChildren<ClanSearchCard>().Length == 1, "one clan left");
            ClanSearchCard crows = search.GetComponentInChildren<ClanSearchCard>();
            Assert.Equal("Iron Crows", Text(crows, "clanName"));
            crows.OnPress();
            ClanSearchCardContext context = F<ClanSearchCardContext>(search, "contextMenu");
            Assert.True(context.gameObject.activeSelf && On(context, "joinButton"));
            context.JoinClan();
            ClanProfileWindow profile = Win<ClanProfileWindow>(CLAN_PROFILE);
            Await(CLAN_PROFILE, profile, "clanName", "Iron Crows");
            // A plain member sees Leave but not Edit, and the clan grows from 6 to 7 of 10.
            Assert.Equal(("Iron Crows", GameServer.Server.RoleMember, "7/10", true, false),
                (run.Server.ClanOf(run.Me).Name, Role(run.Me), Text(profile, "clanUsersCount"), On(profile, "clanLeaveButton"), On(profile, "clanEditButton")));

            Assert.Equal(("1000", "1000"), (Menu(profile, "Player8"), Menu(profile, "Player7")));
            // -1 opens the profile of the member whose popup was shown last, here Player7.
            profile.ClanUserAction(-1);
            UserProfileWindow user = Win<UserProfileWindow>(USER_PROFILE);
            Await(USER_PROFILE, user, "userName", "Player7");
            GameServer.Player head = run.Server.Players[7];
            Assert.Equal(string.Join("|", head.Level, head.Trophies, run.Server.TeamStats(head), "Iron Crows"), Text(user, "level", "glory", "power", "clanName"));
            Assert.True(F<FlagItem>(user, "flag").gameObject.activeSelf);
            // Only the first three of the nine unit cards are shown.
            Assert.Equal("111000000", Shows(F<UserUnitTallCard[]>(user, "units")));

            // The gold is changed on the server alone; the wait proves the client takes its gold
            // from the clan_list answer.
            lock (run.Server)
                run.Me.Gold = 4321;
            ServerController.Instance.Get.ClanList();
            run.RunUntil(() => PlayerData.Instance.gold == 4321, "clan list answered");

            // The head promotes this player on the server; the client sees the new rank only after
            // the fresh login that follows.
            As(head.Id, "clan_member_promote", "clan_member_id", run.Server.ClanOf(run.Me).Members.Single(m => m.UserId == run.Me.Id).Id);
            run.Start();
            run.ToMain();
            Object.FindObjectOfType<CapitalSpecificTriggers>().OpenClanCapitaButton();
            profile = Win<ClanProfileWindow>(CLAN_PROFILE);
            Await(CLAN_PROFILE, profile, "clanUsersCount", "7/10");
            // As officer the popup has three buttons toward a plain member ("1110") but still one
            // toward the head.
            Assert.Equal(("1110", "1000"), (Menu(profile, "Player8"), Menu(profile, "Player7")));
            run.AssertNoErrors("104");
        }

        // J54: the form opened to create, then to edit the clan joined since, keeps that clan's flag and entry glory.
        [Fact]
        public void EditAfterCreateForm_KeepsClanFlagAndMinGlory()
        {
            run.ToMain();
            UI.ActiveWindow(CLAN_CREATE);
            // Opening and closing the form first leaves it in its create state before the clan is
            // joined.
            UI.CloseWindow();
            GameServer.Clan clan = run.Server.Clans.Values.First();
            lock (run.Server)
                (clan.Emblem, clan.Color, clan.MinTrophies, run.Me.Trophies) = (4, 2, 3, 5);
            ServerController.Instance.Get.ClanJoin(clan.Id);
            ClanProfileWindow profile = Win<ClanProfileWindow>(CLAN_PROFILE);
            Await(CLAN_PROFILE, profile, "clanName", clan.Name);
            lock (run.Server)
                clan.Members.Single(m => m.UserId == run.Me.Id).Role = GameServer.Server.RoleHead;
            UI.ActiveWindow(CLAN_CREATE);
            ClanCreateWindow edit = Win<ClanCreateWindow>(CLAN_CREATE);
            F<TMP_InputField>(edit, "clanDescrInput").text = "Edited";
            edit.CreateClan();
            Await(CLAN_PROFILE, profile, "clanDescr", "Edited");
            // Emblem, colour and entry glory are unchanged, so the edit did not send the create
            // form's defaults for them.
            Assert.Equal((4, 2, 3), (clan.Emblem, clan.Color, clan.MinTrophies));
            run.AssertNoErrors("104");
        }

        // J61 + J62 + J63 + J57 + J58: global and language chat, an empty line is not sent, the line menu of a clan member,
        // a join request from it; an invite is accepted in the service panel.
        [Fact]
        public void Chat_TabsSend_ContextMenu_Request_InviteAccepted()
        {
            // These lines are posted with the server clock 60 seconds behind and so carry earlier
            // times than the client's own lines.
            run.Server.TimeShift = -60;
            As(1, "chat_global_send", "message", "Wolves recruit");
            As(7, "chat_locale_send", "locale", "EN", "message", "Crows here");
            run.Server.TimeShift = 0;
            run.ToMain();
            UI.ActiveWindow(CHAT);
            ChatWindow chat = Win<ChatWindow>(CHAT);
            run.RunUntil(() => Lines(chat).Count == 1, "global line");
            ChatMessageData line = Lines(chat)[0];
            string time = TimeController.TimestampDT(run.Server.Chats["global"][0].Time).ToString("HH:mm:ss");
            // Another player's line uses the object named "Other", shows a flag and its time as
            // HH:mm:ss of the server timestamp.
            Assert.Equal(("Other", "Player1|Wolves recruit|" + time, true), (line.name, Text(line, "userName", "message", "time"), F<FlagItem>(line, "flag").gameObject.activeSelf));
            GameObject[] tabs = F<GameObject[]>(chat, "tabs");
            // The global tab is selected, so its button is hidden ("011"), and the clan tab is
            // disabled without a clan.
            Assert.Equal(("011", false), (Shows(tabs), tabs[2].GetComponent<Button>().enabled));
            Assert.Same(F<Sprite[]>(chat, "tabClanBGs")[0], tabs[2].GetComponent<Image>().sprite);

            TMP_InputField input = F<TMP_InputField>(chat, "messageInput");
            // An empty submit sends nothing; one chat_global_send is counted after "hello".
            input.onSubmit.Invoke("");
            input.text = "hello";
            input.onSubmit.Invoke(input.text);
            run.RunUntil(() => Lines(chat).Count == 2, "own line");
            line = Lines(chat)[0];
            // The own line comes first as the newest and uses the object named "Mine".
            Assert.Equal((1, "Mine", "hello", run.Me.Id), (Sent("chat_global_send"), line.name, Text(line, "message"), run.Server.Chats["global"].Last().UserId));

            chat.ChangeTab(1);
            run.RunUntil(() => Lines(chat).Count == 1 && Text(Lines(chat)[0], "message") == "Crows here", "language line");
            Assert.Equal("101", Shows(tabs));
            ChatContextMenu menu = F<ChatContextMenu>(chat, "contextMenu");
            Lines(chat)[0].PressOnCard();
            // For a line by a clan member the menu is "1101"; false on the next call sends a join
            // request to that member's clan.
            Assert.Equal("1101", Shows(F<GameObject[]>(menu, "buttons")));
            menu.SendInviteRequest(false);
            run.RunUntil(() => run.Server.Invites.Count == 1, "request stored");
            GameServer.Invite request = run.Server.Invites[0];
            Assert.Equal((false, run.Me.Id, run.Server.Players[7].ClanId, PlayerData.Instance.name), (request.IsInvite, request.FromUserId, request.ClanId, request.Message));

            // The menu closed after the request, so the line is pressed again to reopen it.
            Lines(chat)[0].PressOnCard();
            menu.OpenUserProfile();
            Await(USER_PROFILE, Win<UserProfileWindow>(USER_PROFILE), "userName", "Player7");

            As(1, "clan_invite_send", "target_user_id", run.Me.Id, "message", "Player1");
            ChatMessageServiceCard card = Service(chat, 1)[0];
            // Player1's invite appears as a service card whose button opens the inviting clan's
            // profile.
            Assert.Equal("Player1|invites you to the clan|Clan profile", Text(card, "userName", "messageDesc", "buttonText"));
            card.OpenProfile();
            Await(CLAN_PROFILE, Win<ClanProfileWindow>(CLAN_PROFILE), "clanName", "Northern Wolves");
            Service(chat, 1)[0].UserChoice(true);
            run.RunUntil(() => chat.GetComponentsInChildren<ChatMessageServiceCard>().Length == 0, "invite answered");
            // Accepting in the service panel puts the player in Northern Wolves.
            Assert.Equal("Northern Wolves", run.Server.ClanOf(run.Me).Name);
            run.AssertNoErrors("104");
        }
    }
}
