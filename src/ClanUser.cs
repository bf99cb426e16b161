/// <summary>
/// A User with an added integer role field.
/// </summary>
public class ClanUser : User
{
    public int role;
}
