using System.Text;
using System.Text.RegularExpressions;
using TextDecorator;

/// <summary>
/// Text helpers for localised output.
/// </summary>
public static class TextController
{
    /// <summary>
    /// Applies the modifications in order; a null array leaves the text as it is.
    /// </summary>
    public static string ApplyModifications(string text, TextMods[] mods)
    {
        if (mods == null || string.IsNullOrEmpty(text))
            return text;
        for (int i = 0; i < mods.Length; i++)
        {
            switch (mods[i])
            {
                case TextMods.TO_UPPER: text = text.ToUpper(); break;
                case TextMods.WITH_CAPITAL: text = char.ToUpper(text[0]) + text.Substring(1); break;
                case TextMods.WITH_COLON: text += ":"; break;
                case TextMods.FIRST_WORD: text = text.Split(' ')[0]; break;
            }
        }
        return text;
    }

    /// <summary>
    /// Turns every emoji (a character outside the basic plane) into a TextMeshPro sprite tag named
    /// by its hex code point, e.g. "&lt;sprite name=\"1f600\"&gt;".
    /// </summary>
    public static string ReplaceEmoji(string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;
        var sb = new StringBuilder();
        for (int i = 0; i < text.Length; i++)
        {
            if (char.IsSurrogatePair(text, i))
            {
                sb.Append("<sprite name=\"").Append(char.ConvertToUtf32(text, i).ToString("x")).Append("\">");
                i++;
            }
            else
                sb.Append(text[i]);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Replaces the marker where it stands alone (optionally as "&lt;x&gt;"), not inside a word.
    /// </summary>
    public static string ReplaceWith(char marker, string text, string value)
    {
        return Regex.Replace(text, "<?(?<![\\p{L}\\d])" + Regex.Escape(marker.ToString()) + "(?![\\p{L}\\d])>?", m => value);
    }

    /// <summary>
    /// A fraction as percents, e.g. 0.15 gives "15%".
    /// </summary>
    public static string ToPercents(float value)
    {
        return (value * 100f).ToString("0.#") + "%";
    }
}
