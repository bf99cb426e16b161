/*
 * Lets a UI element be dragged, then snaps it back. Drag start saves its anchored position and
 * halves the CanvasGroup alpha. Each drag event converts the pointer's screen point into a local
 * point of canvasRect using Camera.main. Update eases the element toward that point while
 * dragging, and drag end restores the saved position and full alpha.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class DragTesting : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
    public RectTransform canvasRect;

    private RectTransform curTransform;
    private Vector2 startPos;
    private Vector2 curDragPos;
    private bool isDargStarted;
    private CanvasGroup cg;
    private Vector2 cachePos = Vector2.zero;

    private void Start () {
        curTransform = GetComponent<RectTransform> ();
        cg = GetComponent<CanvasGroup> ();
    }

    void IBeginDragHandler.OnBeginDrag (PointerEventData eventData) {
        isDargStarted = true;
        startPos = curTransform.anchoredPosition;
        cg.alpha = 0.5f;
    }

    void IDragHandler.OnDrag (PointerEventData eventData) {
        curDragPos = UpdateCachePos (eventData.position);
    }

    void IEndDragHandler.OnEndDrag (PointerEventData eventData) {
        isDargStarted = false;
        curTransform.anchoredPosition = startPos;
        cg.alpha = 1;
    }

    private Vector2 UpdateCachePos (Vector3 touchPos) {
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle (canvasRect, touchPos, Camera.main, out pos);
        cachePos.x = pos.x;
        cachePos.y = pos.y;
        return cachePos;
    }

    private void Update () {
        if (!isDargStarted)
            return;

        // Lerp clamps t to 1, so at frame times of 20 ms or more the element jumps straight to the
        // target.
        curTransform.anchoredPosition = Vector2.Lerp (curTransform.anchoredPosition, curDragPos, Time.deltaTime * 50);
    }
}
