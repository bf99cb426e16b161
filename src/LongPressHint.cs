/*
 * Floating hint text. ShowMessage activates it, sets the pivot from the chosen window corner,
 * moves it to the pressed element and then sets the message; CloseMessage hides it.
 */
using TMPro;
using UnityEngine;

public class LongPressHint : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI messageLabel;
    [SerializeField]
    private RectTransform thisTransform;
    [SerializeField]
    private Canvas targetCan;
    Vector2 halfVector = new Vector2(.5f, .5f);
    

    public void ShowMessage(string message, RectTransform elem, 
        MessageController.WindowCornerAlign elemCorner,
        MessageController.WindowCornerAlign windowCorner) {
        gameObject.SetActive(true);
        AlignCorners(elem, elemCorner, windowCorner);
        messageLabel.text = message;
    }

    private void AlignCorners(RectTransform elem,
        MessageController.WindowCornerAlign elemCorner, 
        MessageController.WindowCornerAlign windowCorner) {
        // The corner offset is halved and shifted by 0.5 into pivot space. TOP_LEFT (-1, 1) becomes
        // pivot (0, 1), and an unknown value gives the center (0.5, 0.5).
        Vector2 windowVector = GetOffsetVector(windowCorner) * 0.5f + halfVector;

        // The pivot is the point of the hint placed at the anchored position set below, so
        // TOP_LEFT puts the hint's top-left corner there.
        thisTransform.pivot = windowVector;

        Vector2 posForThis;
        // elem.position is treated as a screen point with no camera, which matches an overlay
        // canvas, and is converted into local coordinates of this object's rect.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            GetComponent<RectTransform>(), elem.position, null, out posForThis);
        thisTransform.anchoredPosition = posForThis;
    }

    /// <summary>
    /// Each corner maps to a unit sign vector: x is −1 for left and +1 for right, and y is +1 for
    /// top and −1 for bottom.
    /// </summary>
    private Vector2 GetOffsetVector(MessageController.WindowCornerAlign align) {
        switch(align) {
            case MessageController.WindowCornerAlign.TOP_LEFT:
                return new Vector2(-1, 1);
            case MessageController.WindowCornerAlign.TOP_RIGHT:
                return new Vector2(1, 1);
            case MessageController.WindowCornerAlign.BOT_LEFT:
                return new Vector2(-1, -1);
            case MessageController.WindowCornerAlign.BOT_RIGHT:
                return new Vector2(1, -1);
            default:
                return Vector2.zero;
        }
    }

    public void CloseMessage() {
        gameObject.SetActive(false);
    }
}
