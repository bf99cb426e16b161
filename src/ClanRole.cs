/// <summary>
/// Server clan role numbers, rising with rank; 0 is a plain member. User.ClanRolePower names the
/// same numbers.
/// </summary>
public enum ClanRole
{
    OFFICER = 1,
    COLEADER = 2,
    ADMIN = 3
}
