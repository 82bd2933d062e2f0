/*
 * Drives a swipeable album of level image containers. At startup it builds the containers from
 * GameManagersScript.imageContainerData, orders them by complexity and level type, renumbers them,
 * and adds one indicator point per container. Each frame, Swipe turns a mouse or touch drag into a
 * fractional offset, and UpdateBufferOffcet turns each container's distance from the current index
 * into a target position, scale and brightness, held in three index-aligned buffers.
 * MoveImageContainersToRightPosition then eases every container toward its targets. Releasing a
 * drag, tapping an indicator point and restoring the last played level all go through
 * SwitchImageContainer, which clamps the index, resets the drag and rebuilds the targets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageManagerScript : MonoBehaviour
{
    [Header("Refs")]
    bool skipFirstFrame = true;

    /// <summary>
    /// The indicator point whose linked id matches the current or previewed container gets the
    /// selected sprite, and every other point gets the circle.
    /// </summary>
    public Sprite indicatorPointTextureCircle;
    public Sprite indicatorPointTextureSelected;

    /// <summary>
    /// SortImageContainers leaves each container's id equal to its index in this list, and the
    /// three target buffers use the same indexing.
    /// </summary>
    public List<ImageContainerScript> imageContainers = new List<ImageContainerScript>();
    public List<IndicatorPointScript> indicatorPoints = new List<IndicatorPointScript>();
    public List<Vector3> imageContainersTargetScaleBuffer = new List<Vector3>();
    public List<float> imageContainersTargetSaturationBuffer = new List<float>();
    /// <summary>
    /// Holds the target position for each container; its z also sets the canvas sorting order in
    /// MoveImageContainersToRightPosition.
    /// </summary>
    List<Vector3> imageContainersTargetPositionBuffer = new List<Vector3>();

    public Camera gameCamera;

    [Header("Stats")]
    int photoCount = 0;
    public int currentImageContainer = 0;
    bool isSwipe = false;
    public bool isButtonTriggered = false;
    private IEnumerator swipeCoroutine;

    float moveSpeed = 3f;
    float zMoveSpeed = 10f;
    public float positionStep = 1.5f;

    float scaleSpeed = 3f;

    float saturationSpeed = 2f;

    float minSwipeDistance = 30f;
    /// <summary>
    /// Pointer travel in pixels beyond which a press counts as a drag rather than a tap;
    /// SceneInitialization scales it by screen width.
    /// </summary>
    float selectLevelTapDistance = 3f;

    float coolDown = 0.5f;
    float minCoolDown = 0.1f;

    /// <summary>
    /// A drag across the full screen width maps to this many containers, and the drag offset is
    /// clamped to plus or minus this value.
    /// </summary>
    float swipeKoef = 5f;
    float coolDownKoef = 0.1f;
    float momentalTimeMax = 500f;

    float screenScaleKoef = 0;
    /// <summary>
    /// Fractional number of containers the current drag has moved; it is positive when dragging
    /// left, toward higher indexes, and zero after ResetSwipe.
    /// </summary>
    float swipeOffcet;
    float swipeTime = 0;
    int coolDownInt = 0;
    DateTime startSwipeTime;

    DateTime momentalStartSwipeTime;
    float momentalSwipeTime = 0;
    float lastSwipeTime;

    public Transform pointsContainer;
    public Transform indicatorPointPrefab;

    bool OnOff = true;
    public AlbumManagerScript albumManager;

    Text debugText;

    public Transform imageContainersContainer;
    public Transform imageContainerPrefab;

    List<float> testList = new List<float>();
    /// <summary>
    /// Rounded offset from the previous CalculateOffcet call, compared with the new one to detect
    /// when the drag crosses into another container.
    /// </summary>
    int oldOffcet = 0;
    Vector2 speedBounds = new Vector2(0, 6);

    /// <summary>
    /// Set once the drag has played the list sound for its current rounded offset, so the switch on
    /// release stays silent; ResetSwipe clears it.
    /// </summary>
    bool blockSoundAfterBufferUpdate = false;

    private Vector2 firstPressPos;
    private Vector2 currentPressPosStart;
    private Vector2 currentPressPosEnd;
    private Vector2 secondPressPos;
    private float switchDistance;
    private Vector2 currentSwipe;

    private float momentalSpeed = 0;
    private float momentalDirection = 0;

    private bool blockGetMouseButtonUp = false;
    private bool isTapCooldown = false;

    private void Awake()
    {
        gameCamera = FindObjectOfType<Camera>();
        // A GameObject tagged AlbumManager must exist in the scene, because GetComponent is called
        // directly on the lookup result.
        albumManager = GameObject.FindGameObjectWithTag("AlbumManager").GetComponent<AlbumManagerScript>();

        SceneInitialization();
    }

    void Start()
    {
        
    }

    void FixedUpdate()
    {
        
    }

    void Update()
    {
        // The first Update after initialization leaves the containers where
        // SetStartImageContainersState placed them, and easing starts on the next frame.
        if (!skipFirstFrame)
        {
            MoveImageContainersToRightPosition();
        }
        else
        {
            skipFirstFrame = false;
        }

        // Input is read only when no modal window is open and neither block flag is set; otherwise
        // isButtonTriggered is forced back to true every frame.
        if (!ModalWindowsManager.isModalWindowActive && !GameManagersScript.BlockControl && !GameManagersScript.BlockAlbumControl)
        {
            Swipe();
        }
        else
        {
            isButtonTriggered = true;
        }
    }

    private void SceneInitialization()
    {
        // photoCount is read once from the shared data, and the later clamps and brightness values
        // depend on it matching the number of containers created.
        photoCount = GameManagersScript.imageContainerData.Count;
        // For example, a 3840-pixel-wide display gives 2, which doubles the tap threshold to 6
        // pixels, while a 1920 width keeps it at 3.
        screenScaleKoef = Screen.currentResolution.width / 1920f;
        selectLevelTapDistance *= screenScaleKoef;

        // The snap targets must exist before the containers are generated, because
        // SetStartImageContainersState indexes those buffers; with no data nothing is built.
        if (photoCount > 0)
        {
            //Создание снаповых точек и индикации
            GenerateSnapPoints();
            //Создание фотоконтейнеров
            GenerateImageContainers();
            //Активируем индикацию для первого уровня
            GenerateIndicatorPoints();
            UpdateIndicatorPointTexture();
        }

        // This runs after the containers exist because it searches them by level name.
        SwithToLastPlayedLevel();

        //Clear ImageContainerScript data
        GameManagersScript.ClearImageContainerData();
    }

    void SwithToLastPlayedLevel()
    {
        // Skipped in tutorial mode or when no level has been played; otherwise the first container
        // whose level name matches becomes current, and nothing moves if none matches.
        if (!GameManagersScript.EnableTutorial && !string.IsNullOrEmpty(GameManagersScript.Settings.lastPlayedLevelName))
        {
            for (int i = 0; i < photoCount; i++)
            {
                if (imageContainers[i].LevelEntity.Name == GameManagersScript.Settings.lastPlayedLevelName)
                {
                    SwitchImageContainer(imageContainers[i].id);
                    break;
                }
            }
        }
    }

    //_________________________________________________________________________________________________-
    //Оновная логика управления протыкиваниями и действиями
    public void Swipe()
    {
        //Первое нажатие
        if (Input.GetMouseButtonDown(0))
        {
            // A new press clears the release marker, starts a drag and counts as a tap for now.
            blockGetMouseButtonUp = false;
            isSwipe = true;
            isButtonTriggered = true;
            firstPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        }

        //Зажатое нажатие
        if (Input.GetMouseButton(0))
        {
            currentPressPosEnd = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            float tapDistance = Vector2.Distance(firstPressPos, currentPressPosEnd);

            // Once the pointer strays past the tap distance, the press stops being a tap, and
            // nothing in Swipe sets it back until the next press.
            if (tapDistance > selectLevelTapDistance && isButtonTriggered)
            {
                isButtonTriggered = false;
            }

            // Past the tap distance, the offset is recomputed from the start point each frame and
            // the targets are rebuilt, so the containers follow the finger live.
            if (isSwipe && tapDistance > selectLevelTapDistance)
            {
                switchDistance = Vector2.Distance(firstPressPos, currentPressPosEnd);

                CalculateOffcet();
                UpdateBufferOffcet();
            }
        }
        else
        {
            // isSwipe is false whenever the button is not held.
            isSwipe = false;
        }

        //Отжатое нажатие
        if (Input.GetMouseButtonUp(0))
        {
            blockGetMouseButtonUp = true;
            
            secondPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            // Mathf.RoundToInt rounds halves to even. An offset of 1.6 switches two containers
            // ahead, 1.5 also switches two, 0.5 switches none, and -1.2 switches one back.
            if (Mathf.Abs(Mathf.RoundToInt(swipeOffcet)) >= 1)
            {
                SwitchImageContainer(currentImageContainer + Mathf.RoundToInt(swipeOffcet));
            }

            // A release past the tap distance that did not reach a whole container, such as an
            // offset of 0.4, zeroes the offset here so the containers spring back; a release
            // within the tap distance changes nothing.
            float tapDistance = Vector2.Distance(firstPressPos, secondPressPos);
            if (tapDistance > selectLevelTapDistance)
            {
                ResetSwipe();
            }

            // Rebuilds the targets from the final current index and offset.
            UpdateBufferOffcet();

            isSwipe = false;
        }
    }

    /// <summary>
    /// The complexity groups are joined in the order easy, middle, hard, and
    /// SortImageContainersByType orders each one inside. The ids are then rewritten to list
    /// positions, which StartLevel and the indicator point links rely on.
    /// </summary>
    public void SortImageContainers()
    {
        //Сортирует все на простые, сложные и суперсложные
        List<ImageContainerScript>  easyLvl = new List<ImageContainerScript>(),
                                    middleLvl = new List<ImageContainerScript>(),
                                    hardLvl = new List<ImageContainerScript>();

        for (int i = 0; i < imageContainers.Count; i++)
        {
            switch (imageContainers[i].LevelEntity.Complexity)
            {
                case LevelComplexity.EASY:
                    easyLvl.Add(imageContainers[i]);
                    break;
                case LevelComplexity.MIDDLE:
                    middleLvl.Add(imageContainers[i]);
                    break;
                case LevelComplexity.HARD:
                    hardLvl.Add(imageContainers[i]);
                    break;
            }
        }

        //Сортирует каждый лист по геймплейному принципу
        easyLvl = SortImageContainersByType(easyLvl);
        middleLvl = SortImageContainersByType(middleLvl);
        hardLvl = SortImageContainersByType(hardLvl);

        //В выходном листе собираем уже отсортированный лист
        List<ImageContainerScript> outputList = new List<ImageContainerScript>();
        outputList.AddRange(easyLvl);
        outputList.AddRange(middleLvl);
        outputList.AddRange(hardLvl);

        for (int i = 0; i < outputList.Count; i++)
        {
            outputList[i].id = i;
        }

        imageContainers = outputList;
    }

    /// <summary>
    /// Buckets one complexity group by level type and keeps the input order within each bucket.
    /// Tutorial mode puts CLASSIC_WITHOUT_ROTATE levels first; otherwise the order is rotate,
    /// switch, slide, classic-without-rotate, classic.
    /// </summary>
    List<ImageContainerScript> SortImageContainersByType(List<ImageContainerScript> list)
    {
        List<ImageContainerScript> outputList = new List<ImageContainerScript>();
        List<ImageContainerScript> rotateList = new List<ImageContainerScript>(),
                                    switchList = new List<ImageContainerScript>(),
                                    slideList = new List<ImageContainerScript>(),
                                    hooksList = new List<ImageContainerScript>(),
                                    classicList = new List<ImageContainerScript>();

        for (int i = 0; i < list.Count; i++)
        {
            switch (list[i].LevelEntity.Type)
            {
                case LevelType.ROTATE:
                    rotateList.Add(list[i]);
                    break;
                case LevelType.SWITCH:
                    switchList.Add(list[i]);
                    break;
                case LevelType.SLIDE:
                    slideList.Add(list[i]);
                    break;
                case LevelType.CLASSIC_WITHOUT_ROTATE:
                    hooksList.Add(list[i]);
                    break;
                case LevelType.CLASSIC:
                    classicList.Add(list[i]);
                    break;

            }
        }

        if (GameManagersScript.EnableTutorial)
        {
            outputList.AddRange(hooksList);
            outputList.AddRange(rotateList);
            outputList.AddRange(switchList);
            outputList.AddRange(slideList);
            outputList.AddRange(classicList);
        }
        else
        {
            outputList.AddRange(rotateList);
            outputList.AddRange(switchList);
            outputList.AddRange(slideList);
            outputList.AddRange(hooksList);
            outputList.AddRange(classicList);
        }

        return outputList;
    }

    /// <summary>
    /// Raises isTapCooldown for one second of scaled time; it takes effect only when started with
    /// StartCoroutine.
    /// </summary>
    IEnumerator StartTapCoolDown()
    {
        isTapCooldown = true;
        yield return new WaitForSeconds(1f);
        isTapCooldown = false;
    }

    /// <summary>
    /// In tutorial mode a TrainingController must be present, because its masks are removed before
    /// the level loads.
    /// </summary>
    public void StartLevel()
    {
        //Удаляю все маски и разрешаю дальше проходить
        if (GameManagersScript.EnableTutorial)
        {
            TrainingController trainingController = FindObjectOfType<TrainingController>();
            trainingController.DeleteAllMask(true);
        }

        // Because the ids were renumbered to list positions, the id passed to the loader equals
        // currentImageContainer.
        ImageContainerScript imageContainerScript = imageContainers[currentImageContainer];
        GameManagersScript.CurrentLevel = imageContainerScript.LevelEntity;
        StartCoroutine(albumManager.LoadPuzzLandLevel(imageContainerScript.id, imageContainerScript.LevelEntity));
    }
    //_________________________________________________________________________________________________-

    public void SwitchImageContainer(int id)
    {
        if (!blockSoundAfterBufferUpdate)
        {
            SoundManagerScript.CreateSound(SoundEffect.AlbumList);
            blockSoundAfterBufferUpdate = false;
        }

        // For example, with 10 photos an id of 12 becomes 9 and -1 becomes 0.
        id = Mathf.Clamp(id, 0, photoCount - 1);
        currentImageContainer = id;
        UpdateIndicatorPointTexture();
        // The offset is zeroed after the index moves, so the destination sits at x = 0 in
        // UpdateBufferOffcet, which also recomputes the highlight with the zeroed offset.
        ResetSwipe();
        UpdateBufferOffcet();
    }

    private void UpdateIndicatorPointTexture()
    {
        for (int i = 0; i < indicatorPoints.Count; i++)
        {
            // The highlight follows the current index plus the rounded drag offset, clamped into
            // range, so a drag previews its landing container: current 3 with an offset of 1.7
            // highlights point 5.
            if (indicatorPoints[i].linkedImageContainerId == Mathf.Clamp(currentImageContainer + Mathf.RoundToInt(swipeOffcet), 0, (photoCount - 1)))
            {
                indicatorPoints[i].GetComponent<SpriteRenderer>().sprite = indicatorPointTextureSelected;
            }
            else
            {
                indicatorPoints[i].GetComponent<SpriteRenderer>().sprite = indicatorPointTextureCircle;
            }
        }
    }

    void ResetSwipe()
    {
        // Returns to the no-drag state and clears the sound block so the next switch plays its
        // sound.
        oldOffcet = 0;
        swipeOffcet = 0;
        blockSoundAfterBufferUpdate = false;
    }

    void UpdateBufferOffcet()
    {
        imageContainersTargetPositionBuffer.Clear();
        imageContainersTargetScaleBuffer.Clear();
        imageContainersTargetSaturationBuffer.Clear();
        for (int i = 0; i < imageContainers.Count; i++)
        {
            // x is the container's signed distance in slots from the view center. For example,
            // current 2 with an offset of 0.5 puts container 3 at x = 0.5 and container 2 at x =
            // -0.5.
            float x = i - currentImageContainer - swipeOffcet;
            imageContainersTargetPositionBuffer.Add(new Vector3(GetXposition(x), 0, GetZposition(x)));
            imageContainersTargetScaleBuffer.Add(GetScalePosition(x));
            imageContainersTargetSaturationBuffer.Add(GetSaturationProcent(x));
        }
        UpdateIndicatorPointTexture();
    }

    public void SetIdFromImageContainer(int id)
    {
        SwitchImageContainer(id);
    }

    /// <summary>
    /// Centers the row of points. With 5 photos the x positions run from -2 to 2; with 4 they are
    /// -1.5, -0.5, 0.5 and 1.5, because photoCount / 2 is integer division and even counts add 0.5.
    /// </summary>
    private void GenerateIndicatorPoints()
    {
        float evenCountOffset = 0;
        if (photoCount % 2 == 0)
        {
            evenCountOffset = 0.5f;
        }

        for (int i = 0; i < photoCount; i++)
        {
            CreateIndicatorPoint(new Vector2((i - (photoCount / 2)) + evenCountOffset, 0), i, i);
        }
    }

    void CreateIndicatorPoint(Vector2 position, int linkedImageContainerId, int id)
    {
        // The point is spawned at the origin, then parented and given a local position, so its
        // final position is relative to pointsContainer.
        Transform indicatorPoint = Instantiate(indicatorPointPrefab, new Vector2(), new Quaternion());
        indicatorPoints.Add(indicatorPoint.GetComponent<IndicatorPointScript>());

        indicatorPoint.SetParent(pointsContainer);
        indicatorPoint.GetComponent<IndicatorPointScript>().linkedImageContainerId = linkedImageContainerId;
        indicatorPoint.localPosition = position;
        indicatorPoint.name = "IndicatorPoint" + id;
    }

    /// <summary>
    /// Containers are created in data order with ids equal to their data index, and sorting then
    /// reorders and renumbers them before their starting state is applied.
    /// </summary>
    private void GenerateImageContainers()
    {
        for (int i = 0; i < photoCount; i++)
        {
            imageContainers.Add(CreateImageContainer(i));
        }

        SortImageContainers();
        SetStartImageContainersState();
    }

    private void GenerateSnapPoints()
    {
        // Slot i gets the targets for distance i, as though index 0 were current. Only here is z
        // divided by positionStep, so slot 3 starts at z = 6 / 1.5 = 4 rather than 6.
        imageContainersTargetPositionBuffer = new List<Vector3>();
        testList = new List<float>();

        for (int i = 0; i < photoCount; i++)
        {
            imageContainersTargetPositionBuffer.Add(new Vector3(GetXposition(i), 0, GetZposition(i) / positionStep));
            imageContainersTargetScaleBuffer.Add(GetScalePosition(i));
            imageContainersTargetSaturationBuffer.Add(GetSaturationProcent(i));
        }
    }

    private ImageContainerScript CreateImageContainer(int id)
    {
        //Создание префаба с контроллером уровня
        Transform imageContainer = Instantiate(imageContainerPrefab, new Vector3(), new Quaternion(), imageContainersContainer);
        ImageContainerScript imageContainerScript = imageContainer.GetComponent<ImageContainerScript>();
        // The data index passed here is the pre-sort id, which SortImageContainers later
        // overwrites.
        imageContainerScript.Initialization(id, GameManagersScript.imageContainerData[id]);

        return imageContainerScript;
    }

    /// <summary>
    /// Snaps each container straight onto its slot so the first frame shows the finished layout.
    /// Brightness is white scaled by saturation with alpha forced to 1, so 0.8 gives (0.8, 0.8,
    /// 0.8, 1).
    /// </summary>
    void SetStartImageContainersState()
    {
        for (int i = 0; i < imageContainers.Count; i++)
        {
            imageContainers[i].transform.position = imageContainersTargetPositionBuffer[i];
            imageContainers[i].transform.localScale = imageContainersTargetScaleBuffer[i];
            Color c = Color.white * imageContainersTargetSaturationBuffer[i];
            c.a = 1;
            imageContainers[i].imageSourceContainer.color = c;
        }
    }

    void MoveImageContainersToRightPosition()
    {
        for (int i = 0; i < imageContainers.Count; i++)
        {
            // Only containers within three slots of the previewed index keep their canvas enabled;
            // current 5 with no offset shows indexes 2 to 8. SetVisible is called only when the
            // state changes.
            if (i >= (currentImageContainer + Mathf.RoundToInt(swipeOffcet)) - 3 && i <= (currentImageContainer + Mathf.RoundToInt(swipeOffcet)) + 3)
            {
                if (imageContainers[i].isCanvasVisible == false)
                {
                    imageContainers[i].SetVisible(true);
                }
            }
            else
            {
                if (imageContainers[i].isCanvasVisible == true)
                {
                    imageContainers[i].SetVisible(false);
                }
            }

            // At either end of the list, the current container is forced visible as well.
            if (currentImageContainer == 0 || currentImageContainer == photoCount - 1)
            {
                if (imageContainers[currentImageContainer].isCanvasVisible == false)
                {
                    imageContainers[currentImageContainer].SetVisible(true);
                }
            }
           

            if (
                Utils.RoundVector2(imageContainers[i].transform.localPosition, 3) != 
                new Vector2(
                    imageContainersTargetPositionBuffer[i].x, 
                    imageContainersTargetPositionBuffer[i].y)
                )
            {
                Vector2 currentVec2 = new Vector2(imageContainers[i].transform.localPosition.x, imageContainers[i].transform.localPosition.y);
                Vector2 targetVec2 = new Vector2(imageContainersTargetPositionBuffer[i].x, imageContainersTargetPositionBuffer[i].y);

                // A Lerp factor of deltaTime * moveSpeed closes a fixed share of the remaining gap
                // each frame, 3/60 = 5 percent at 60 fps, so motion slows near the target.
                Vector2 newPos2 = Vector2.Lerp(currentVec2, targetVec2, Time.deltaTime * moveSpeed);
                imageContainers[i].transform.localPosition = new Vector3(newPos2.x, newPos2.y, imageContainers[i].transform.localPosition.z);
            }

            if (
                (imageContainers[i].transform.localPosition.z != imageContainersTargetPositionBuffer[i].z))
            {
                // Depth eases faster, closing about 10/60, or 17 percent, of the gap per frame at
                // 60 fps.
                float newZpos = Mathf.Lerp(
                    imageContainers[i].transform.localPosition.z, 
                    imageContainersTargetPositionBuffer[i].z, 
                    Time.deltaTime * zMoveSpeed
                    );

                // The sorting order is the negated, rounded depth, so the centered container (z 0,
                // order 0) draws above a neighbour at z 2 (order -2).
                imageContainers[i].canvas.sortingOrder = Mathf.RoundToInt(-newZpos);
                imageContainers[i].transform.localPosition = 
                    new Vector3(
                        imageContainers[i].transform.localPosition.x, imageContainers[i].transform.localPosition.y, 
                        newZpos
                    );
            }

            // Target scales already hold two-decimal values from GetScalePosition, so the rounded
            // comparison can match.
            if (Utils.RoundVector3(imageContainers[i].transform.localScale, 2) != 
                imageContainersTargetScaleBuffer[i])
            {
                imageContainers[i].transform.localScale = 
                    Vector3.Lerp(
                        imageContainers[i].transform.localScale, 
                        imageContainersTargetScaleBuffer[i], 
                        Time.deltaTime * scaleSpeed
                    );
            }

            // Brightness eases each frame through SaturationMove.
            SaturationMove(imageContainers[i].imageSourceContainer, imageContainersTargetSaturationBuffer[i]);
        }
    }

    float GetZposition(float x)
    {
        // Depth grows with distance from the center; for example, x = 1.5 gives 3.
        return Mathf.Abs(x * 2);
    }

    /// <summary>
    /// Scale is piecewise linear in distance: 0 gives 0.54, 0.5 gives 0.48, 1 gives 0.42, 2 gives
    /// 0.38, and 3 or more gives 0.36. The pieces meet at the integer points.
    /// </summary>
    Vector3 GetScalePosition(float x)
    {
        x = Mathf.Abs(x);
        float scale;

        if (x == 0) scale = 0.54f;
        else if (x <= 1f) scale = 0.42f + 0.3f * 0.4f * (1 - x);
        else if (x <= 2f) scale = 0.38f + 0.1f * 0.4f * (2 - x);
        else if (x <= 3f) scale = 0.36f + 0.05f * 0.4f * (3 - x);
        else scale = 0.36f;

        return new Vector3(scale, scale, 1);
    }

    float GetXposition(float x)
    {
        // An interpolating polynomial through (-3, -519), (-2, -428), (-1, -270), (0, 0), (1,
        // 270), (2, 428) and (3, 519). At each integer every term but one has a zero factor; at x
        // = 3 only the first remains, 173 * 720 / 240 = 519.
        float posX =    (173f * (x - 2) * (x - 1) * x * (x + 1) * (x + 2) * (x + 3)) / (240) -
                        (107f * (x - 3) * (x - 1) * x * (x + 1) * (x + 2) * (x + 3)) / (30) +
                        (45f * (x - 3) * (x - 2) * x * (x + 1) * (x + 2) * (x + 3)) / (8) -
                        (45f * (x - 3) * (x - 2) * (x - 1) * x * (x + 2) * (x + 3)) / (8) +
                        (107f * (x - 3) * (x - 2) * (x - 1) * x * (x + 1) * (x + 3)) / (30) +
                        (173f * (-x - 2) * (x - 3) * (x - 2) * (x - 1) * x * (x + 1)) / (240);

        // The clamp keeps results for distances past three slots within plus or minus 519.
        posX = Mathf.Clamp(posX, -519, 519);

        return posX;
    }

    float GetSaturationProcent(float x)
    {
        // Linear falloff from the center: with 10 photos, x = 0 gives 1 and x = 2 gives (10 - 2) /
        // 10 = 0.8.
        x = (-Mathf.Abs(x) + photoCount) / photoCount;
        return x;
    }

    /// <summary>
    /// Eases the image color toward white scaled by the target, with alpha 1, closing deltaTime * 2
    /// of the gap per frame, and stops once the colors agree after Utils.RoundVector4.
    /// </summary>
    private void SaturationMove(Image colorObj, float targetSaturation)
    {
        Color targetColor = Color.white * targetSaturation;
        targetColor.a = 1;
        Vector3 currentColor3;
        Color.RGBToHSV(colorObj.color, out currentColor3.x, out currentColor3.y, out currentColor3.z);

        Color curColor = Utils.RoundVector4(colorObj.color, 3);
        Color targROUND = Utils.RoundVector4(targetColor, 3);

        if (curColor != targROUND)
        {
            colorObj.color = Color.Lerp(
                colorObj.color,
                targetColor,
                Time.deltaTime * saturationSpeed
            );
        }
    }

    void CalculateOffcet()
    {
        // Offset = 5 × drag length × direction / screen width. On a 1920-wide display, a 384-pixel
        // drag to the left gives 5 × 384 / 1920 = 1, one container forward. The length includes
        // vertical movement, but only the horizontal sign sets the direction.
        swipeOffcet = swipeKoef * Vector2.Distance(firstPressPos, currentPressPosEnd) * GetVectorDirection(firstPressPos, currentPressPosEnd) / Screen.currentResolution.width;
        swipeOffcet = Mathf.Clamp(swipeOffcet, -swipeKoef, swipeKoef);

        // Each time the rounded offset changes, for example from 0 to 1 while dragging, the list
        // sound plays once, and the block flag stops SwitchImageContainer from playing it again.
        if(oldOffcet != Mathf.RoundToInt(swipeOffcet))
        {
            blockSoundAfterBufferUpdate = true;
            SoundManagerScript.CreateSound(SoundEffect.AlbumList);
        }
        oldOffcet = Mathf.RoundToInt(swipeOffcet);
    }

    void CalculateOffcetTest()
    {
        swipeOffcet = Lx(momentalSpeed);
        swipeOffcet = Mathf.Clamp(swipeOffcet, -photoCount, photoCount);

        if (float.IsNaN(swipeOffcet))
        {
            swipeOffcet = 0;
        }
    }

    //Y=1.00280122 x4 - 5.66470588 x3 + 7.09803922 x2 - 2.56386555 x
    float Lx(float x)
    {
        return 1.00280122f * Mathf.Pow(x, 4) - 5.66470588f * Mathf.Pow(x, 3) + 7.09803922f * Mathf.Pow(x, 2) - 2.56386555f * x;
    }

    /// <summary>
    /// Returns 1 for a leftward drag and -1 for a rightward one, so dragging left moves toward
    /// higher indexes; a purely vertical or zero-length drag gives 0.
    /// </summary>
    float GetVectorDirection(Vector2 first, Vector2 second)
    {
        currentSwipe = new Vector2(second.x - first.x, second.y - first.y);

        currentSwipe.Normalize();

        if (currentSwipe.x < 0)
        {
            return 1;
        }
        else if (currentSwipe.x > 0)
        {
            return -1;
        }

        return 0;
    }
}
