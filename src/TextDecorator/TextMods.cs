/*
 * Text transforms: upper case, with a capital, or with a colon.
 */
namespace TextDecorator
{
  public enum TextMods
  {
    TO_UPPER = 0,
    WITH_CAPITAL,
    WITH_COLON
  }
}
