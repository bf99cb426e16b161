/*
 * Shifts this object's x against the camera's x change, scaled by parallaxSpeed, on each
 * UpdateParallax call.
 */
using UnityEngine;

public class ParallaxObject : MonoBehaviour
{
    [SerializeField]
    private float parallaxSpeed;

    private Transform cachedTransform;
    /// <summary>
    /// Zero at start, so a first call with camera x 10 shifts the object by -10 times
    /// parallaxSpeed.
    /// </summary>
    private float cachedCamX;
    private float lastPosX;

    private void Awake()
    {
        cachedTransform = transform;
    }

    public void UpdateParallax(float targetCamX)
    {
        if (!gameObject.activeInHierarchy) return;

        if (targetCamX != cachedCamX)
        {
            float posX = cachedTransform.position.x + ((cachedCamX - targetCamX) * parallaxSpeed);
            // A result equal to lastPosX in magnitude, like -3 after 3, becomes 3.
            if (Mathf.Abs(posX) == Mathf.Abs(lastPosX))
            {
                posX = lastPosX;
            }
            cachedTransform.position = new Vector2(posX, cachedTransform.position.y);
            lastPosX = posX;
            cachedCamX = targetCamX;
        }
    }
}
