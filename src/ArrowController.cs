/*
 * Shows an on-screen arrow pointing toward the first uncaptured city when that city is outside the
 * camera's padded view, and can pan the camera there. GetCityPos must be called to choose the
 * target; until then Update keeps the arrow hidden. The static flags isOpenedWindow and
 * isCapitalMap are set from outside and hide the arrow while either is true.
 */
using UnityEngine;
using DG.Tweening;

public class ArrowController : MonoBehaviour
{
    [SerializeField] Transform arrowTransform;
    [SerializeField] Camera gameCam;
    [SerializeField] Transform camPos;

    RectTransform arrowRect;
    Transform targetCity;
    float rectWidth;
    float rectHeight;
    Sequence tween;

    public static bool isOpenedWindow = false;
    public static bool isCapitalMap = false;
    
    /// <summary>
    /// Padded viewport bounds, x from -0.1 to 1.1 and y from -0.8 to 1.0, so the arrow appears only
    /// once the city is well off screen.
    /// </summary>
    Rect visibleCityBound = new Rect(-0.1f, -0.8f, 1.2f, 1.8f);

    bool arrowForceTurnOff;

    private void Start()
    {
        arrowRect = GetComponent<RectTransform>();
        arrowTransform = transform.GetChild(0).GetComponent<Transform>();
        rectWidth = arrowRect.rect.width / 2;
        rectHeight = arrowRect.rect.height / 2;
    }

    public void GetCityPos()
    {
        if (MapData.Instance.Get.IsIslandCaptured)
        {
            // Nothing shown here resets this flag, so the arrow stays hidden for this instance
            // from then on.
            arrowForceTurnOff = true;
            return;
        }

        targetCity = MapData.Instance.Get.GetMapCity(MapData.Instance.Get.GetFirstUncapturedID()).transform;
    }

    void Update()
    {
        if (arrowForceTurnOff || targetCity == null)
        {
            arrowTransform.gameObject.SetActiveSafe(false);
            return;
        }

        bool turnOff = isOpenedWindow || (isCapitalMap);
        Vector3 cityPos = gameCam.WorldToViewportPoint(targetCity.position);
        bool arrowActive = !visibleCityBound.Contains(cityPos);
        // The visibility test above has already used the unflipped position.
        cityPos *= Mathf.Sign(cityPos.z); //если объект позади камеры - его имнимально мировая позиция бесконечно далека

        arrowTransform.gameObject.SetActiveSafe(arrowActive && !turnOff);

        if (turnOff) return;

        if (arrowActive)
        {
            Vector3 newPos = new Vector3(Mathf.Clamp(cityPos.x, 0, 1), Mathf.Clamp(cityPos.y, 0, 1), 0);
            // Maps the clamped viewport value 0..1 to a local offset from minus half to plus half
            // of the rect; for example, x = 1 gives rectWidth.
            Vector2 tempVector = new Vector2(Mathf.Clamp(newPos.x * rectWidth * 2 - rectWidth, -rectWidth, rectWidth),
                Mathf.Clamp(newPos.y * rectHeight * 2 - rectHeight, -rectHeight, rectHeight));
            arrowTransform.localPosition = tempVector;

            arrowTransform.localRotation = ArrowAngle(tempVector);
        }

        if (Input.GetMouseButtonDown(0))    // убиваем анимацию перехода к текущей цели при нажатии
            tween.Kill();
    }

    Quaternion ArrowAngle(Vector3 pos)
    {
        Vector3 dir = pos - Vector3.zero;
        dir.Normalize();
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        // Atan2 measures from +x, and subtracting 90 degrees turns the object's local up axis
        // toward the edge point.
        return Quaternion.Euler(0, 0, angle - 90);
    }

    public void MoveToCurrnet() // по нажатию кнопки переход на текущую цель
    {
        // Moves the camera anchor over 3 seconds to the city's x and to 7 units short of its z; it
        // is stored so a click in Update can kill it.
        tween = DOTween.Sequence()
        .Append(camPos.transform.DOMoveX(targetCity.position.x, 3))
        .Join(camPos.transform.DOMoveZ(targetCity.position.z - 7, 3));
    }

}
