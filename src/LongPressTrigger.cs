/*
 * Shows a hint after a press held for MessageController.longPressSeconds. OnPointerDown starts the
 * timing, and Update adds frame time until the threshold is reached and then shows the hint once.
 * Releasing the pointer or leaving the element hides the hint and resets the state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LongPressTrigger : MonoBehaviour, IPointerUpHandler, IPointerExitHandler, IPointerDownHandler {
    [SerializeField]
    private string message;
    [SerializeField]
    private MessageController.WindowCornerAlign elemCorner;
    [SerializeField]
    private MessageController.WindowCornerAlign windowCorner;

    float pressedTime;
    bool isPressed;
    bool isMessageAppear;

    public void OnPointerDown(PointerEventData eventData) {
        // Resetting first means time left over from an earlier press never counts toward this one.
        ResetAll();
        isPressed = true;
    }

    public void OnPointerExit(PointerEventData eventData) {
        CloseMessage();
    }

    public void OnPointerUp(PointerEventData eventData) {
        CloseMessage();
    }

    private void ShowMessage() {
        isMessageAppear = true;
        MessageController.Instance.ShowLongPressHint(message, GetComponent<RectTransform>(), elemCorner, windowCorner);
    }

    private void CloseMessage() {
        MessageController.Instance.CloseLongPressHint();
        ResetAll();
    }

    private void ResetAll() {
        isPressed = false;
        isMessageAppear = false;
        pressedTime = 0;
    }

    private void Update() {
        // Once the hint is shown, timing stops, so the hint is requested only once per press; with
        // 0.7 s at 60 fps that happens around frame 42.
        if(isMessageAppear)
            return;
        if(isPressed)
            pressedTime += Time.deltaTime;
        if(pressedTime >= MessageController.longPressSeconds) {
            ShowMessage();
        }
    }
}
