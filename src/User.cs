/// <summary>
/// Client-side profile of a player, the player's own (PlayerData) or another one (clan members,
/// opponents).
/// </summary>
public class User
{
    /// <summary>
    /// The three primary stats, numbered as UnitStatIDs.
    /// </summary>
    public enum StatTypes
    {
        STRENGTS = UnitStatIDs.STRENGTH,
        AGILITY = UnitStatIDs.AGIL,
        INTELLIGENCE = UnitStatIDs.INT
    }

    /// <summary>
    /// Clan role numbers as compared with clanRole, rising with rank; the same numbers as ClanRole.
    /// </summary>
    public static class ClanRolePower
    {
        public const int OFFICER = (int)ClanRole.OFFICER;
        public const int ENHANCED_OFFICER = (int)ClanRole.COLEADER;
        public const int HEAD = (int)ClanRole.ADMIN;
    }

    public int ID;
    public string name;
    public int gold;
    public int crystals;
    public int level;
    public int questPoints;
    public int glory;
    public int power;
    public int leagueDivision;
    public int exp;
    public int clanID;
    public string clanName;
    public int clanMemberID;
    public int clanRole;
}
