/// <summary>
/// The player's research; the type picks the science tree of a request or reply, and the index of
/// its opened upgrades.
/// </summary>
public class ScienceData
{
    public ServerResponces.UserScience[][] sciences = new ServerResponces.UserScience[3][];

    public enum ScienceType
    {
        GENERAL,
        SKILL,
        UNIT
    }
}
