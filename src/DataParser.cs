/*
 * Reads SimpleJSON replies into models and writes them into shared singletons:
 * PlayerData.Instance, StaticData, ClanController, ClanWarController, LeagueController and
 * RushController. Small private builders (user, short user model, unit, clan, item) are reused by
 * the public methods that walk arrays or whole replies. Most list methods replace the stored list
 * instead of merging it. Quest state depends on call order: the quest list is cached so that quest
 * groups arriving later can re-apply it. Subscribers are told about changes through the static
 * events, some raised here and some left to the caller.
 */
using System;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Turns the server's JSON replies into the game's models: the player (PlayerData and its stores),
/// clans, clan war, tournament, chat; raises the update events.
/// </summary>
public class DataParser : MonoBehaviour
{
    /// <summary>
    /// These two start with an empty delegate, so they are invoked directly; the three events below
    /// may be null and are called with ?.Invoke.
    /// </summary>
    public static Action OnUnitsUpdated = delegate { };
    public static Action OnUserModelUpdated = delegate { };
    public static Action OnItemsUpdate;
    public static Action OnQuestsUpdate;
    public static Action<ServerResponces.ChatMessage[], ChatType> OnChatUpdate;

    /// <summary>
    /// The last quest list, applied again when the quest groups arrive after it (login order).
    /// </summary>
    private ServerResponces.UserQuest[] userQuests;

    /// <summary>
    /// Resolved on every access, so the parser always writes into whichever PlayerData instance is
    /// current.
    /// </summary>
    private static PlayerData Player { get { return PlayerData.Instance; } }

    /// <summary>
    /// Flags come either as JSON booleans or as numbers. For example, "true" and 1 give true, while
    /// 0 gives false.
    /// </summary>
    private static bool IsTrue(JSONNode js)
    {
        return js.Value == "true" || js.AsInt != 0;
    }

    #region user
    /// <summary>
    /// A higher level than before queues the level-up window for the next window close.
    /// </summary>
    public void ParsePlayerData(JSONNode js)
    {
        // Taken before SetUserData overwrites the level. The lastLevel > 0 test skips the first
        // load: going from 0 to 5 queues nothing, while going from 4 to 5 does.
        int lastLevel = Player.level;
        Player.SetUserData(ParseUser(js));
        Player.taxData.lastTax = js["last_tax_timestamp"].AsInt;
        Player.taxData.lastClanTax = js["last_clan_war_tax_timestamp"].AsInt;
        Player.currentIsland = js["island_id"].AsInt;
        Player.rushData.attackerRating = js["rush_attacker_rating"].AsInt;
        Player.unitsData.playerSlotsCount = js["team_slots"].AsInt;
        // The level-up window is only queued when the UI controller exists, such as outside the
        // main UI.
        if (lastLevel > 0 && Player.level > lastLevel && UIController.Instance.Get != null)
            UIController.Instance.Get.prepareToLevelUP = true;
        // Raised after the tax, island, rush and slot fields are also set, so listeners see the
        // whole model.
        OnUserModelUpdated();
    }

    public void ParseUserData(JSONNode js)
    {
        ParsePlayerData(js);
    }

    /// <summary>
    /// Server keys are renamed here: gems become crystals, trophies become glory, team_stats
    /// becomes power and league_id becomes leagueDivision. Clan member id and role are left unset
    /// and are filled by ParseClan.
    /// </summary>
    private static User ParseUser(JSONNode js)
    {
        return new User
        {
            ID = js["id"].AsInt, name = js["name"].Value, gold = js["gold"].AsInt, crystals = js["gems"].AsInt,
            level = js["level"].AsInt, questPoints = js["quest_points"].AsInt, glory = js["trophies"].AsInt,
            power = js["team_stats"].AsInt, leagueDivision = js["league_id"].AsInt, exp = js["exp"].AsInt,
            clanID = js["clan_id"].AsInt, clanName = js["clan_name"].Value
        };
    }

