using System.Text;

/// <summary>
/// One shared string builder. ToString marks the text as read; the next Start begins a new text,
/// while Add keeps appending, so a read text can still be extended through the same reference.
/// </summary>
public class MutableString
{
    private static readonly MutableString shared = new MutableString();
    private readonly StringBuilder builder = new StringBuilder();
    private bool isRead;

    public static MutableString Start
    {
        get
        {
            if (shared.isRead)
            {
                shared.builder.Length = 0;
                shared.isRead = false;
            }
            return shared;
        }
    }

    public MutableString Add(string s) { builder.Append(s); return this; }

    public MutableString Add(int i) { builder.Append(i); return this; }

    public override string ToString()
    {
        isRead = true;
        return builder.ToString();
    }
}
