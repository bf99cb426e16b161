/// <summary>
/// Kind of battle. Values are stored in scenes (ResultPanel), so new ones go at the end. The
/// second names are the same battles as raised by other callers.
/// </summary>
public enum BattleType
{
    QUEST,
    CITY_CAPTURE,
    RUSH,
    LEAGUE,
    CLAN_WAR,
    RAID_PERSONAL,
    RAID_CLAN,
    PERSONAL_RAID = RAID_PERSONAL,
    CLAN_RAID = RAID_CLAN,
    PVPBattle = LEAGUE,
    ClanBattle = CLAN_WAR
}