    /// <summary>
    /// The shorter user record used in tournament, rush and chat replies, keeping the server field
    /// names.
    /// </summary>
    private static ServerResponces.UserData ParseUserModel(JSONNode js)
    {
        return new ServerResponces.UserData
        {
            id = js["id"].AsInt, name = js["name"].Value, level = js["level"].AsInt, trophies = js["trophies"].AsInt,
            league_id = js["league_id"].AsInt, clan_id = js["clan_id"].AsInt, clan_name = js["clan_name"].Value
        };
    }

    /// <summary>
    /// Fills PlayerData.otherUser from the profile reply or an opponent_model.
    /// </summary>
    public void ParseOtherUser(JSONNode js)
    {
        // clanData is null when clan_model is absent, because ParseClan returns null for a missing
        // node.
        Player.otherUser = new OtherUser { userData = ParseUser(js["user_model"]), units = ParseUnits(js["units"]), clanData = ParseClan(js["clan_model"]) };
    }
    #endregion

    #region units
    private static Unit ParseUnit(JSONNode js)
    {
        // Positions are read as floats and cast to int, which truncates them: 2.7 becomes 2.
        return new Unit
        {
            ID = js["id"].AsInt, userOvnerID = js["user_id"].AsInt, unitID = js["unit_id"].AsInt, level = js["level"].AsInt,
            heroClass = js["class_id"].AsInt, inTeam = IsTrue(js["in_team"]),
            position_x = (int)js["position_x"].AsFloat, position_y = (int)js["position_y"].AsFloat
        };
    }

    public Unit[] ParseUnits(JSONNode js)
    {
        // The array size follows the node count, so an empty node gives an empty array.
        var units = new Unit[js.Count];
        for (int i = 0; i < units.Length; i++)
            units[i] = ParseUnit(js[i]);
        return units;
    }

    public void ParseUserUnits(JSONNode js)
    {
        // Clearing first makes the reply a full replacement instead of an append.
        Player.unitsData.ResetUnits();
        Player.unitsData.playerUnits.AddRange(ParseUnits(js));
        OnUnitsUpdated();
    }

    public void ParseUserUnitAdd(JSONNode js)
    {
        // Appends without checking whether a unit with this id already exists.
        Player.unitsData.playerUnits.Add(ParseUnit(js));
        OnUnitsUpdated();
    }

    /// <summary>
    /// Replaces the player's unit with the same id; the caller raises the update events.
    /// </summary>
    public Unit ParseUnitUpdate(JSONNode js)
    {
        // No event is raised here; the caller decides when to raise one.
        Unit unit = ParseUnit(js);
        Player.unitsData.ChangeUnit(unit);
        return unit;
    }
    #endregion

    #region cities
    public void ParseUserCities(JSONNode js)
    {
        // Taxes are recomputed once, after every city id has been added.
        for (int i = 0; i < js.Count; i++)
            ParseUserCity(js[i]);
        Player.taxData.UpdateTaxes();
    }

    public void ParseUserCity(JSONNode js)
    {
        Player.citiesData.AddCityID(js["city_id"].AsInt, js["id"].AsInt);
    }

    public void ParseUserBuildings(JSONNode js)
    {
        // Buildings are stored in the static city data, keyed by city id, not in PlayerData.
        for (int i = 0; i < js.Count; i++)
            StaticData.Instance.Get.SetCityBuilding(js[i]["city_id"].AsInt, js[i]["building_id"].AsInt);
    }
    #endregion

    #region quests, tasks, tutorial, story
    public void ParseUserQuests(JSONNode js)
    {
        // Stored in a field so that ParseQuestGroups can apply the same list again later.
        userQuests = new ServerResponces.UserQuest[js.Count];
        for (int i = 0; i < userQuests.Length; i++)
        {
            userQuests[i] = new ServerResponces.UserQuest
            {
                id = js[i]["id"].AsInt, quest_id = js[i]["quest_id"].AsInt,
                reward_gold = js[i]["reward_gold"].AsInt, reward_gems = js[i]["reward_gems"].AsInt
            };
        }
        Player.questInfo.UpdateQuests(userQuests);
        // The same event is also raised by ParseUserAchievments.
        OnQuestsUpdate?.Invoke();
    }

