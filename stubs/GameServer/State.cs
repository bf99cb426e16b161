// Stands in for the game server's database: the records it keeps for players, clans, chat, tournaments and clan wars.
using System.Collections.Generic;

namespace GameServer
{
    /// <summary>
    /// Plain records holding the server's state, with defaults and no behaviour except Unit.InTeam.
    /// Players hold lists of units, items, quests, cities, buildings, tasks and science. Clans list
    /// their members by user id, and tournaments and clan wars track phases and scores. Records
    /// refer to each other by integer ids, not object references. A unit counts as in the team only
    /// when both X and Y are positive.
    /// </summary>
    public class Player
    {
        public int Id;
        public string Name = "";
        public string AuthKey = "";
        public bool IsBot;
        public int Gold, Gems, Level = 1, Exp, QuestPoints, Trophies, TeamSlots = 2, LeagueId = 1, MagicDust, TrainingPoints;
        public int RaidPersonalPoints, RaidClanPoints, LastTax, LastClanWarTax, IslandId = 1, Story = 1;
        public int RushAttackerRating, RushDefenderRating, RushWon, RushLost, RushGoldTotal, RushGoldWeek, RushCooldown, RushShield;
        public string Language = "EN";
        public int ClanId, QuestPointsPurchases;
        public List<Unit> Units = new List<Unit>();
        public List<Unit> HireCandidates = new List<Unit>();
        public List<Item> Items = new List<Item>();
        public List<UserQuest> Quests = new List<UserQuest>();
        public List<QuestGroupState> QuestGroups = new List<QuestGroupState>();
        public List<UserCity> Cities = new List<UserCity>();
        public List<UserBuilding> Buildings = new List<UserBuilding>();
        public List<UserTask> Tasks = new List<UserTask>();
        public List<int> Tutorial = new List<int>();
        public List<UserScience> Science = new List<UserScience>();
        public Dictionary<int, int> Counters = new Dictionary<int, int>();
        public Raid PersonalRaid;
        public Tournament Tournament;
        public int PvpOpponent, RushOpponent, RushGoldAvailable;
        public int[] RushRatings = new int[4];
        public List<RushFight> RushLog = new List<RushFight>();
    }

    public class Unit
    {
        public int Id, UserId, UnitId, Level = 1, ClassId, X, Y;
        public string Name = "";
        public int Price;
        public List<int> Trainings = new List<int>();
        public bool InTeam { get { return X > 0 && Y > 0; } }
    }

    public class Item { public int Id, ItemId, UnitId, Slot; }
    public class UserQuest { public int Id, QuestId, GroupId, RewardGold, RewardGems; }
    public class QuestGroupState { public int Id, Reputation; }
    public class UserCity { public int Id, CityId; public bool Captured; }
    public class UserBuilding { public int BuildingId, UserCityId, CityId; }
    public class UserTask { public int Id, TaskId; public bool Rewarded; }
    public class UserScience { public int Id, Type, BranchId, UpgradeId; public bool Active; }

    public class Raid
    {
        public int Id, RaidId, Difficulty, Damage, ClanId;
        public List<int> Members = new List<int>();
    }

    public class RushFight { public int Id, AttackerId, DefenderId, Gold, Time; public bool Win; }

    public class Clan
    {
        public int Id, JoinType = 1, MinTrophies, Emblem, Color, CountryId, Level = 1, Exp, Zones;
        public string Name = "", Description = "";
        public List<Member> Members = new List<Member>();
        public Raid Raid;
    }

    public class Member { public int Id, UserId, Role; }

    public class ChatMessage { public int UserId, ClanId, Time; public string Text = ""; }

    public class Invite { public int Id, ClanId, FromUserId, ToUserId, Time; public bool IsInvite; public string Message = ""; }

    public class Tournament
    {
        public int Id, LeagueId, Phase = 1, Start;
        public List<TournamentMember> Members = new List<TournamentMember>();
    }

    public class TournamentMember { public int Id, UserId, AttacksWon, AttacksLose, DefendsWon, DefendsLose; public bool Fought; }

    public class ClanWar
    {
        public int Id, Clan1Id, Clan2Id, Score1, Score2, Phase = 1, Timestamp;
        public List<int[]> Fights = new List<int[]>();
    }
}
