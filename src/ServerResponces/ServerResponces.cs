/*
 * Serializable records the server returns: the player profile, clan membership, tournaments,
 * achievements, units and buildings. The records nest: ClanMember and TournamenMember each embed a
 * full UserData, and TournamentData holds an array of TournamenMember. Every record is a struct,
 * so assigning one copies its value fields. Arrays inside are shared references, so two copies
 * still point at the same members array.
 */
using System;
using UnityEngine;

namespace ServerResponces
{
    /// <summary>
    /// Player profile holding currencies, progress, clan and raid points, and rush battle stats.
    /// The other records here embed it whole, so adding or renaming a field changes their shape
    /// too.
    /// </summary>
    [Serializable]
    public struct UserData
    {
        public int id;
        public string name;
        public int gold;
        public int gems;
        public int level;
        public int quest_points;
        public int trophies;
        public int team_slots;
        public int exp;
        public int team_stats;
        public int league_id;
        public int raid_personal_points;
        public int raid_clan_points;
        public int last_tax_timestamp;
        public int clan_id;
        public string clan_name;
        public int rush_attacker_rating;
        public int rush_defender_rating;
        public int rush_battles_won;
        public int rush_battles_loose;
        public int rush_gold_grabbed_total;
        public int rush_gold_grabbed_week;
        public int rush_cooldown;
        public int rush_shield_timestamp;
        public string language;
        public int island_id;
        public int last_clan_war_tax_timestamp;
    }


    /// <summary>
    /// Pairs a clan membership row, which holds the role, with the member's full profile.
    /// </summary>
    [Serializable]
    public struct ClanMember
    {
        public ClanMemberModel member_model;
        public UserData user_model;
    }

    [Serializable]
    public struct ClanMemberModel
    {
        public int id;
        public int role;
    }

    [Serializable]
    public struct RaidMember
    {
        public int id;
    }

    [Serializable]
    public struct RushUserUnit
    {
        public int unit_id;
        public int unit_level;
    }

    /// <summary>
    /// One tournament with its league, phase, start time and all participants.
    /// </summary>
    [Serializable]
    public struct TournamentData
    {
        public int id;
        public int league_id;
        public int phase;
        public int start_timestamp;
        public TournamenMember[] members;
    }

    /// <summary>
    /// One participant's won and lost counts for attacks and defenses, linked by tournament_id and
    /// user_id, with the profile embedded.
    /// </summary>
    [Serializable]
    public struct TournamenMember
    {
        public int id;
        public int tournament_id;
        public int user_id;
        public int attacks_won;
        public int attacks_lose;
        public int defends_won;
        public int defends_lose;
        /// <summary>
        /// A real bool here, while UserAchievement.is_rewarded below is held as an int.
        /// </summary>
        public bool is_fight_performed;

        public UserData user_model;
    }

    [Serializable]
    public struct UserAchievement
    {
        public int id;
        public int task_id;
        public int progress;
        public int is_rewarded;
    }

    /// <summary>
    /// One owned unit: id names this record, while unit_id and class_id refer to its kind.
    /// position_x and position_y place it.
    /// </summary>
    [Serializable]
    public struct Unit
    {
        public string name;
        public int user_id;
        public int unit_id;
        public int id;
        public int level;
        public int in_team;
        public int class_id;
        public int position_x;
        public int position_y;
    }

    [Serializable]
    public struct UserBuildings
    {
        public int building_id;
        public int city_id;
    }
}
