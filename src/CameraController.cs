/*
 * Drives the world map's orthographic camera. Each frame it turns touch or scroll input into a
 * target position and a target zoom, then eases the real camera toward both. Pinch and scroll
 * change currentTargetZoom. One-finger drags shift currentTargetCameraPosition through a
 * screen-to-world conversion that grows with zoom. Short presses become taps that raycast for a
 * city and pass it to the travel manager. Targets are clamped to bounds given through
 * SetMapBounds, and isCameraMove stays raised while easing runs; LatePlayWaveAnimation waits on
 * that flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using static WorldMapManager;

public class CameraController : MonoBehaviour
{
    public SpriteRenderer strite;

    /// <summary>
    /// Raised while the camera is still easing toward its target; LatePlayWaveAnimation waits for
    /// it to drop before the player waves.
    /// </summary>
    public bool isCameraMove = false;

    [Header("Refs")] public Transform player;
    public Camera gameCamera;
    public SpriteRenderer worldMapLeftUp;
    public SpriteRenderer worldMapRightDown;
    public Transform cameraEffectsObject;
    public TravelManagerScript travelManager;

    [Header("Stats")] [SerializeField] private float zoomSpeed = 3f;
    private const float DEFAULT_ZOOM = 3.7f;
    /// <summary>
    /// Target-zoom units per pixel of pinch change; scroll input is first multiplied by 200 before
    /// this factor.
    /// </summary>
    private float zoomCoef = 0.025f;

    private float moveSpeed = 2f;
    /// <summary>
    /// Easing speed used while a finger or mouse button drags, so the view keeps up; moveSpeed goes
    /// back to defaultMoveSpeed on release.
    /// </summary>
    private float moveSpeedRealTime = 5f;
    private float moveSpeedCoef = 0.12f;

    /// <summary>
    /// World units per screen pixel, recomputed in SetScreenKoef as 160 over the display width.
    /// </summary>
    private float screenScaleCoef = 0.01f;

    private float maxZoom = 15f;
    private float minSwipeDistance = 10f;
    /// <summary>
    /// Atlas detail level picked by CalculateTextureLevel: 0 up to orthographic size level1, 1
    /// above it, 2 above level2.
    /// </summary>
    public int textureLevelToLoad = 0;
    private float level1 = 6f;
    private float level2 = 17f;

    [Space] public Vector2 currentTargetCameraPosition;
    public float currentTargetZoom;

    private float defaultMoveSpeed;

    /// <summary>
    /// Effects-object scale per unit of orthographic size, captured in Awake so the effects stay
    /// proportional to zoom.
    /// </summary>
    private float cameraEffectsScaleCoef;

    /// <summary>
    /// View bounds in world units, written by SetMapBounds and read by ClampScreenCoordinates.
    /// </summary>
    private float minX;
    private float maxX;
    private float minY;
    private float maxY;

    public float width = 160f;
    public float height = 80f;

    /// <summary>
    /// When raised, the next swipe-tracking frame skips dragging and only lowers it again, so the
    /// first tracked frame after a modal window or blocked input is dropped.
    /// </summary>
    public bool stopSwitchTracking = false;
    /// <summary>
    /// While raised, Update copies the player position into the target each frame; any drag lowers
    /// it.
    /// </summary>
    public bool isCameraFollow;
    private MapGenerator map;

    /// <summary>
    /// isPitchSpreadTracked covers frames with exactly two touches; isAfterPitchSpreadTracked marks
    /// the single finger left after a pinch, so that finger neither jumps the view nor taps.
    /// </summary>
    private bool isPitchSpreadTracked = false;
    private bool isAfterPitchSpreadTracked = false;

    public Vector3 cityDefaultScale;
    public Vector2 firstPressPos;
    public Vector2 currentPressPosStart;
    public Vector2 currentPressPosEnd;
    public Vector2 secondPressPos;

    /// <summary>
    /// Set when a touch begins over a UI element; Tap ignores the touch while it is set.
    /// </summary>
    private bool isUIObjectBlock = false;
    private bool isTapCooldown = false;

    private void Awake()
    {
        // Every modal close raises stopSwitchTracking; OnDestroy removes the subscription.
        EventManager.onModalWindowClose.Subscribe(OnWindowClose);

        currentTargetCameraPosition = gameCamera.transform.position;
        defaultMoveSpeed = moveSpeed;

        // Must run before SetCameraOnPlayer, which scales the effects object by the coefficient
        // computed here.
        SetScreenKoef();

        SetCameraOnPlayer(true);
    }

    private void OnDestroy()
    {
        EventManager.onModalWindowClose.UnSubscribe(OnWindowClose);
    }

    private void Start()
    {
        if (!GameManagersScript.EnableTutorial)
        {
            SetCameraOnPlayer(true);
            StartCoroutine(LatePlayWaveAnimation());
        }
    }

    private void Update()
    {
        if (isCameraFollow)
        {
            currentTargetCameraPosition = player.position;
        }

        // Input is tracked only when no modal window is open and control is unblocked; otherwise
        // stopSwitchTracking is raised, so the first tracked frame afterwards is dropped.
        if (!ModalWindowsManager.isModalWindowActive && !GameManagersScript.BlockControl)
        {
            if (!GameManagersScript.BlockWorldTap)
            {
                // Pinch runs first so it can set isPitchSpreadTracked for this frame before the
                // drag check reads it.
                PitchSpreadTrack();

                // если два пальца двигаются по экрану, не двигаем проекцию
                if (!isPitchSpreadTracked)
                {
                    SwipeTrackTouch();
                }
            }
            else
            {
                stopSwitchTracking = true;
            }
        }
        else
        {
            stopSwitchTracking = true;
        }

        // With camera control blocked, a touch release still taps unless the touch began over UI;
        // a release within a second of the tap fired by SwipeTrackTouch's blocked branch only logs
        // the cooldown.
        if (GameManagersScript.BlockCameraControl)
        {
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                    {
                        isUIObjectBlock = true;
                    }
                }
            }

            bool isTouched = Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended;
            if (isTouched)
            {
                Tap();
                isUIObjectBlock = false;
            }
        }

        // Zoom and then MoveTo ease toward the targets; MoveTo writes isCameraMove last, so its
        // arrival test decides the flag each frame.
        Zoom();
        MoveTo();
    }

    /// <summary>
    /// Передвигает камеру к Игроку. Оперативно или с анимацией
    /// </summary>
    public void SetCameraOnPlayer(bool momental)
    {
        // Snaps position and zoom, then does at once what easing would spread over frames: scales
        // the effects, picks the texture level and asks the scene's MapGenerator to load chunks
        // around the camera.
        if (momental)
        {
            gameCamera.transform.position = currentTargetCameraPosition = player.position;
            gameCamera.orthographicSize = currentTargetZoom = DEFAULT_ZOOM;

            cameraEffectsObject.localScale = new Vector3(
                gameCamera.orthographicSize * cameraEffectsScaleCoef,
                gameCamera.orthographicSize * cameraEffectsScaleCoef,
                cameraEffectsObject.localScale.z);

            CalculateTextureLevel();
            CalculateCameraRadius();
            FindObjectOfType<MapGenerator>().LoadChunkOnCamera();
            isCameraMove = false;
        }
        else
        {
            // The animated path only sets targets; Update eases toward them, and the wave plays
            // once isCameraMove drops.
            isCameraMove = true;
            currentTargetCameraPosition = player.position;
            currentTargetZoom = DEFAULT_ZOOM;

            StartCoroutine(LatePlayWaveAnimation());
        }
    }

    /// <summary>
    /// Maps zoom to a chunk radius of 3 plus up to 5 more, rounded up: size 3.7 gives 3, size 9.35
    /// gives ceil(2.5)+3 = 6, and size 15 gives 8.
    /// </summary>
    public int CalculateCameraRadius()
    {
        float zoomInterval = maxZoom - DEFAULT_ZOOM;
        float currentZoom = gameCamera.orthographicSize - DEFAULT_ZOOM;

        float zoomRatio = currentZoom / zoomInterval;

        int chunksToSpawn = 5;

        float additionalChunks = chunksToSpawn * zoomRatio;
        int chunsToEnsure = Mathf.CeilToInt(additionalChunks);
        chunsToEnsure += 3;
        return chunsToEnsure;
    }

    public void SetCameraOnPoint(Vector2 position, float scale = DEFAULT_ZOOM)
    {
        isCameraMove = true;
        currentTargetCameraPosition = position;
        // The requested zoom is clamped to the same 3.7 to 15 range that pinch and scroll use.
        currentTargetZoom = Mathf.Clamp(scale, DEFAULT_ZOOM, maxZoom);
    }

    private void OnWindowClose()
    {
        stopSwitchTracking = true;
    }

    private void SetScreenKoef()
    {
        width = 160f;
        height = 80f;
        // Uses the display resolution width, so on a 1600-pixel display the coefficient is 0.1.
        screenScaleCoef = width / Screen.currentResolution.width;
        cameraEffectsScaleCoef = cameraEffectsObject.localScale.x / gameCamera.orthographicSize;
    }

    public void SetMapBounds(Vector4 bounds)
    {
        // The Vector4 is packed as (minX, maxX, minY, maxY), not as x, y, z, w coordinates.
        minX = bounds.x;
        maxX = bounds.y;
        minY = bounds.z;
        maxY = bounds.w;
    }

    private void Zoom()
    {
        // Easing stops only when the size rounded to one decimal equals the target exactly; each
        // frame the Lerp closes a deltaTime*zoomSpeed share of the gap.
        var roundedZoom = (float) Math.Round(gameCamera.orthographicSize, 1);

        if (roundedZoom != currentTargetZoom)
        {
            isCameraMove = true;

            gameCamera.orthographicSize = Mathf.Lerp(
                gameCamera.orthographicSize,
                currentTargetZoom,
                Time.deltaTime * zoomSpeed);

            // Keeps the effects object scaled with the view, so doubling the size doubles its x
            // and y scale.
            cameraEffectsObject.localScale = new Vector3(
                gameCamera.orthographicSize * cameraEffectsScaleCoef,
                gameCamera.orthographicSize * cameraEffectsScaleCoef,
                cameraEffectsObject.localScale.z);

            CalculateTextureLevel();
        }
        else
        {
            isCameraMove = false;
        }
    }

    private void MoveTo()
    {
        // Within half a hundredth of the target the lerp counts as arrived, since it only
        // approaches it; movement goes on while either axis is farther.
        if (Vector2.Distance(gameCamera.transform.position, currentTargetCameraPosition) > 0.005f)
        {
            isCameraMove = true;

            // Moving a deltaTime*moveSpeed share of the remaining distance each frame makes the
            // motion slow down near the target.
            gameCamera.transform.position = Vector2.Lerp(
                gameCamera.transform.position,
                currentTargetCameraPosition,
                Time.deltaTime * moveSpeed);
        }
        else
        {
            isCameraMove = false;
        }

        // Cities are rescaled every frame, whether or not the camera moved.
        ScaleCities();
    }

    public void ScaleCities()
    {
        // Looks the placement object up by name on every call, so an object named CityPlacement
        // must exist in the scene.
        var cities = GameObject.Find("CityPlacement").GetComponent<CityPlacement>().citiesList;

        foreach (var city in cities)
        {
            // During the tutorial, red cities keep cityDefaultScale and skip distance scaling.
            if (city.cityType == CityBackType.Red && GameManagersScript.EnableTutorial)
            {
                city.transform.localScale = cityDefaultScale;
                continue;
            }

            Vector3 cityPosition = city.transform.position;
            Vector3 cameraPosition = gameCamera.transform.position;

            cameraPosition.y -= 0.7633588f;

            float x = (cameraPosition.x - cityPosition.x) / 0.8888889f;
            float y = (cameraPosition.y - cityPosition.y) * 2.25f;
            float z = cameraPosition.z - cityPosition.z;

            // The weighted distance minus 49 is squared, clamped to 1..6 and then divides the
            // default scale: a weighted distance of 50 gives 1 and full size, while 52 gives 9,
            // clamped to 6, which is one sixth of full size.
            float distance2 = Mathf.Sqrt(Utils.Square(x) * 0.8888889f + Utils.Square(y) / 1.125f + Utils.Square(z)) - 49f;

            distance2 = Utils.Square(distance2);
            if (distance2 < 1)
            {
                distance2 = 1;
            }

            if (distance2 > 6)
            {
                distance2 = 6;
            }

            city.transform.localScale = cityDefaultScale / distance2;
        }
    }

    public void SetDefaulPosAndZoom()
    {
        // When tutorial step 4 is complete and camera control is blocked, the reset is refused.
        if (GameManagersScript.BlockCameraControl && GameManagersScript.TutorialComplete[4])
        {
            return;
        }

        isCameraMove = true;
        currentTargetCameraPosition = player.position;
        currentTargetZoom = DEFAULT_ZOOM;
        StartCoroutine(LatePlayWaveAnimation());
    }

    private IEnumerator LatePlayWaveAnimation()
    {
        // Polls isCameraMove every frame, so the wave comes only after the camera settles; every
        // caller starts its own coroutine.
        yield return new WaitWhile(() => isCameraMove);

        player.GetComponent<PlayerScript>().PlayWaveAnimation();
    }

    /// <summary>
    /// Mouse counterpart of SwipeTrackTouch: pressing the button anchors the drag, holding it moves
    /// the target by each frame's delta, and releasing it either adds the last delta or taps.
    /// </summary>
    public void SwipeTrackEditor()
    {
        if (!GameManagersScript.BlockCameraControl)
        {
            if (Input.GetMouseButtonDown(0))
            {
                firstPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                currentPressPosStart = firstPressPos;
            }

            if (!stopSwitchTracking)
            {
                if (Input.GetMouseButton(0))
                {
                    moveSpeed = moveSpeedRealTime;
                    currentPressPosEnd = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                    isCameraFollow = false;
                    currentTargetCameraPosition +=
                        TransformSwipeToCameraPos(currentPressPosStart, currentPressPosEnd);

                    // Moving the start point forward makes each frame add only its own movement,
                    // not the total since the press.
                    currentPressPosStart = currentPressPosEnd;
                }

                if (Input.GetMouseButtonUp(0)) // Ето если отпущено касание в данный момент
                {
                    moveSpeed = defaultMoveSpeed;
                    secondPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

                    // Distance from the first press decides swipe versus tap: 10 pixels or less
                    // counts as a tap.
                    if (Vector2.Distance(firstPressPos, secondPressPos) > minSwipeDistance)
                    {
                        currentTargetCameraPosition +=
                            TransformSwipeToCameraPos(currentPressPosStart, secondPressPos);
                    }
                    else
                    {
                        Tap();
                    }
                }
            }
            else
            {
                stopSwitchTracking = false;
            }
        }
        else
        {
            // With camera control blocked, a click only taps, and only when no modal window is
            // open.
            if (Input.GetMouseButtonDown(0))
            {
                if (!ModalWindowsManager.isModalWindowActive)
                {
                    Tap();
                }
            }
        }

        // Clamping after every input keeps the target inside the map bounds even when a drag
        // pushes it out.
        ClampScreenCoordinates();
    }

    public void ResetSwipeValues()
    {
        firstPressPos = default(Vector2);
        currentPressPosStart = default(Vector2);
        currentPressPosEnd = default(Vector2);
        secondPressPos = default(Vector2);
    }


    public void SwipeTrackTouch()
    {
        if (!GameManagersScript.BlockCameraControl)
        {
            // After a pinch, the first move, begin or end of the remaining finger re-anchors the
            // drag at its current spot, so that finger's offset is not applied as a swipe.
            if (isAfterPitchSpreadTracked)
            {
                if (Input.touchCount > 0)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Moved ||
                        Input.GetTouch(0).phase == TouchPhase.Began ||
                        Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        // A finger lifted without moving after the pinch keeps the flag, so its
                        // release below is no tap.
                        isAfterPitchSpreadTracked = Input.GetTouch(0).phase == TouchPhase.Ended;
                        firstPressPos = new Vector2(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
                        currentPressPosStart = firstPressPos;
                    }
                }
            }


            // A new touch records whether it started over UI and anchors the drag at its position.
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                    {
                        isUIObjectBlock = true;
                    }

                    firstPressPos = new Vector2(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
                    currentPressPosStart = firstPressPos;
                }
            }


            if (!stopSwitchTracking)
            {
                if (Input.touchCount > 0)
                {
                    // Began is included, so the first frame adds a zero delta from the anchor that
                    // was just set.
                    if (Input.GetTouch(0).phase == TouchPhase.Moved ||
                        Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        moveSpeed = moveSpeedRealTime;
                        currentPressPosEnd = new Vector2(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);
                        isCameraFollow = false;
                        currentTargetCameraPosition +=
                            TransformSwipeToCameraPos(currentPressPosStart, currentPressPosEnd);

                        currentPressPosStart = currentPressPosEnd;
                    }
                }

                if (Input.touchCount > 0)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Ended) // Ето если отпущено касание в данный момент
                    {
                        moveSpeed = defaultMoveSpeed;
                        secondPressPos = new Vector2(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y);

                        // On release, a press that travelled more than 10 pixels from its start
                        // adds the final delta; a shorter press taps unless it follows a pinch.
                        if (Vector2.Distance(firstPressPos, secondPressPos) > minSwipeDistance)
                        {
                            currentTargetCameraPosition += TransformSwipeToCameraPos(currentPressPosStart, secondPressPos);
                        }
                        else if (!isAfterPitchSpreadTracked)
                        {
                            Tap();
                        }

                        // The UI block lasts only until the finger lifts.
                        isUIObjectBlock = false;
                    }
                }
            }
            else
            {
                stopSwitchTracking = false;
            }
        }
        else
        {
            // With camera control blocked, a tap fires when the touch begins rather than on
            // release.
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    if (!ModalWindowsManager.isModalWindowActive)
                    {
                        if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                        {
                            isUIObjectBlock = true;
                        }

                        // Tap reads isUIObjectBlock, so the flag is set before the call and
                        // cleared after it.
                        Tap();
                        isUIObjectBlock = false;
                    }
                }
            }
        }

        ClampScreenCoordinates();
    }

    IEnumerator StartTapCoolDown()
    {
        isTapCooldown = true;
        yield return new WaitForSeconds(1f);
        isTapCooldown = false;
    }

    private void Tap()
    {
        if (!isTapCooldown)
        {
            // Any call outside the cooldown starts a new 1-second window, even if the tap is then
            // blocked by UI.
            StartCoroutine(StartTapCoolDown());
            if (!isUIObjectBlock)
            {
                bool isNormalTouch = false;

                if (Input.touchCount > 0)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        // A finger release counts as a normal touch only when it is not over UI;
                        // otherwise the parameterless pointer check decides, and that check also
                        // covers the mouse.
                        if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                        {
                            isNormalTouch = true;
                        }
                    }
                }

                bool isPointerOffUI = !EventSystem.current.IsPointerOverGameObject();

                if (isNormalTouch || isPointerOffUI)
                {
                    // The editor's mouse path taps with no finger on the screen.
                    Vector3 screenPos = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
                    Vector2 pos = new Vector2(
                        gameCamera.ScreenToWorldPoint(screenPos).x,
                        gameCamera.ScreenToWorldPoint(screenPos).y);

                    // A zero-length ray with zero direction tests only the single world point
                    // under the tap.
                    RaycastHit2D hit = Physics2D.Raycast(
                        pos,
                        Vector2.zero,
                        0f
                    );

                    // Only colliders tagged City are acted on, and the city's entity is passed to
                    // the travel manager.
                    if (hit && hit.transform.tag == "City")
                    {
                        travelManager.SelectCity(hit.transform.GetComponent<CityScript>().CityEntity);
                    }
                }
                else
                {
                    DgLog.Log($"UI element block raycast");
                }
            }
            else
            {
                DgLog.Log($"UI element block raycast");
            }
        }
        else
        {
            DgLog.Log($"Tap cooldown");
        }
    }

    public void ClampScreenCoordinates()
    {
        // Half the view width is orthographic size times aspect, so with bounds 0..160, size 3.7
        // and aspect 2 the x target stays in 7.4..152.6; the target zoom is used, so the clamp
        // matches where the camera is heading.
        currentTargetCameraPosition.x = Mathf.Clamp(currentTargetCameraPosition.x, minX + currentTargetZoom * gameCamera.aspect, maxX - currentTargetZoom * gameCamera.aspect);
        currentTargetCameraPosition.y = Mathf.Clamp(currentTargetCameraPosition.y, minY + currentTargetZoom, maxY - currentTargetZoom);
    }

    public void PitchSpreadTrack() // Многопалый Зум
    {
        if (GameManagersScript.BlockCameraControl)
        {
            return;
        }

        // A one-finger frame right after a two-finger frame marks the post-pinch state for
        // SwipeTrackTouch.
        if (isPitchSpreadTracked && Input.touchCount == 1)
        {
            isAfterPitchSpreadTracked = true;
        }

        // Reset every frame, so the flag covers only frames with exactly two touches.
        isPitchSpreadTracked = false;
        if (Input.touchCount == 2) // Если два пальца, то 
        {
            isPitchSpreadTracked = true;
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

            // Positive when the fingers move closer, which enlarges the orthographic size and
            // shows more map: fingers going from 400 to 360 pixels apart add 40*0.025 = 1.
            float difference = prevMagnitude - currentMagnitude;

            currentTargetZoom += difference * zoomCoef;
            currentTargetZoom = Mathf.Clamp(currentTargetZoom, DEFAULT_ZOOM, maxZoom);
        }
        else if (Input.GetAxis("Mouse ScrollWheel") != 0) // OR scroll на ПК
        {
            // A scroll axis value of 0.1 changes the size by 0.1*200*0.025 = 0.5; positive values
            // enlarge it.
            currentTargetZoom += Input.GetAxis("Mouse ScrollWheel") * 200f * zoomCoef;
            currentTargetZoom = Mathf.Clamp(currentTargetZoom, DEFAULT_ZOOM, maxZoom);
        }
    }

    /// <summary>
    /// Converts a pixel delta to world units, reversed so the content follows the finger and scaled
    /// by zoom relative to 3.7: with a coefficient of 0.1, a 100-pixel drag moves the target 1.2
    /// units at default zoom and 2.4 units at zoom 7.4.
    /// </summary>
    private Vector2 TransformSwipeToCameraPos(Vector2 firstVector, Vector2 secondVector)
    {
        return (firstVector - secondVector) * screenScaleCoef * currentTargetZoom / DEFAULT_ZOOM * moveSpeedCoef;
    }

    // загрузка атласов
    private void CalculateTextureLevel()
    {
        // For example, size 10 is above level1 but not above level2, so level 1 is chosen.
        if (gameCamera.orthographicSize > level2)
        {
            textureLevelToLoad = 2;
        }
        else if (gameCamera.orthographicSize > level1)
        {
            textureLevelToLoad = 1;
        }
        else
        {
            textureLevelToLoad = 0;
        }
    }
}
