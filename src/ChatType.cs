/// <summary>
/// Chat channel, in chat tab order.
/// </summary>
public enum ChatType
{
    GLOBAL,
    LOCAL,
    CLAN
}
