/*
 * Drives the map cameras. It switches between a global camera and a capital camera, and turns
 * touch gestures into panning, pinch zoom, tap clicks and a double-tap action. Every gesture
 * handler registered in Start acts on activeCam, which Awake sets through SwitchLocation. Each
 * CamToMove holds its own rigidbody, bounds and pan speed. Pans set the rigidbody's velocity, and
 * Update clamps the active camera back inside its bounds each frame, zeroing the velocity on the
 * axis that left them.
 */
using UnityEngine;
using TMPro;
using DigitalRubyShared;

public class CamerasController : MonoBehaviour 
{
    /// <summary>
    /// Set in Awake; IsCapital reads the active camera through it.
    /// </summary>
    public static CamerasController Instance = null;
    public CamToMove globalCam, capitalCam;
    [SerializeField]
    private float minZoom;
    [SerializeField]
    private float maxZoom;
    [SerializeField]
    private float zoomSpeed;
    [SerializeField]
    private float zoomAmount;
    [SerializeField]
    TextMeshProUGUI capitalButtonText;
    CamToMove activeCam;
    ScaleGestureRecognizer scaleGesture;
    PanGestureRecognizer panGesture;
    TapGestureRecognizer tapGesture;
    TapGestureRecognizer doubleTapGesture;

    /// <summary>
    /// One camera, its rigidbody for panning, the objects shown only while it is active, and the
    /// rectangle it must stay in. For a 3D camera the y bounds limit z.
    /// </summary>
    [System.Serializable]
    public class CamToMove
    {
        public Rigidbody camRigidbody;
        public GameObject[] camActiveObjs;
        public Camera camera;

        [SerializeField]
        private float xMin;
        [SerializeField]
        private float xMax;
        [SerializeField]
        private float yMin;
        [SerializeField]
        private float yMax;
        [SerializeField]
        private bool is2DCam;
        [SerializeField]
        private float camMoveSpeed = -0.02f;

        /// <summary>
        /// Write-only; Scale_Updated retunes it after each zoom step.
        /// </summary>
        public float CamMoveSpeed { set { camMoveSpeed = value;} }

        public void SetBounds(float xMin, float xMax, float yMin, float yMax)
        {
            this.xMin = xMin;
            this.xMax = xMax;
            this.yMin = yMin;
            this.yMax = yMax;
        }

        public void ChangeActive(bool isActive)
        {
            for (int i = 0; i < camActiveObjs.Length; i++)
                camActiveObjs[i].SetActive(isActive);
        }

        public void MoveCam(PanGestureRecognizer panGesture)
        {
            // A 2D camera pans in x/y and holds its z; a 3D camera pans in x/z at fixed height. The
            // speed is negative, so the view follows the finger against the swipe.
            float valueY = is2DCam ? panGesture.VelocityY * camMoveSpeed : 0;
            float valueZ = is2DCam ? 0 : panGesture.VelocityY * camMoveSpeed;
            camRigidbody.velocity = new Vector3(panGesture.VelocityX * camMoveSpeed, valueY, valueZ);
        }

        public void UpdateBounds()
        {
            // While the velocity equals MainStorage.zero the position is not checked, so a camera
            // at rest outside its bounds stays where it is.
            if (camRigidbody.velocity == MainStorage.zero)
                return;
            
            Vector3 pos = camRigidbody.transform.localPosition;
            // posY is the axis that the y bounds apply to: y for a 2D camera and z for a 3D
            // camera.
            float posY = is2DCam ? pos.y : pos.z;
            bool xViolation = pos.x > xMax || pos.x < xMin;
            bool yViolation = posY > yMax || posY < yMin;
            // When clamped, a 2D camera is always put back at z = -2.
            float _z = is2DCam ? -2 : pos.z;

            if (xViolation)
            {
                camRigidbody.transform.localPosition = new Vector3(Mathf.Clamp(pos.x, xMin, xMax), pos.y, _z);
                // Only the x velocity is cleared, so the pan axis that is still in bounds keeps
                // moving.
                camRigidbody.velocity = new Vector3(0, is2DCam ? camRigidbody.velocity.y: 0, is2DCam ? 0: camRigidbody.velocity.z);
            }

            if (yViolation)
            {
                // A 3D camera with yMin 0 and yMax 50 at z 55 goes back to z 50. The reset below
                // keeps only the x velocity for both camera kinds.
                float _posyCam = is2DCam ? Mathf.Clamp(pos.y, yMin, yMax) : pos.y;
                float _posz = is2DCam ?  _z : Mathf.Clamp(pos.z, yMin, yMax);
                camRigidbody.transform.localPosition = new Vector3(pos.x,_posyCam,_posz);
                camRigidbody.velocity = new Vector3(camRigidbody.velocity.x, 0, 0);
            }
        }
    }

    public static bool IsCapital
    {
        // True when the capital camera is the active one.
        get { return Instance.activeCam == Instance.capitalCam; }
    }

    public void SwitchLocation()
    {
        // isCapital is the state before the swap. ArrowController gets the new state, and the
        // label names the location being left, which a second press returns to.
        bool isCapital = activeCam == capitalCam;
        ArrowController.isCapitalMap = !isCapital;
        capitalButtonText.text = LocalizationController.Instance.GetText(isCapital ? "Label_Capital" : "Label_Global");
        activeCam = isCapital ? globalCam : capitalCam;
        globalCam.ChangeActive(isCapital);
        capitalCam.ChangeActive(!isCapital);
    }

