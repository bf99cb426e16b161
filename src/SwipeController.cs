/*
 * Detects horizontal swipes and forwards them to one listener. While StartListen is true, Update
 * reads the first touch, records where it began and ended, normalizes the difference and
 * classifies it, and left or right swipes call SwipeLeft or SwipeRight. SetListener must be called
 * before the first swipe.
 */
using UnityEngine;

public class SwipeController : MonoBehaviour
{
ISwipeActionListener listener; // Не отправляем событие, а записываем слушателя событий.

    private Vector2 firstPressPos;
    private Vector2 secondPressPos;
    private Vector2 currentSwipe;

    /// <summary>
    /// Off by default, so Update does nothing until a caller sets StartListen.
    /// </summary>
    bool startListen = false;

    public bool StartListen { set { startListen = value; } }

    public void SetListener(ISwipeActionListener item) {
        listener = item;
    }

    private void CheckPCInput() {
        if (Input.GetMouseButtonDown(0)) {
            firstPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        }
        if (Input.GetMouseButtonUp(0)) {
            secondPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            currentSwipe = new Vector2(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);

            // Normalizing keeps only the direction, so swipe length has no effect.
            currentSwipe.Normalize();

            SwipeCheckDirection();
        }
    }

    private void CheckMobileInput() {
        if (Input.touches.Length > 0) {
            Touch t = Input.GetTouch(0);

            if (t.phase == TouchPhase.Began) {
                firstPressPos = new Vector2(t.position.x, t.position.y);
            }
            if (t.phase == TouchPhase.Ended) {
                secondPressPos = new Vector2(t.position.x, t.position.y);

                currentSwipe = new Vector3(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);

                currentSwipe.Normalize();

                SwipeCheckDirection();
            }
        }
    }

    /// <summary>
    /// A direction counts when the other component of the unit vector lies strictly between -0.5
    /// and 0.5, within about 30 degrees of the axis; e.g. (0.9, 0.44) is a right swipe and (0.7,
    /// 0.7) matches none.
    /// </summary>
    private void SwipeCheckDirection() {
        if (currentSwipe.y > 0 && currentSwipe.x > -0.5f && currentSwipe.x < 0.5f) {
            //Up
        }
        if (currentSwipe.y < 0 && currentSwipe.x > -0.5f && currentSwipe.x < 0.5f) {
           //Down
        }
        if (currentSwipe.x < 0 && currentSwipe.y > -0.5f && currentSwipe.y < 0.5f) {
            listener.SwipeLeft();
        }
        if (currentSwipe.x > 0 && currentSwipe.y > -0.5f && currentSwipe.y < 0.5f) {
            listener.SwipeRight();
        }
    }

    private void Update() {
        if (!startListen) return;

        CheckMobileInput();
    }
}
