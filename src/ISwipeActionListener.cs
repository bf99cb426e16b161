/// <summary>
/// Callbacks for objects that respond to left or right swipes.
/// </summary>
public interface ISwipeActionListener
{
    void SwipeLeft();

    void SwipeRight();
}