    public void SwitchLocation(bool isToCapital)
    {
        // activeCam is set to the opposite camera so that the toggle below lands on the requested
        // one: true ends on capitalCam and false ends on globalCam.
        activeCam = isToCapital ? globalCam : capitalCam;
        SwitchLocation();
    }

    public void SetMapBounds(Rect bounds)
    {
        // The Rect's fields are used as plain limits: x and width become xMin and xMax, and height
        // minus 20 and y become yMin and yMax. For example, Rect(0, 100, 200, 50) gives x 0..200
        // and y 30..100.
        globalCam.SetBounds(bounds.x, bounds.width, bounds.height - 20, bounds.y);
    }

    public void SetCamToCity()
    {
        // Centres the global camera on the first uncaptured city. It keeps the camera height and
        // sits 10 units behind the city on z.
        Transform city = MapData.Instance.Get.GetMapCity(MapData.Instance.Get.GetFirstUncapturedID()).transform;
        globalCam.camera.transform.position = new Vector3(city.position.x, 
            globalCam.camera.transform.position.y, city.position.z - 10f);
    }

    private void Awake()
    {
        Instance = this;
        // Starting on capitalCam makes the toggle land on the global camera and also sets the
        // label and the visible objects to match.
        activeCam = capitalCam;
        SwitchLocation();
    }

    void Start()
    {
        doubleTapGesture = new TapGestureRecognizer();
        doubleTapGesture.NumberOfTapsRequired = 2;
        doubleTapGesture.Updated += DoubleTapGesture_Updated;
        FingersScript.Instance.AddGesture(doubleTapGesture);

        tapGesture = new TapGestureRecognizer();
        tapGesture.Updated += TapGesture_Updated;
        // A single tap waits for the double tap to fail, so a double tap does not also click an
        // object.
        tapGesture.RequireGestureRecognizerToFail = doubleTapGesture;
        FingersScript.Instance.AddGesture(tapGesture);

        panGesture = new PanGestureRecognizer();
        panGesture.Updated += PanGesture_Updated;
        FingersScript.Instance.AddGesture(panGesture);

        scaleGesture = new ScaleGestureRecognizer();
        scaleGesture.Updated += Scale_Updated;
        FingersScript.Instance.AddGesture(scaleGesture);
    }

    private void PanGesture_Updated(GestureRecognizer gesture, System.Collections.Generic.ICollection<GestureTouch> touches)
    {
        // Ended is included so that the last pan velocity is also applied on release.
        if (panGesture.State == GestureRecognizerState.Executing ||
            panGesture.State == GestureRecognizerState.Ended)
        {
            activeCam.MoveCam(panGesture);
        }
    }

    private void Scale_Updated(GestureRecognizer gesture, System.Collections.Generic.ICollection<GestureTouch> touches)
    {
        // Zoom applies only to the global camera, only while the pinch is executing, and not when
        // the scale has not changed.
        if (activeCam == capitalCam || scaleGesture.State != GestureRecognizerState.Executing || 
            scaleGesture.ScaleMultiplier == 1.0f)
            return;

        // Pinching out gives a multiplier above 1, so zoomDelta is negative and the camera moves down;
        // for example, 1.1 with zoomAmount 50 lowers the target by 5.
        float zoomDelta = 1.0f - scaleGesture.ScaleMultiplier;
        float totalv = maxZoom - minZoom;
        // The target height is the current y plus the delta. It is clamped to minZoom..maxZoom and
        // approached by at most Time.deltaTime * zoomSpeed per update.
        float calculatedPos = zoomDelta * zoomAmount + activeCam.camRigidbody.transform.localPosition.y;
        activeCam.camRigidbody.transform.localPosition = Vector3.MoveTowards(activeCam.camRigidbody.transform.localPosition,
            new Vector3(activeCam.camRigidbody.transform.localPosition.x, Mathf.Clamp(calculatedPos, minZoom, maxZoom),
            activeCam.camRigidbody.transform.localPosition.z), Time.deltaTime * zoomSpeed);

        // Pan speed goes from -0.035 at the highest view to -0.02 at the lowest, by how far the
        // target height lies below maxZoom as a 0-1 share of the zoom range.
        activeCam.CamMoveSpeed = Mathf.Lerp(-0.035f, -0.02f, Mathf.SmoothStep(
            0f, 1f, (maxZoom - calculatedPos) / totalv));
    }

    void TapGesture_Updated(GestureRecognizer gesture, System.Collections.Generic.ICollection<GestureTouch> touches)
    {
        if (tapGesture.State != GestureRecognizerState.Ended)
            return;

        // Casts a ray from the tap point through the active camera. The first collider it hits
        // gets Pressed if it carries an IObjectClick.
        Ray ray = activeCam.camera.ScreenPointToRay(new Vector3(tapGesture.FocusX, tapGesture.FocusY, 0));
        RaycastHit hit;

        if(Physics.Raycast(ray, out hit))
        {
            IObjectClick click = hit.transform.GetComponent<IObjectClick>();
            if (click != null)
            {
                click.Pressed();
            }
        }
    }

    void DoubleTapGesture_Updated(GestureRecognizer gesture, System.Collections.Generic.ICollection<GestureTouch> touches)
    {
        if (doubleTapGesture.State != GestureRecognizerState.Ended)
            return;

        // A double tap only calls UIController's ChangeFPSState.
        UIController.Instance.Get.ChangeFPSState();
    }

    private void Update()
    {
        // Only the active camera is clamped; the inactive one is left as it is.
        activeCam.UpdateBounds();
    }
}
