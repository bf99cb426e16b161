/// <summary>
/// Identifies each game window; the trailing markers label every tenth value, and the list ends
/// with ARENA_PANEL at 39.
/// </summary>
public enum WindowNames
{
    HERO_PROFILE,//0
    QUESTS,
    ACHIEV_WINDOW,
    HIRE_UNITS,
    CITY_CAPTURE,
    TOURNAMENT_START,
    TOURNAMENT_STATISTICS,
    TOURNAMENT_REWARD,
    TOURNAMENT_INFO,
    TOURNAMENT_ALL_LEAGUES,
    ARMY_POS_CONTROLLER,//10
    TRAINING,
    BATTLE_RESULT,
    BATTLE_STATISTICS,
    LEVEL_UP,
    CLAN_CREATE,
    CLAN_PROFILE,
    CLAN_SEARCH,
    FLAG_SELECTION,
    USER_PROFILE,
    CAPTURED_CITY,//20
    RAIDS,
    RUSH_WINDOW,
    RUSH_OPPONENT,
    RUSH_HISTORY,
    SETTINGS,
    UNIT_ITEMS,
    ITEMS_CRAFT,
    SCIENCE_BROWSER,
    GENERAL_SCIENCE,
    SKILL_SCIENCE,//30
    UNIT_SCIENCE,
    SHOP,
    UNIT_CLASS,
    CHAT,
    CLAN_WAR_MAP,
    CLAN_WAR,
    PVP_ENEMY,
    /// <summary>
    /// Adding a member at the end keeps the earlier values fixed; inserting one anywhere else
    /// shifts every later value and the markers.
    /// </summary>
    STORY_LYNE,
    ARENA_PANEL
} 
