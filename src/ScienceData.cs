/// <summary>
/// The player's research; the type picks the science tree of a request or reply.
/// </summary>
public class ScienceData
{
    public enum ScienceType
    {
        GENERAL,
        SKILL,
        UNIT
    }
}
