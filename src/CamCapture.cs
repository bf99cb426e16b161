/*
 * Static calls aim and toggle the one camera that Awake registers, so Awake must run before they
 * are used.
 */
using UnityEngine;

public class CamCapture : MonoBehaviour 
{
    static CamCapture THIS;
    [SerializeField]
    private Vector3 offset;
    Camera cam;

    private void Awake()
    {
        THIS = this;
        cam = GetComponent<Camera>();
    }

    public static void SetPos(Transform target)
    {
        Vector3 pos = target.localPosition + THIS.offset;
        // The target's y plus the offset's y becomes the camera's z, and the camera keeps its own
        // height.
        THIS.transform.localPosition = new Vector3(
            pos.x, THIS.transform.localPosition.y, pos.y);
        THIS.cam.enabled = true;
    }

    public static void Deact() { THIS.cam.enabled = false; }

}
