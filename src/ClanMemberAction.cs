/// <summary>
/// Action on a clan member; the values are the ones the member menu buttons send.
/// </summary>
public enum ClanMemberAction
{
    KICK,
    PROMOTE,
    DEMOTE
}
