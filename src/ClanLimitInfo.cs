/// <summary>
/// Clan membership limits shown on clan cards and the clan profile.
/// </summary>
public struct ClanLimitInfo
{
    public int membersCount;
    public int membersLimit;
    public int minGloryLimit;
}
