/// <summary>
/// Class keeps clan data
/// </summary>
public class Clan
{
    public int ID;
    public string clanName;
    public string desc;
    public JoinType joinType;
    public int exp;
    public int level;
    public int glory;
    public int countryID;
    public int clanWarZones;
    public int emblemID;
    public int colorID;
    public ClanLimitInfo limitInfo;
    public User[] members;

    /// <summary>
    /// Gives 0 when members is null, so CalcTotalGlory returns 0 for a clan without a member list.
    /// </summary>
    public int MembresCount { get => members == null ? 0 : members.Length; }

    /// <summary>
    /// Adds up member glory, so members with 10 and 25 give 35. The glory field itself is not read.
    /// </summary>
    public int CalcTotalGlory()
    {
        int gl = 0;
        for (int i = 0; i < MembresCount; i++)
        {
            gl += members[i].glory;
        }
        return gl;
    }
}