    /// <summary>
    /// Groups must come ordered by id from 1 (QuestData looks them up by position).
    /// </summary>
    public void ParseQuestGroups(JSONNode js)
    {
        // The groups are cleared and rebuilt in reply order, because their position is used for
        // lookups.
        Player.questInfo.ClearQG();
        for (int i = 0; i < js.Count; i++)
            Player.questInfo.AddQuestGroup(new QuestData.QuestGroups { qgID = js[i]["id"].AsInt, reputation = js[i]["reputation"].AsInt });
        // If the groups arrive first, userQuests is still null and ParseUserQuests applies the
        // quests itself when it runs.
        if (userQuests != null)
            Player.questInfo.UpdateQuests(userQuests);
    }

    /// <summary>
    /// Rewarded tasks are done and left out.
    /// </summary>
    public void ParseUserAchievments(JSONNode js)
    {
        // Reset first, so tasks that were rewarded since the last reply disappear.
        Player.achievData.ResetAchievments();
        for (int i = 0; i < js.Count; i++)
        {
            if (IsTrue(js[i]["is_rewarded"]))
                continue;
            int taskID = js[i]["task_id"].AsInt;
            // Passing the current Count as the index appends at the end. The target value comes
            // from the static task balance data, looked up by task_id.
            Player.achievData.AddAchiev(new AchievData.Achievment
            {
                userTaskID = js[i]["id"].AsInt, balanceID = taskID, progress = js[i]["progress"].AsInt,
                targetProgress = StaticData.Instance.Get.GetAchievment(taskID).condition_param
            }, Player.achievData.Count);
        }
        // Sorted once, after all tasks have been added.
        Player.achievData.SortAchievents();
        OnQuestsUpdate?.Invoke();
    }

    public void ParseUserTutors(JSONNode js)
    {
        // Only the step id is read from each entry.
        var steps = new ServerResponces.UserTutorial[js.Count];
        for (int i = 0; i < steps.Length; i++)
            steps[i].tutorial_step_id = js[i]["tutorial_step_id"].AsInt;
        Player.tutorialData.UpdateTutors(steps);
    }

    /// <summary>
    /// The storyline model's id is the player's current story step.
    /// </summary>
    public void ParseStory(JSONNode js)
    {
        // Written to a static field on PlayerData, not to the instance behind Player.
        PlayerData.curStoryLine = js["id"].AsInt;
    }
    #endregion

    #region clans
    /// <summary>
    /// Null when the node is absent (no clan).
    /// </summary>
    public Clan ParseClan(JSONNode js)
    {
        // Covers both a missing key and an explicit JSON null.
        if (js.IsNull())
            return null;
        var members = js["members"];
        // join_type is cast straight to JoinType, so the server number must match the enum value.
        var clan = new Clan
        {
            ID = js["id"].AsInt, clanName = js["name"].Value, desc = js["description"].Value, joinType = (JoinType)js["join_type"].AsInt,
            exp = js["exp"].AsInt, level = js["level"].AsInt, glory = js["trophies"].AsInt, countryID = js["country_id"].AsInt,
            clanWarZones = js["clan_war_zones"].AsInt, emblemID = js["emblem_form"].AsInt, colorID = js["emblem_color"].AsInt,
            limitInfo = new ClanLimitInfo { membersCount = js["members_count"].AsInt, membersLimit = js["members_limit"].AsInt, minGloryLimit = js["join_min_trophies"].AsInt },
            members = new User[members.Count]
        };
        for (int i = 0; i < clan.members.Length; i++)
        {
            // Each member entry holds two models: user_model for the profile and member_model for
            // the membership id and role.
            clan.members[i] = ParseUser(members[i]["user_model"]);
            clan.members[i].clanMemberID = members[i]["member_model"]["id"].AsInt;
            clan.members[i].clanRole = members[i]["member_model"]["role"].AsInt;
        }
        return clan;
    }

    /// <summary>
    /// Also takes the player's own membership id and role from the member list.
    /// </summary>
    public void ParseUserClan(JSONNode js)
    {
        Clan clan = ParseClan(js);
        ClanController.Instance.Get.userClan = clan;
        // Cleared before the search. With no clan, or if the player is not in the member list,
        // both values stay 0.
        Player.clanMemberID = Player.clanRole = 0;
        // The clan != null condition stops the loop from running when the player has no clan.
        for (int i = 0; clan != null && i < clan.members.Length; i++)
        {
            if (clan.members[i].ID == Player.ID)
            {
                Player.clanMemberID = clan.members[i].clanMemberID;
                Player.clanRole = clan.members[i].clanRole;
            }
        }
    }

