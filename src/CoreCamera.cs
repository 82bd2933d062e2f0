/*
 * Drives the main orthographic camera's zoom and pan. While no modal window is open, Update reads
 * drags into resultPositionForCamera and pinch or scroll input into MoveCameraDown or
 * MoveCameraUp. It then eases the camera's size toward orthographicTarget and its position toward
 * resultPositionForCamera. On classic level types zooming toggles isDown between a close view at
 * the pointer's hit point and the full view, and isBlock holds off further zoom input for 0.3 s.
 * Other level types pass the zoom state to HideInterface. Awake sets cam, which Init needs to
 * derive the zoom range.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;
using static GameManagersScript;
using static UnityEngine.RectTransform;

public class CoreCamera : MonoBehaviour {

    public Transform cellPanelContainer;
    public float currentSize;
    public float originSize;

    private Camera cam;
    private CellGeneration CG;
    private RaycastHit hit;

    /// <summary>
    /// Orthographic size range set by Init: max is the size at that time and min is that size
    /// divided by 1.7; e.g. size 10 gives min about 5.88.
    /// </summary>
    public float min;
    public float max;

    private bool isActive;
    private bool bfirstTouch;

    /// <summary>
    /// True while zoomed in (target size min); drag panning runs only in this state.
    /// </summary>
    public bool isDown;
    private bool MoveSize;

    public float panelShift = 0.45f;
    private bool isBlock;

    public GameObject cameraTarget;

    private MouseInputController MIC;

    public float speedChangeSizePanel;

    private Vector3 targetPosition = new Vector3();
    private Vector2[] firstTouch = new Vector2[2];
    public GameObject[] backgroundBorders = new GameObject[2];

    private Vector3[] backgroundBordersOriginPositions = new Vector3[2];

    public int Camera_xMin = -10; // назначаем минимальные и максимальные значения осей камеры
    public int Camera_xMax = 10;
    public int Camera_yMin = -10;
    public int Camera_yMax = 10;

    private float MouseSensitivity = 0.5f;

    private bool checkX;
    private bool checkIsMove;

    private Vector3 firstPressPos = new Vector3();

    public Vector3 originScale = new Vector3();
    public Vector3 dinamicScale = new Vector3();

    public float speedChangeSizeCamera = 5;

    private float orthographicTarget;

    public Vector3 panelScaleSize;
    private Vector3 defauldPos;
    public bool panelIsActive;

    public GameObject panelBackground;

    private Vector2 savePositionCellPanel = new Vector2();
    private Vector2 savePositionCamera = new Vector2();
    private Vector2 saveScale = new Vector2();
    private Vector2 savePosition = new Vector2();

    /// <summary>
    /// World units per screen pixel of drag. Init multiplies it by 1920 / screen width, so on a
    /// 960-pixel-wide screen 0.012 becomes 0.024.
    /// </summary>
    public float moveSpeedKoef = 0.012f;

    public Vector3 resultPositionForPanel = new Vector3();
    public Vector3 resultPositionForCamera = new Vector3();
    public float screenRange = 10.0f;
    public float screenRangeMin = 10.0f;
    public float screenRangeMax = 20.0f;

    public float screenKoefMin = 1.6f;
    public float screenKoefMax = 1.68f;

    /// <summary>
    /// Set by a zoom toggle so the same gesture does not pan. It is cleared on the next mouse
    /// press, or once no touches remain.
    /// </summary>
    public bool blockZoom;

    public bool TutorZoom = true;

    private HideInterface HI;

    private void Awake() {
        MIC = FindObjectOfType<MouseInputController>();
        cam = Camera.main.GetComponent<Camera>();
        originSize = currentSize = cam.orthographicSize;
        CG = FindObjectOfType<CellGeneration>();
        HI = FindObjectOfType<HideInterface>();
    }

    public void Init() {
        // The size at the moment Init runs becomes the zoomed-out size.
        min = cam.orthographicSize / 1.7f;
        max = cam.orthographicSize;
        orthographicTarget = max;

        moveSpeedKoef *= 1920.0f / Screen.currentResolution.width;

        backgroundBordersOriginPositions[0] = backgroundBorders[0].transform.position;
        backgroundBordersOriginPositions[1] = backgroundBorders[1].transform.position;
    }

    private void Update() {

        // Per frame: panning input, then zoom input (only after start, when not blocked, outside
        // the tutorial and with Settings.zoomIsLooking), then easing of size and position.
        if (!ModalWindowsManager.isModalWindowActive) {

            if (HI.status == false && !HI.blockCoreCamera) {
                MouseMove();
            }

            if (CG.StartGame) {
                if (!isBlock && !GameManagersScript.EnableTutorial) {
                    if (Settings.zoomIsLooking) {
                        MouseInput();
                    }
                }
            }

            if (HI.status == false && !HI.blockCoreCamera) {
                ChangeSizeCamera();
                CameraMove();
            }

            // Keeps the zoom hint effect at the camera's xy every frame.
            if (CG.zoomOut != null) {
                CG.zoomOut.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0);
            }
        }
    }

    private void MouseMove() {

        if (isDown) {

            // A press with MIC.pTarget null records its start point. A raycast then decides
            // whether it began left of the cell panel's left edge (panel x minus half its local x
            // scale), and only such presses may pan. If the ray hits nothing, checkX keeps its
            // previous value.
            if (Input.GetMouseButtonDown(0) && MIC.pTarget == null) {
                firstPressPos = Input.mousePosition;
                blockZoom = false;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit)) {
                    if (hit.point.x > CG.CellPanel.transform.position.x - CG.CellPanel.transform.localScale.x / 2) {
                        checkX = false;
                    }
                    else {
                        checkX = true;
                    }
                }
            }

            if (Input.GetMouseButton(0) && MIC.pTarget == null && MIC.target == null && MIC.sTarget == null && checkX && !blockZoom) {
                // Adds only the drag since the last frame, clamps x and y to the Camera_ bounds,
                // and forces z to -10. Moving firstPressPos to the pointer keeps the next frame
                // from adding this delta again.
                resultPositionForCamera += TransformSwipeToCameraPos(firstPressPos, Input.mousePosition);
                resultPositionForCamera = new Vector3(Mathf.Clamp(resultPositionForCamera.x, Camera_xMin, Camera_xMax),
                                                      Mathf.Clamp(resultPositionForCamera.y, Camera_yMin, Camera_yMax),
                                                      -10);
                firstPressPos = Input.mousePosition;
            }
        }

        if (Input.touchCount == 0 && blockZoom) {
            blockZoom = false;
        }
    }

    private Vector3 TransformSwipeToCameraPos(Vector2 firstVector, Vector2 secondVector) {
        // Drag is inverted: moving the pointer 100 pixels right with koef 0.012 moves the target
        // 1.2 units left. The returned z is overwritten by the caller.
        Vector2 result = (firstVector - secondVector) * moveSpeedKoef;
        return new Vector3(result.x, result.y, -10);
    }

    private void MouseInput() {
        // Pinch compares finger distance now against last frame. Spreading by more than 10 pixels
        // zooms in (MoveCameraDown), and closing by more than 10 zooms out. On the scroll wheel,
        // back zooms out and forward zooms in.
        if (Input.touchCount == 2) {

            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            if (deltaMagnitudeDiff < -10) {
                MoveCameraDown();
            }
            else if (deltaMagnitudeDiff > 10) {
                MoveCameraUp();
            }
        }
        else if (Input.GetAxis("Mouse ScrollWheel") < 0) {
            MoveCameraUp();
        }
        else if (Input.GetAxis("Mouse ScrollWheel") > 0) {
            MoveCameraDown();
        }
    }

    private void ChangeSizeCamera() {
        // Lerp by speedChangeSizeCamera*deltaTime closes that share of the gap each frame (about
        // 0.08 at 60 fps with 5), easing toward the target.
        if (Utils.RoundFloat(cam.orthographicSize, 2) != orthographicTarget) {
            cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, orthographicTarget, speedChangeSizeCamera * Time.deltaTime);
        }
    }

    private void ChangeSizePanel() {

        if (Utils.RoundFloat(CG.CellPanel.transform.localScale.x, 2) != panelScaleSize.x) {
            if (Utils.RoundFloat(CG.CellPanel.transform.localScale.y, 2) != panelScaleSize.y) {
                CG.CellPanel.transform.localScale = Vector3.MoveTowards(CG.CellPanel.transform.localScale, panelScaleSize,
                                                                        speedChangeSizePanel * Time.deltaTime);
                CG.globalCellSizeY = CG.CellPanelList[0].transform.lossyScale.y;
                CG.distancebetween = CG.CellPanelList[0].transform.lossyScale.y / 2 + 0.2f;
            }
        }
    }

    private void CameraMove() {

        // Step is 10 × remaining xy distance × deltaTime, roughly a sixth of the gap per frame at
        // 60 fps, slowing as it nears. Movement stops within 0.1 units.
        if (Vector3.Distance(Camera.main.transform.position, resultPositionForCamera) > 0.1f) {
            Camera.main.transform.position = Vector3.MoveTowards(Camera.main.transform.position,
                                                                 resultPositionForCamera,
                                                                 10 * Vector2.Distance(Camera.main.transform.position, resultPositionForCamera) * Time.deltaTime);
        }
    }

    private void PanelMove() {

        screenRangeMin = screenKoefMin * Screen.currentResolution.width / 1920.0f;
        screenRangeMax = screenKoefMax * Screen.currentResolution.width / 1920.0f;

        if (isDown) {
            screenRange = Mathf.Lerp(screenRange, screenRangeMax, 10 * Time.deltaTime);
        }
        else {
            screenRange = Mathf.Lerp(screenRange, screenRangeMin, 10 * Time.deltaTime);
        }

        Vector3 result = Vector3.zero;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(Screen.currentResolution.width / screenRange, 0, -10)), out hit)) {
            result = new Vector3(hit.point.x, CG.CellPanel.transform.position.y, CG.CellPanel.transform.position.z);
        }

        if (panelIsActive) {
            CG.CellPanel.transform.position = Vector2.MoveTowards(CG.CellPanel.transform.position, result,
                                                               10 + Vector2.Distance(CG.CellPanel.transform.position, result) * Time.deltaTime);
        }
        panelBackground.transform.position = new Vector3(CG.CellPanel.transform.position.x, Camera.main.transform.position.y, CG.CellPanel.transform.position.z);
    }

    /// <summary>
    /// Zooms out after removing any zoom hint effects. On classic levels, when zoomed in, it
    /// re-targets the camera to CG's position and max size and blocks zoom input for 0.3 s. On
    /// other levels it sets HideInterface's zoom status to false unless MIC.isWin.
    /// </summary>
    public void MoveCameraUp() {
        if (CG.zoomOut != null) {
            Destroy(CG.zoomOut);
            if (CG.zoomIn != null) {
                Destroy(CG.zoomIn);
            }
            TutorZoom = true;
        }

        if (isDown) {
            if (ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC || ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC_WITHOUT_ROTATE) {
                resultPositionForCamera = new Vector3(CG.transform.position.x, CG.transform.position.y, -10);

                orthographicTarget = max;
                blockZoom = true;
                isDown = false;
                isActive = true;
                isBlock = true;
                checkIsMove = false;

                StartCoroutine(IEBlock(0.3f));
            }
        }

        // Status high
        if (ServerInteractionScript.CurrentLevel.Type != LevelType.CLASSIC && ServerInteractionScript.CurrentLevel.Type != LevelType.CLASSIC_WITHOUT_ROTATE) {
            if (!MIC.isWin) {
                HideInterface HI = FindObjectOfType<HideInterface>();

                if (HI != null) {
                    HI.SetZoomStatus(false);
                }
            }
        }
    }

    /// <summary>
    /// Zooms in. If the zoom-in hint exists, both hints are removed and the zoom-out hint is
    /// spawned a second later. On classic levels the ray under the pointer must hit something; its
    /// point, clamped to the Camera_ bounds, becomes the camera target. With no hit, nothing
    /// changes there.
    /// </summary>
    public void MoveCameraDown() {
        if (CG.zoomIn != null) {
            Destroy(CG.zoomIn);
            if (CG.zoomOut != null) {
                Destroy(CG.zoomOut);
            }
            StartCoroutine(UseZoomOutAnimation(1));
            TutorZoom = true;
        }

        if (!isDown) {
            if (ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC || ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC_WITHOUT_ROTATE) {
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit)) {
                    resultPositionForCamera = new Vector3(Mathf.Clamp(hit.point.x, Camera_xMin, Camera_xMax),
                                                          Mathf.Clamp(hit.point.y, Camera_yMin, Camera_yMax), -10);

                    orthographicTarget = min;
                    blockZoom = true;
                    isDown = true;
                    isActive = true;
                    isBlock = true;
                    checkIsMove = false;

                    StartCoroutine(IEBlock(0.3f));
                }
            }
        }

        // Status low
        if (ServerInteractionScript.CurrentLevel.Type != LevelType.CLASSIC && ServerInteractionScript.CurrentLevel.Type != LevelType.CLASSIC_WITHOUT_ROTATE) {
            HideInterface HI = FindObjectOfType<HideInterface>();

            if (HI != null) {
                HI.SetZoomStatus(true);
            }
        }
    }

    /// <summary>
    /// Clears isBlock after ping seconds of scaled time, re-enabling zoom input in Update.
    /// </summary>
    IEnumerator IEBlock(float ping) {
        yield return new WaitForSeconds(ping);
        isBlock = false;
    }

    /// <summary>
    /// Spawns the zoom-out hint at 1.5× scale at the camera's xy on the modalUI sorting layer;
    /// Update then keeps it following the camera.
    /// </summary>
    IEnumerator UseZoomOutAnimation(float ping) {
        yield return new WaitForSeconds(ping);
        CG.zoomOut = Instantiate(Resources.Load("Prefabs/Effects/zoomOutAnimation"), Vector3.zero, Quaternion.identity) as GameObject;
        CG.zoomOut.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        CG.zoomOut.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0);
        CG.zoomOut.GetComponent<SpriteRenderer>().sortingLayerName = "modalUI";
    }
}
