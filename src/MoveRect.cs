/*
 * Moves a UI rect every frame at constant speeds, using each direction enum's integer value as the
 * sign.
 */
using UnityEngine;

public class MoveRect : MonoBehaviour {
    private RectTransform thisRect;

    [Space(10)]
    public HorizontalDirections HorizontalDirection;
    public float HorizontalSpeed;

    [Space(10)]
    public VerticalDirections VerticalDirection;
    public float VerticalSpeed;

    [Space(10)]
    public float Speed;

    private void OnEnable() {
        if(thisRect == null)
            thisRect = GetComponent<RectTransform>();
    }

    private void Update() {
        int verticalSign = (int)VerticalDirection;
        int horizontalSign = (int)HorizontalDirection;

        Vector2 anchorPos = thisRect.anchoredPosition;
        // The step per frame is sign × deltaTime × speed, so ToBottom (−1) at VerticalSpeed 50
        // with a 0.02 s frame lowers y by 1.
        anchorPos.y += verticalSign * Time.deltaTime * VerticalSpeed;
        anchorPos.x += horizontalSign * Time.deltaTime * HorizontalSpeed;
        thisRect.anchoredPosition = anchorPos;
    }

    public enum VerticalDirections {
        None = 0,
        ToTop = 1,
        ToBottom = -1
    }

    public enum HorizontalDirections {
        None = 0,
        ToLeft = 1,
        ToRight = -1
    }
}