    public void ParseSearchClansList(JSONNode js)
    {
        var clans = new Clan[js.Count];
        for (int i = 0; i < clans.Length; i++)
            clans[i] = ParseClan(js[i]);
        // Replaces the previous search results.
        ClanController.Instance.Get.clansSearch = clans;
    }

    public void ParseClanWarZone(JSONNode js)
    {
        var zones = new ServerResponces.ClanWarZone[js.Count];
        for (int i = 0; i < zones.Length; i++)
            zones[i] = new ServerResponces.ClanWarZone { income_gold = js[i]["income_gold"].AsInt, income_gems = js[i]["income_gems"].AsInt };
        // Only the two income fields of each zone are kept.
        ClanWarController.Instance.Get.ClanWarZones = zones;
    }

    /// <summary>
    /// An absent model means the clan is not at war.
    /// </summary>
    public void ParseUserClanWar(JSONNode js)
    {
        // A null value means the clan is not at war.
        ClanWarController.Instance.Get.UserClanWar = js.IsNull() ? null : new ServerResponces.ClanWarModel
        {
            phase = js["phase"].AsInt, timestamp = js["timestamp"].AsInt, clan_1_id = js["clan_1_id"].AsInt,
            clan_1_score = js["clan_1_score"].AsInt, clan_2_score = js["clan_2_score"].AsInt
        };
    }
    #endregion

    #region leagues, rush
    public void ParseTournamentData(JSONNode js)
    {
        // Each member's is_fight_performed flag goes through IsTrue, and the user is parsed as the
        // short user model.
        var members = new ServerResponces.TournamenMember[js["members"].Count];
        for (int i = 0; i < members.Length; i++)
        {
            var m = js["members"][i];
            members[i] = new ServerResponces.TournamenMember
            {
                id = m["id"].AsInt, tournament_id = m["tournament_id"].AsInt, user_id = m["user_id"].AsInt,
                attacks_won = m["attacks_won"].AsInt, attacks_lose = m["attacks_lose"].AsInt, defends_won = m["defends_won"].AsInt,
                defends_lose = m["defends_lose"].AsInt, is_fight_performed = IsTrue(m["is_fight_performed"]), user_model = ParseUserModel(m["user_model"])
            };
        }
        LeagueController.Instance.Get.userTournament = new ServerResponces.TournamentData
        {
            id = js["id"].AsInt, league_id = js["league_id"].AsInt, phase = js["phase"].AsInt, start_timestamp = js["start_timestamp"].AsInt, members = members
        };
    }

    /// <summary>
    /// The player's rush fights, newest first as sent.
    /// </summary>
    public void ParseRush(JSONNode js)
    {
        var fights = new RushController.RushFight[js.Count];
        for (int i = 0; i < fights.Length; i++)
        {
            var f = js[i];
            // isAttack is true when the attacker id is the player's id. The state is then WIN or
            // LOOSE from is_win. When the player was not the attacker, is_win true gives REVENGE
            // and false gives DEFENDED.
            bool isAttack = f["attacker_id"].AsInt == Player.ID, isWin = IsTrue(f["is_win"]);
            fights[i] = new RushController.RushFight
            {
                id = f["id"].AsInt, gold = f["gold"].AsInt, timestamp = f["timestamp"].AsInt, user = ParseUserModel(f["user_model"]),
                state = isAttack ? (isWin ? RushState.WIN : RushState.LOOSE) : (isWin ? RushState.REVENGE : RushState.DEFENDED),
                units = new ServerResponces.RushUserUnit[f["units"].Count]
            };
            for (int j = 0; j < fights[i].units.Length; j++)
                fights[i].units[j] = new ServerResponces.RushUserUnit { unit_id = f["units"][j]["unit_id"].AsInt, unit_level = f["units"][j]["unit_level"].AsInt };
        }
        // Uses RushController.Instance directly, unlike the other controllers, which are reached
        // through .Get.
        RushController.Instance.rushList = fights;
    }
    #endregion

