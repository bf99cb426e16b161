/*
 * Text transforms: upper case, with a capital, with a colon, or only the first word.
 */
namespace TextDecorator
{
  public enum TextMods
  {
    TO_UPPER = 0,
    WITH_CAPITAL,
    WITH_COLON,
    FIRST_WORD
  }
}
