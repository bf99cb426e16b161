/*
 * Swipe directions: the four fixed ones plus Any.
 */
namespace DigitalRubyShared
{
    public enum SwipeGestureRecognizerDirection
    {
        Left,
        Right,
        Down,
        Up,
        Any
    }
}