    #region raids, science
    /// <summary>
    /// The raid model names its static raid; an absent model means no raid.
    /// </summary>
    public void ParseRaidData(JSONNode js, bool isClan)
    {
        // raid_id indexes the static raid table. An absent model stores null and clears that slot.
        StaticClasses.Raid raid = js.IsNull() ? null : StaticData.Instance.Get.raids[js["raid_id"].AsInt];
        if (isClan)
            Player.raidData.clanRaid = raid;
        else
            Player.raidData.personalRaid = raid;
    }

    public void ParseRaidMembers(JSONNode js, bool isClan)
    {
        // Only the id of each member is read.
        var members = new ServerResponces.RaidMember[js.Count];
        for (int i = 0; i < members.Length; i++)
            members[i].id = js[i]["id"].AsInt;
        if (isClan)
            Player.raidData.clanMembers = members;
        else
            Player.raidData.personalMembers = members;
    }

    public void ParseScience(JSONNode js, ScienceData.ScienceType type)
    {
        var sciences = new ServerResponces.UserScience[js.Count];
        for (int i = 0; i < sciences.Length; i++)
        {
            sciences[i] = new ServerResponces.UserScience
            {
                id = js[i]["id"].AsInt, science_branch_id = js[i]["science_branch_id"].AsInt,
                upgrade_id = js[i]["upgrade_id"].AsInt, is_active = IsTrue(js[i]["is_active"])
            };
        }
        // The ScienceType value is used as the slot index, so each type replaces only its own
        // list.
        Player.scienceData.sciences[(int)type] = sciences;
    }
    #endregion

    #region items, chat
    private static ServerResponces.Item ParseItem(JSONNode js)
    {
        return new ServerResponces.Item { id = js["id"].AsInt, item_id = js["item_id"].AsInt, user_unit_id = js["user_unit_id"].AsInt, user_unit_slot = js["user_unit_slot"].AsInt };
    }

    /// <summary>
    /// A full list replaces the inventory; otherwise js is one changed item.
    /// </summary>
    public void ParseUserItems(JSONNode js, bool isFullList)
    {
        // With isFullList the node is an array that replaces the inventory; otherwise it is a
        // single item merged into the existing ones.
        if (isFullList)
        {
            var items = new ServerResponces.Item[js.Count];
            for (int i = 0; i < items.Length; i++)
                items[i] = ParseItem(js[i]);
            Player.itemsData.UpdateItems(items);
        }
        else
            Player.itemsData.UpdateExistingItems(ParseItem(js));
        // Raised in both cases.
        OnItemsUpdate?.Invoke();
    }

    public void ParseChatMessages(JSONNode js, ChatType type)
    {
        var messages = new ServerResponces.ChatMessage[js.Count];
        for (int i = 0; i < messages.Length; i++)
        {
            // Only the clan id and emblem fields are read for each message.
            var clan = js[i]["clan_model"];
            messages[i] = new ServerResponces.ChatMessage
            {
                message = js[i]["message"].Value, timestamp = js[i]["timestamp"].AsInt, user_model = ParseUserModel(js[i]["user_model"]),
                clan_model = new ServerResponces.ClanModel { id = clan["id"].AsInt, emblem_form = clan["emblem_form"].AsInt, emblem_color = clan["emblem_color"].AsInt }
            };
        }
        // Messages are not stored here; subscribers receive them together with their channel.
        OnChatUpdate?.Invoke(messages, type);
    }

    /// <summary>
    /// Returns the messages instead of storing them or raising an event, leaving that to the
    /// caller.
    /// </summary>
    public ServerResponces.ChatServiceMessage[] ParseChatServiceMessage(JSONNode js)
    {
        var messages = new ServerResponces.ChatServiceMessage[js.Count];
        for (int i = 0; i < messages.Length; i++)
        {
            messages[i] = new ServerResponces.ChatServiceMessage
            {
                id = js[i]["id"].AsInt, message = js[i]["message"].Value, timestamp = js[i]["timestamp"].AsInt,
                user_model = ParseUserModel(js[i]["user_model"]), clan_id = js[i]["clan_id"].AsInt
            };
        }
        return messages;
    }
    #endregion
}
