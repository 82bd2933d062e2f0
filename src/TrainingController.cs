/*
 * Runs a numbered, scene-dependent tutorial. Each value of currentStory selects a step that dims
 * the screen with a training mask and points the helper character, an arrow and a blinking
 * emission material at one UI or puzzle object. Each step also locks or unlocks input flags held
 * in GameManagersScript, MouseInputController and the CellOptions of every cell. Start picks the
 * first story from the scene, the level type and how many of the five TutorialComplete flags are
 * set. PlayStory builds the step, marks its final number in blockTrainingStory and increments
 * currentStory, so after a step runs currentStory names the one that would run next. A tap caught
 * in Update while clickOFF and pause are both true calls OFF, which removes masks, arrows and
 * blink effects and starts CloseAnimation; half a second later that coroutine releases locks and,
 * for listed numbers, queues the next PlayStory, and every delayed coroutine reads currentStory as
 * it stands when it wakes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TrainingController : MonoBehaviour
{
    /// <summary>
    /// Last sprite handed to ChangeMaskSprite; it is written straight into the mask's Image and not
    /// read anywhere else in this class.
    /// </summary>
    Sprite mask;
    /// <summary>
    /// The shared dimming mask under TrainingPanel. Awake looks it up only while the tutorial is
    /// enabled; otherwise it keeps whatever the inspector assigned. Most steps resize or rescale
    /// it, and HideMask moves it out of view by position instead of disabling it, so its visibility
    /// depends on where it was last placed.
    /// </summary>
    public GameObject trainingMaskObject;
    /// <summary>
    /// Canvas that holds the pointer arrow. Awake finds it by tag and hides it at once; each step
    /// that points at something shows it again, and OFF hides it on every close. Awake needs an
    /// object tagged ArrowCanvas in every scene where this component lives, because SetActive is
    /// called on the lookup result without a check.
    /// </summary>
    GameObject ArrowCanvas;
    /// <summary>
    /// Image of trainingMaskObject, only set in Awake while the tutorial is enabled.
    /// ChangeMaskSprite writes through it, so that method can only be used in a session where the
    /// tutorial was on when Awake ran.
    /// </summary>
    Image image;
    /// <summary>
    /// Target object for each story, indexed by story number. It is only ever written by index,
    /// never added to, so it must already hold more entries than the highest number used (130)
    /// through serialized data. The level-type step (7, 18, 40, 50, 60), story 30 and the second
    /// pass of story 4 read their entry without assigning it first.
    /// </summary>
    public List<GameObject> storyStack = new List<GameObject>();
    /// <summary>
    /// Tap gate for Update. A tap that triggers OFF clears it and Ping sets it again 0.1 s later,
    /// so one mouse release cannot close two stories back to back even if the next story turns
    /// clickOFF on quickly.
    /// </summary>
    public bool pause = true;
    /// <summary>
    /// Number of the story to run next. PlayStory may remap it inside a branch and then adds one,
    /// so right after a story plays this holds the final number plus one. OFF and CloseAnimation
    /// test that incremented value, which is why their numbers sit one above the story that just
    /// closed.
    /// </summary>
    public int currentStory;
    /// <summary>
    /// When true, the next mouse release anywhere closes the current step through Update and OFF.
    /// Steps that want the player to press a particular target set it false, and ActivateClickOFF
    /// turns it back on after a delay for steps that should close on any tap later.
    /// </summary>
    public bool clickOFF;
    /// <summary>
    /// Raised by story 14 once the lose modal's continue button is highlighted; this class only
    /// sets it.
    /// </summary>
    public bool ContinueButtonActive;
    /// <summary>
    /// Raised by story 41 and lowered by story 43, either in PlayStory's branch or when
    /// CloseAnimation runs with currentStory 43.
    /// </summary>
    public bool BlockSwitchFirstMove;
    Vector3 savePosition = new Vector3();
    CellGeneration CG;
    MouseInputController MIC;
    /// <summary>
    /// Extra copies of the Prefabs/Training/TrainingMask prefab, for steps that need more than one
    /// opening in the dim layer. They are parented under this object's first child and removed by
    /// OFF, by DeleteMasks after a delay, or at once by DeleteAllMask.
    /// </summary>
    List<GameObject> maskpack = new List<GameObject>();
    /// <summary>
    /// Yellow boards and tip arrows a step spawns on UICanvas. OFF destroys every one of them on
    /// each close, so a step's helpers never outlive it.
    /// </summary>
    List<GameObject> otherObjects = new List<GameObject>();
    /// <summary>
    /// Every object whose BlickAnimation was switched on through ActivationBlickAnimation. OFF
    /// restores their materials and removes the component on each close, except while currentStory
    /// is 36 or 37, when the list is kept so the city pointers added for the map step go on
    /// blinking.
    /// </summary>
    List<GameObject> blickObjects = new List<GameObject>();
    [Space]
    public bool isActive;
    /// <summary>
    /// Mode4 gives story 4 a second pass: its first close makes CloseAnimation set Mode4, unblock 4
    /// and play it again through the other branch.
    /// </summary>
    bool Mode2, Mode4, Mode6;
    public bool firstUpPuzzleRotate;
    public bool x2Istrue;
    [Space]
    public LayerMask[] layerMask;
    /// <summary>
    /// Written false by steps that want the full-picture view kept shut and true by steps that
    /// allow it again; this class only writes it.
    /// </summary>
    public bool viewImageOpen;
    /// <summary>
    /// Input lock written by almost every step. PlayStory raises it for every story that gets past
    /// its guards, and individual branches, OFF and CloseAnimation lower it at the points where the
    /// player is meant to act on the board.
    /// </summary>
    public bool BloackMIC;
    /// <summary>
    /// Raised by the level-type step for CLASSIC and CLASSIC_WITHOUT_ROTATE levels and lowered
    /// again by stories 53 and 63.
    /// </summary>
    public bool blockvisiblecellbutton;
    /// <summary>
    /// OFFTimer holds the pending ActivateClickOFF started for stories 51, 52, 61 and 62, so any
    /// other story can stop it before it turns clickOFF on. IEviewFullImage holds the most recently
    /// started view-full-image blink chain.
    /// </summary>
    IEnumerator OFFTimer, IEviewFullImage;
    public bool isStartInitiated;
    /// <summary>
    /// Set the first time OFF adds blink effects to city pointers; because of how the condition
    /// below groups, it only gates the currentStory 37 case.
    /// </summary>
    bool FirstBlick;
    public bool TutorialCGGenerationPuzzle = true;
    /// <summary>
    /// Helper text shown by story 101. Start and PlayProfileModalTutorStory choose it before
    /// queueing that story, so it must be set before story 101 runs.
    /// </summary>
    public string resultStr = "null";
    [Space]
    string TutorialArrow = "Prefabs/Training/Tip_Arrow";
    private void Awake()
    {
        ArrowCanvas = GameObject.FindGameObjectWithTag("ArrowCanvas");
        ArrowCanvas.SetActive(false);

        if (GameManagersScript.EnableTutorial)
        {
            // The training canvas renders through the main camera, so its mask and arrow can be
            // placed with positions copied from world objects such as cells and city pointers.
            GetComponent<Canvas>().worldCamera = Camera.main;
            // The TrainingPanel/TrainingMask path must exist under this object; Find returns null
            // otherwise, and reading gameObject from it throws.
            trainingMaskObject = transform.Find("TrainingPanel/TrainingMask").gameObject;
            image = trainingMaskObject.GetComponent<Image>();
        }
    }
    private void Start()
    {
        // MIC is looked up in every scene; where no MouseInputController exists it stays null.
        // BacklightButtonViewFullImage and the story 63 release in OFF read this field without a
        // null check.
        MIC = FindObjectOfType<MouseInputController>();
        // In the album, the map button stays locked for the whole tutorial until story 30 releases
        // it.
        if (GameManagersScript.CurrentScene == Scenes.Album && GameManagersScript.EnableTutorial)
        {
            GameManagersScript.BlockButtonMap = true;
        }
        // Default text for story 101; the album case below replaces it with a count-specific
        // string.
        resultStr=GameManagersScript.Localization.TutorString_8;
        // In a level the CellGeneration on Background is cached in the field CG for OFF and
        // CloseAnimation, and the helper image is pushed 2000 units up so it stays out of view
        // until a step places it.
        if (GameManagersScript.CurrentScene == Scenes.GameLevel && GameManagersScript.EnableTutorial)
        {
            CG = GameObject.Find("Background").GetComponent<CellGeneration>();
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D += new Vector3(0, 2000, 0);
        }
        // Outside the tutorial city story 2 is unblocked, so it can run again there. A null
        // CurrentCity leaves the block unchanged.
        if (ServerInteractionScript.CurrentCity != null && ServerInteractionScript.CurrentCity.Abbreviation != GameManagersScript.PuzzlandTutorCityAbbr)
        {
            GameManagersScript.blockTrainingStory[2] = false;
        }
        if (GameManagersScript.EnableTutorial && GameManagersScript.CurrentScene == Scenes.Album)
        {
            GameManagersScript.BlockAlbumControl = true;
        }
        // Completion is cumulative: finishing a later tutorial marks every earlier one done. For
        // example, with only TutorialComplete[3] set, entries 0, 1 and 2 become true as well.
        // PlayStory repeats this propagation on each call, so both paths agree.
        if (GameManagersScript.TutorialComplete[1])
        {
            GameManagersScript.TutorialComplete[0] = true;
        }
        if (GameManagersScript.TutorialComplete[2])
        {
            GameManagersScript.TutorialComplete[0] = true;
            GameManagersScript.TutorialComplete[1] = true;
        }
        if (GameManagersScript.TutorialComplete[3])
        {
            GameManagersScript.TutorialComplete[0] = true;
            GameManagersScript.TutorialComplete[1] = true;
            GameManagersScript.TutorialComplete[2] = true;
        }
        if (GameManagersScript.TutorialComplete[4])
        {
            GameManagersScript.TutorialComplete[0] = true;
            GameManagersScript.TutorialComplete[1] = true;
            GameManagersScript.TutorialComplete[2] = true;
            GameManagersScript.TutorialComplete[3] = true;
        }
        if (GameManagersScript.EnableTutorial)
        { 
            // The map tutorial opens with the camera on a fixed point; story 35 later uses the
            // same point with a different second argument.
            if (GameManagersScript.CurrentScene == Scenes.Map)
            {
                FindObjectOfType<CameraController>().SetCameraOnPoint(new Vector2(1.083f, 14.44f), 7);
            }
            // currentStory is a public field, so a scene can start it above 0; any non-zero start
            // releases BlockControl before the level-type choice below.
            if (currentStory != 0)
            {
                GameManagersScript.BlockControl = false;
            }
            // The level type picks the first story of the matching level tutorial. ROTATE also
            // unlocks stories 7 and 94 so that a replay can show them again.
            if (ServerInteractionScript.CurrentLevel != null)
            {
                if (ServerInteractionScript.CurrentLevel.Type == LevelType.ROTATE)
                {
                    GameManagersScript.blockTrainingStory[7] = false;
                    GameManagersScript.blockTrainingStory[94] = false;
                    currentStory = 7;
                }
                else if (ServerInteractionScript.CurrentLevel.Type == LevelType.SLIDE)
                {
                    currentStory = 18;
                }
                else if (ServerInteractionScript.CurrentLevel.Type == LevelType.SWITCH)
                {
                    // SWITCH starts at once. Story 39 matches no branch in PlayStory, so, unless
                    // 39 is blocked, the call only opens the panel, blocks 39 and advances
                    // currentStory to 40, the SWITCH entry of the level-type step.
                    currentStory = 39;
                    PlayStory();
                }
                else if (ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC)
                {
                    currentStory = 60;
                }
                else if (ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC_WITHOUT_ROTATE)
                {
                    // CLASSIC_WITHOUT_ROTATE starts at story 6 with input already locked; story 6
                    // then remaps itself to 94 for this level type.
                    BloackMIC = true;
                    currentStory = 6;
                }
            }
            // In the album of the tutorial city, the number of finished tutorials decides which
            // image container is shown and which story runs next. CurrentCity must be non-null
            // here, since Abbreviation is read without a check.
            if(GameManagersScript.CurrentScene == Scenes.Album && ServerInteractionScript.CurrentCity.Abbreviation == GameManagersScript.PuzzlandTutorCityAbbr)
            {
                // Counts the five flags after propagation, giving 0 to 5. Example: flags 0 and 1
                // set gives value 2, so container 2 is shown and story 101 runs after 2 s with
                // TutorString_42.
                int value = 0;
                if (GameManagersScript.TutorialComplete[0])
                {
                    value++;
                }
                if (GameManagersScript.TutorialComplete[1])
                {
                    value++;
                }
                if (GameManagersScript.TutorialComplete[2])
                {
                    value++;
                }
                if (GameManagersScript.TutorialComplete[3])
                {
                    value++;
                }
                if (GameManagersScript.TutorialComplete[4])
                {
                    value++;
                }
                // The container index equals the number of finished tutorials, so the album opens
                // on the next image to play.
                FindObjectOfType<ImageManagerScript>().SwitchImageContainer(value);
                // Story 101 is unblocked every time the tutorial album opens, so its start-level
                // prompt can be shown again.
                GameManagersScript.blockTrainingStory[101] = false;
                // With one tutorial done the profile modal is opened before PlayStory, because
                // story 130 highlights an object it finds by the changename tag straight away.
                if (value == 1)
                {
                    currentStory = 130;
                    ModalWindowsManager.CreateModalWindow(ModalWindowsType.ProfileModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform); 
                    PlayStory();
                }
                else
                if (value == 2)
                {
                    // Values 2, 3 and 4 all run story 101, differing only in its text; the 2 s
                    // wait lets the album settle before the step looks up the current image
                    // container.
                    currentStory = 101;
                    resultStr = GameManagersScript.Localization.TutorString_42;
                    StartCoroutine(PlayNextStory(2));
                }
                else
                if (value == 3)
                {
                    currentStory = 101;
                    resultStr = GameManagersScript.Localization.TutorString_43;
                    StartCoroutine(PlayNextStory(2));
                }
                else
                if (value == 4)
                {
                    currentStory = 101;
                    resultStr = GameManagersScript.Localization.TutorString_44;
                    StartCoroutine(PlayNextStory(2));
                }
                else
                {
                    currentStory = 2;
                    StartCoroutine(PlayNextStory(.1f));
                }
            }
            // Called synchronously, so in the all-complete album or map case it sets currentStory
            // and plays its story before any coroutine queued above wakes.
            EndTutorial();
        }
    }
    /// <summary>
    /// Needs the image field, which Awake sets only with the tutorial enabled.
    /// </summary>
    public void ChangeMaskSprite(Sprite spr)
    {
        mask = spr;
        image.sprite = mask;
    }
    public void ChangeMaskCoord(Vector3 coord)
    {
        trainingMaskObject.transform.position = coord;
    }
    /// <summary>
    /// localScale scales the whole mask together with its child blocks, while ChangeMaskSizeRect
    /// and ChangeMaskRectSize only change the RectTransform size; steps often use both.
    /// </summary>
    public void ChangeMaskSize(Vector3 size)
    {
        trainingMaskObject.transform.localScale = size;
    }
    public void ChangeMaskSizeRect(Vector2 size)
    {
        trainingMaskObject.GetComponent<RectTransform>().sizeDelta = size;
    }
    public void ChangeMaskRectSize(float w,float h)
    {
        trainingMaskObject.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(w, h);
    }
    public void SetNativeSize()
    {
        trainingMaskObject.GetComponent<Image>().SetNativeSize();
    }
    /// <summary>
    /// Hides the shared mask by shifting it 1000 units up instead of disabling it. The shift adds
    /// up: two calls without a repositioning in between leave it 2000 units up. It finds the mask
    /// by path each time rather than through trainingMaskObject, so it also works when that field
    /// is unset.
    /// </summary>
    void HideMask()
    {
        RectTransform maskRect = transform.Find("TrainingPanel/TrainingMask").GetComponent<RectTransform>();
        maskRect.position += new Vector3(0, 1000, 0);
    }
    /// <summary>
    /// Destroys every extra mask at once. With mode true it also sets the training background to
    /// black with alpha 1 of 255 and then disables its Image.
    /// </summary>
    public void DeleteAllMask(bool mode = false)
    {
        if (maskpack.Count!=0)
        {
            for (int i = 0; i < maskpack.Count; i++)
            {
                Destroy(maskpack[i]);
            }
            maskpack.Clear();
        }
        if (mode)
        {
            transform.Find("TrainingPanel/TraningBackground").GetComponent<Image>().color = new Color32(0, 0, 0, 1);
            transform.Find("TrainingPanel/TraningBackground").GetComponent<Image>().enabled = false;
        }
       
    }
    /// <summary>
    /// Closes the step that just ran. currentStory is already one past it, as the log line's minus
    /// one shows, so every number tested here names the following story: after story 52 plays,
    /// currentStory is 53 and the 53 block below releases the puzzle. Order: arrow and mask hidden,
    /// spawned objects and blink effects removed, per-number unlocks applied, then CloseAnimation
    /// started, acting 0.5 s later.
    /// </summary>
    public void OFF(bool clearMask=false)
    {
        
        // Once the tutorial is switched off, for example by the currentStory 81 block below, every
        // later call returns here.
        if (!GameManagersScript.EnableTutorial) return;
        DgLog.Log("STORY END №" + (currentStory - 1));
        ArrowCanvas.gameObject.SetActive(false);
        HideMask();
        // Further taps are ignored until the next step, or an ActivateClickOFF timer, sets
        // clickOFF again.
        clickOFF = false;
        // Without clearMask the extra masks stay up for 0.25 s; DeleteMasks then destroys whatever
        // maskpack holds when it wakes, not just the masks present now.
        if (!clearMask)
        {
            StartCoroutine(DeleteMasks(.25f));
        }
        if (clearMask)
        {
            if (maskpack.Count != 0)
            {
                for (int i = 0; i < maskpack.Count; i++)
                {
                    Destroy(maskpack[i]);
                }
                maskpack.Clear();
            }
        }
       // While currentStory is 36 or 37 the blink effects are left alone, so the city pointers
       // given effects below keep blinking across those closes. Image targets lose their material;
       // SpriteRenderer targets get a new Sprites/Default material. Destroyed entries are skipped
       // by the null checks.
       if (currentStory != 36 && currentStory != 37)
        {
            for (int i = 0; i < blickObjects.Count; i++)
            {
                if (blickObjects[i] != null)
                {
                    if (blickObjects[i].GetComponent<Image>() != null)
                    {
                        blickObjects[i].GetComponent<Image>().material = null;
                    }
                    if (blickObjects[i].GetComponent<SpriteRenderer>() != null)
                    {
                        blickObjects[i].GetComponent<SpriteRenderer>().material = new Material(Shader.Find("Sprites/Default"));
                    }
                }
                // The effect is switched off before the component is removed; Destroy itself only
                // takes effect at the end of the frame.
                if (blickObjects[i] != null && blickObjects[i].GetComponent<BlickAnimation>() != null)
                {
                    blickObjects[i].GetComponent<BlickAnimation>().Active(false);
                    Destroy(blickObjects[i].GetComponent<BlickAnimation>());
                }
            }
            blickObjects.Clear();
        }
        // Yellow boards and tip arrows belong to a single step, so all of them go on every close.
        for (int i = 0; i < otherObjects.Count; i++)
        {
            Destroy(otherObjects[i]);
        }
        otherObjects.Clear();
        // && binds tighter than ||, so FirstBlick only gates 37: at 35 and 36 this pass runs on
        // each close, and the BlickAnimation check below keeps a city from getting a second
        // effect.
        if (currentStory == 35||currentStory== 36 || currentStory == 37 && !FirstBlick)
        {
            FirstBlick = true;
            CityPlacement cityPlacement = FindObjectOfType<CityPlacement>();
            for (int i = 0; i < cityPlacement.citiesList.Count; i++)
            {
                // A city whose CityEntity has both CanMove and Was false is left without a blink.
                if (cityPlacement.citiesList[i].CityEntity.CanMove == false &&cityPlacement.citiesList[i].CityEntity.Was == false)
                {
                    DgLog.Log("[TUTOR] not need to blick: " + cityPlacement.citiesList[i].CityEntity.Name);
                    continue;
                }
                else
                if (cityPlacement.citiesList[i].cityBack.pointer.GetComponent<BlickAnimation>() != null)
                {
                    DgLog.Log("[TUTOR] already have blick animation: " + cityPlacement.citiesList[i].CityEntity.Name);
                    continue;
                }
                else
                {
                    DgLog.Log("[TUTOR] add blink animation: " + cityPlacement.citiesList[i].CityEntity.Name);
                    // Cities that pass both checks get the Emission material on their pointer's
                    // SpriteRenderer and a new BlickAnimation, and are recorded in blickObjects.
                    Material mat = Resources.Load("Material/Emission") as Material;
                    cityPlacement.citiesList[i].cityBack.pointer.GetComponent<SpriteRenderer>().material = mat;
                    cityPlacement.citiesList[i].cityBack.pointer.gameObject.AddComponent<BlickAnimation>();
                    ActivationBlickAnimation(cityPlacement.citiesList[i].cityBack.pointer.gameObject);
                }
            }
        }
        // Reached when story 52 closes: every cell gets input back, the MouseInputController's
        // tutorial puzzle flags are cleared, the full-image view is reopened and a new
        // view-full-image blink chain starts. Local CG and MIC are fresh lookups that hide the
        // fields of the same names.
        if (currentStory == 53)
        {
            CellGeneration CG = GameObject.Find("Background").GetComponent<CellGeneration>();
            MouseInputController MIC = GameObject.Find("GameController").GetComponent<MouseInputController>();
            MIC.TutorialBlockPuzzleController = false;
            MIC.TutorialPuzzleActive = false;

            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                if (CG.cellPack[i] != null)
                    CG.cellPack[i].GetComponent<CellOptions>().blockInput = false;
            }
            MIC.TutorialBlockPuzzleController = false;
            clickOFF = true;
            viewImageOpen = true;
            blockvisiblecellbutton = false;
            IEviewFullImage = BacklightButtonViewFullImage();
            StartCoroutine(IEviewFullImage);
        }
        // The helper's close clip is skipped at 12, 44, 64 and 86 and while no step is active.
        if (isActive && currentStory != 86 && currentStory != 44 && currentStory != 64 && currentStory != 12)
        {
            // Because currentStory is one past the step that ran, these numbers largely follow
            // steps that opened with openalter: 22 closes story 21, 52 closes 51 and 81 closes 80.
            // Every other number plays the plain close clip. AnimationController gets the matching
            // status so it agrees with the helper's animator.
            if ((currentStory == 5 && Mode4) ||
                (currentStory == 22) ||
                (currentStory == 23) ||
                (currentStory == 24) ||
                (currentStory == 25) ||
                (currentStory == 26) ||
                (currentStory == 43) ||
                (currentStory == 52) ||
                (currentStory == 53) ||
                (currentStory == 62) ||
                (currentStory == 63) ||
                (currentStory == 72) ||
                (currentStory == 73) ||
                (currentStory == 74) ||
                (currentStory == 75) ||
                (currentStory == 81) ||
                (currentStory == 102) ||
                (currentStory == 16)
                )
            {
                GameObject.Find("HelperBaba").GetComponent<Animator>().Play("closealter");
                GetComponent<AnimationController>().ChangeStatus(AnimationList.closealter);
            }
            else
            {
                GameObject.Find("HelperBaba").GetComponent<Animator>().Play("close");
                GetComponent<AnimationController>().ChangeStatus(AnimationList.close);
            }
        }
        // CloseAnimation starts even when the helper clip above was skipped. It reads currentStory
        // 0.5 s later, after the changes below, including the jump from 63 to 64.
        StartCoroutine(CloseAnimation(.5f));
        // After story 20 closes, input stays locked until story 21 opens one cell for swiping.
        if (currentStory == 21)
        {
            BloackMIC = true;
        }
        // Closing story 23 or 24 frees swiping on every remaining cell and unlocks input.
        if (currentStory == 24||currentStory==25)
        {
            BloackMIC = false;
            CellGeneration CG = GameObject.Find("Background").GetComponent<CellGeneration>();
            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                if (CG.cellPack[i] != null)
                    CG.cellPack[i].GetComponent<CellOptions>().blockSwipe = false;
            }
        }
        // Story 0 closed: WaitStory starts story 1 only once the camera has stopped moving.
        if (currentStory == 1)
        {
            StartCoroutine(WaitStory());
        }
        // Closing story 1 gives camera control back everywhere except the map.
        if (currentStory == 2 && GameManagersScript.CurrentScene != Scenes.Map)
        {
            GameManagersScript.BlockCameraControl = false;
        }
        // At 110 the next story is queued 0.3 s after this close.
        if (currentStory == 110)
        {
            StartCoroutine(PlayNextStory(.3f));
        }
        // Closing story 80 ends the whole tutorial. The global switch and every block flag listed
        // here are cleared, FirstWinModal is reset, and the server is told through
        // ServerInteractionScript.TutorialComplete. Later OFF and PlayStory calls return at their
        // first line.
        if (currentStory == 81)
        {
            DgLog.Log("Tutorial END!");
            GameManagersScript.EnableTutorial = false;
            GameManagersScript.BlockCameraControl = false;
            GameManagersScript.BlockControl = false;
            GameManagersScript.BlockWorldTap = false;
            GameManagersScript.BlockAlbumControl = false;
            GameManagersScript.BlockButtonMap = false;
            GameManagersScript.BlockButtonMenu = false;
            GameManagersScript.FirstWinModal = false;
            GameManagersScript.BlockBuyTickets = false;
            GameManagersScript.BlockBuyTransport = false;
            StartCoroutine(ServerInteractionScript.TutorialComplete());
        }
        // As story 51 closes, puzzle dragging is locked and IEStartSlipCellPanel is started with a
        // 0.3 s argument; story 52 itself is queued later by CloseAnimation.
        if (currentStory==52)
        {
            FindObjectOfType<MouseInputController>().blockPuzzle = true;
            StartCoroutine(GameObject.Find("GameController").GetComponent<MouseInputController>().IEStartSlipCellPanel(0.3f));
        }
        // After story 4's pass the shared mask is pushed away once more, on top of the HideMask
        // call at the start of OFF.
        if(currentStory==5)
        {
            HideMask();
        }
        // Story 62 closed: the release that story 63 would apply is done here, and currentStory
        // moves on to 64, so CloseAnimation sees 64 and PlayStory's 63 branch is not run on this
        // path. It uses the fields MIC and CG, which Start or PlayStory must have set in this
        // level.
        if(currentStory==63)
        {
            MIC.TutorialBlockPuzzleController = false;
            MIC.TutorialPuzzleActive = false;
            for(int i=0;i<CG.cellPack.Count;i++)
            {
                if(CG.cellPack[i]!=null)
                CG.cellPack[i].GetComponent<CellOptions>().blockInput = false;
            }
            viewImageOpen = true;
            blockvisiblecellbutton = false;
            BloackMIC = false;
            currentStory += 1;
        }
    }
    /// <summary>
    /// Runs the step numbered currentStory, or N when N is not -1. Guards come first: tutorial off,
    /// a CellGeneration holding stories back, story 0 after tutorial 4, a blocked number and story
    /// 3 on the map all return without changing currentStory. Calls that reach the end block the
    /// final, possibly remapped, number and add one to it; a few branches return early without
    /// advancing.
    /// </summary>
    public void PlayStory(int N = -1)
    {
        if (!GameManagersScript.EnableTutorial) return;

        if (GameManagersScript.CurrentScene == Scenes.GameLevel)
        {
            // The field CG is refreshed here in a level. Branches that declare a local CG hide it,
            // while the level-type branch and OFF and CloseAnimation use this field.
            CG = FindObjectOfType<CellGeneration>();
            if (CG != null)
            {
                // A CellGeneration can hold every story back with TutorialBlockPlayStory; the call
                // then does nothing at all.
                if (CG.TutorialBlockPlayStory) return;
            }
        }
        if (currentStory == 0&& GameManagersScript.TutorialComplete[4])
        {
            DgLog.Log("насильная отмена истории 0, потому что я ебу почему");
            return;

        }
        // Any completed tutorial after the first marks the first win modal as already seen.
        if (GameManagersScript.TutorialComplete[1] || GameManagersScript.TutorialComplete[2] || GameManagersScript.TutorialComplete[3] || GameManagersScript.TutorialComplete[4])
        {
            GameManagersScript.FirstWinModal = true;
        }
        if (GameManagersScript.TutorialComplete[1])
        {
            GameManagersScript.TutorialComplete[0] = true;
        }
        if (GameManagersScript.TutorialComplete[2])
        {
            GameManagersScript.TutorialComplete[0] = true;
            GameManagersScript.TutorialComplete[1] = true;
        }
        if (GameManagersScript.TutorialComplete[3])
        {
            GameManagersScript.TutorialComplete[0] = true;
            GameManagersScript.TutorialComplete[1] = true;
            GameManagersScript.TutorialComplete[2] = true;
        }
        if (GameManagersScript.TutorialComplete[4])
        {
            GameManagersScript.TutorialComplete[0] = true;
            GameManagersScript.TutorialComplete[1] = true;
            GameManagersScript.TutorialComplete[2] = true;
            GameManagersScript.TutorialComplete[3] = true;
        }
        // A blocked 13 is redirected to 105, and 105 is not checked against blockTrainingStory.
        // The check uses the stored currentStory before N is applied below, so an explicit N is
        // not itself tested. Example: 13 blocked, so 105 runs and currentStory ends at 106.
        if (GameManagersScript.blockTrainingStory[currentStory]&&currentStory==13)
        {
            currentStory = 105;
        }
        else
        if (GameManagersScript.blockTrainingStory[currentStory])
        {
            DgLog.Log("STORY №" + currentStory + " IS BLOCK!");
            return;
        }
        // On the map story 3 is never played.
        if (GameManagersScript.CurrentScene == Scenes.Map && currentStory == 3)
        {
            return;
        }
        if (N != -1)
        {
            currentStory = N;
        }

        DgLog.Log("PLAY STORY #" + currentStory);
        // Every step that gets this far shows the panel and helper and raises isActive, BloackMIC
        // and BlockControl; each branch below lowers what its own step needs.
        transform.GetChild(0).gameObject.SetActive(true);
        GameObject.Find("HelperBaba").transform.GetChild(0).gameObject.SetActive(true);
        isActive = true;
        BloackMIC = true;
        GameManagersScript.BlockControl = true;
        // Two numbers are remapped before the branch chain: 12 becomes 13 and 3 becomes 101. So
        // the story after 2 in the album is the start-level step 101.
        if (currentStory == 12)
        {
            currentStory = 13;
        }
        if (currentStory == 3)
        {
            currentStory = 101;
        }
        // Story 0 locks world taps, highlights the three images of the reset button and points the
        // arrow at it.
        if (currentStory == 0)
        {
            GameManagersScript.BlockWorldTap = true;
            // storyStack[0] may be empty here; the TrainingMember is only activated when it holds
            // an object.
            if (storyStack[currentStory] != null)
            {
                storyStack[currentStory].GetComponent<TrainingMember>().Activate();
            }
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_0;
            GetComponent<Animator>().Play("open");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
            ChangeMaskSize(new Vector3(0.95f, 0.95f, 0.95f));
            ArrowCanvas.gameObject.SetActive(true);
            GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
            Arrow.transform.position = GameObject.Find("UICanvas/ResetButton/Image").transform.position + new Vector3(0, 1, 0);
            ChangeArrowRotation(Arrow.transform.parent.gameObject, "down", true);
            Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-760, -160, 5184);
            GameObject.Find("UICanvas/ResetButton/Image").GetComponent<Image>().material = Resources.Load("Material/Emission")as Material;
            GameObject.Find("UICanvas/ResetButton/Image").AddComponent<BlickAnimation>();
            ActivationBlickAnimation(GameObject.Find("UICanvas/ResetButton/Image"));
            GameObject.Find("UICanvas/ResetButton/Image (1)").GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
            GameObject.Find("UICanvas/ResetButton/Image (1)").AddComponent<BlickAnimation>();
            ActivationBlickAnimation(GameObject.Find("UICanvas/ResetButton/Image (1)"));
            GameObject.Find("UICanvas/ResetButton/Image (2)").GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
            GameObject.Find("UICanvas/ResetButton/Image (2)").AddComponent<BlickAnimation>();
            ActivationBlickAnimation(GameObject.Find("UICanvas/ResetButton/Image (2)"));
        }
        else if (currentStory == 1)
        {
            // Story 1 targets the second child of the city object's second child, adds
            // TrainingActivateObject to the city and locks the camera. It leaves clickOFF false,
            // so a tap anywhere does not close it.
            storyStack[currentStory] = GameManagersScript.CurrentCityObj.transform.GetChild(1).transform.GetChild(1).gameObject;
            storyStack[currentStory].AddComponent<TrainingMember>();
            storyStack[currentStory].GetComponent<TrainingMember>().Activate();
            ChangeMaskSize(new Vector3(1.9f, 1.9f, 1));
            clickOFF = false;
            GameManagersScript.CurrentCityObj.AddComponent<TrainingActivateObject>();
            GameManagersScript.BlockCameraControl = true;
            // Block1 and Block2 under the mask are resized for this step. Stories 13, 72, 80 and
            // 120 set their own values, so any step that depends on these blocks must set both
            // itself.
            trainingMaskObject.transform.Find("Block1").GetComponent<RectTransform>().sizeDelta = new Vector2(-4000, -2752.625f);
            trainingMaskObject.transform.Find("Block2").GetComponent<RectTransform>().sizeDelta = new Vector2(-3700, -2752.500f);
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_1;
            GetComponent<Animator>().Play("open");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");

            GameManagersScript.CurrentCityObj.transform.GetChild(1).transform.GetChild(1).gameObject.GetComponent<SpriteRenderer>().material = Resources.Load("Material/Emission") as Material;
            GameManagersScript.CurrentCityObj.transform.GetChild(1).transform.GetChild(1).gameObject.AddComponent<BlickAnimation>();
            ActivationBlickAnimation(GameManagersScript.CurrentCityObj.transform.GetChild(1).transform.GetChild(1).gameObject);
            ArrowCanvas.gameObject.SetActive(true);
            GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
            Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 225, 0);
            ChangeArrowRotation(Arrow.transform.parent.gameObject, "down", true);
        }
        else if (currentStory == 2 || currentStory == 15||currentStory==16||currentStory==120)
        {
            // The entry number (2, 15, 16 or 120) is blocked before any remap below; the common
            // end then blocks the final number too.
            GameManagersScript.blockTrainingStory[currentStory] = true;
            if (GameManagersScript.CurrentScene == Scenes.Map && Mode2 == true)
            {
                currentStory = 2;
                Mode2 = true;
                clickOFF = true;
                storyStack[currentStory] = GameObject.Find("UICanvas/CityInfoModalWindow(Clone)/ModalBase/TopPanel");
                storyStack[currentStory].AddComponent<TrainingMember>();
                storyStack[currentStory].GetComponent<TrainingMember>().Activate();
                GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = "null";
                ChangeMaskSize(new Vector3(0.98f, 0.98f, 0.98f));
                GetComponent<Animator>().Play("open");
                GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
                GameObject mask = Instantiate(Resources.Load("Prefabs/Training/TrainingMask")) as GameObject;
                mask.transform.SetParent(transform.GetChild(0).transform);
                maskpack.Add(mask);
                mask.transform.position = GameObject.Find("UICanvas/CityInfoModalWindow(Clone)/ModalBase/TopPanel/BodyPanel/PlanetButton/Image").transform.position;
                mask.GetComponent<Image>().sprite= GameObject.Find("UICanvas/CityInfoModalWindow(Clone)/ModalBase/TopPanel/BodyPanel/PlanetButton/Image").GetComponent<Image>().sprite;
                mask.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                mask.GetComponent<RectTransform>().localScale = new Vector3(2, 2, 2);
                storyStack[currentStory].GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
                storyStack[currentStory].AddComponent<BlickAnimation>();
                ActivationBlickAnimation(storyStack[currentStory]);
            }
            else if (GameManagersScript.CurrentScene == Scenes.Map&& Mode2 == false)
            {
                currentStory = 2;
                clickOFF = false;
                storyStack[currentStory] = GameObject.Find("UICanvas/CityInfoModalWindow(Clone)/ModalBase/BasePanel/VisitButton/body");
                storyStack[currentStory].AddComponent<TrainingMember>();
                storyStack[currentStory].GetComponent<TrainingMember>().Activate();
                GameManagersScript.CurrentCityObj.AddComponent<TrainingActivateObject>();
                GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_3;
                ChangeMaskSize(new Vector3(0.98f, 0.98f, 0.98f));
                // The dialog background is rebuilt from the Tip small texture with a centred
                // pivot; other steps switch between this and the Tip texture the same way.
                Texture2D texture = Resources.Load("Images/Tip small") as Texture2D;
                GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 150, 125);
                GetComponent<Animator>().Play("open");
                GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
                ArrowCanvas.gameObject.SetActive(true);
                GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
                Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-300, -375, 8494);
                ChangeArrowRotation(Arrow.transform.parent.gameObject, "right", true);
                storyStack[currentStory].GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
                storyStack[currentStory].AddComponent<BlickAnimation>();
                ActivationBlickAnimation(storyStack[currentStory]);
            }
            else if (GameManagersScript.CurrentScene == Scenes.Album)
            {
                // Only 120 with all five tutorials complete reaches the profile steps. With
                // WaitModalNickName set, the name field of the open profile modal is highlighted;
                // otherwise the profile modal is created and the step shows nothing more.
                if (currentStory == 120 && GameManagersScript.TutorialComplete[0] && GameManagersScript.TutorialComplete[1] && GameManagersScript.TutorialComplete[2] && GameManagersScript.TutorialComplete[3] && GameManagersScript.TutorialComplete[4])
                {
                    if (GameManagersScript.WaitModalNickName)
                    {//step in tutorial about edit name

                        Texture2D texture = Resources.Load("Images/Tip") as Texture2D;
                        GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));


                        clickOFF = false;
                        storyStack[currentStory] = GameObject.Find("UI/ProfileModalWindow(Clone)/ModalWindow/NameEdit");
                        storyStack[currentStory].AddComponent<TrainingMember>();
                        storyStack[currentStory].GetComponent<TrainingMember>().Activate();
                        GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_5;
                        GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 125);
                        GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().localScale = new Vector3(0.05f, 0.05f, 0.05f);
                        trainingMaskObject.transform.Find("Block1").GetComponent<RectTransform>().sizeDelta = new Vector2(-4042, -2752.625f);
                        trainingMaskObject.transform.Find("Block2").GetComponent<RectTransform>().sizeDelta = new Vector2(-4267, -2752.5f);
                        GetComponent<Animator>().Play("open");
                        GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
                        storyStack[currentStory].GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
                        storyStack[currentStory].AddComponent<BlickAnimation>();
                        ActivationBlickAnimation(storyStack[currentStory]);

                        ArrowCanvas.gameObject.SetActive(true);
                        GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
                        Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-425, 5, 0);
                        
                        ChangeArrowRotation(Arrow.transform.parent.gameObject, "right", true);
                        // Setting 110 makes the closing increment leave 111, which is in
                        // CloseAnimation's auto-advance list, so the avatar-edit step follows the
                        // name step on its own.
                        currentStory = 110;
                    }
                    else
                    {
                        ModalWindowsManager.CreateModalWindow(ModalWindowsType.ProfileModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform);
                    }
                    
                }
                else
                if (GameManagersScript.TutorialComplete[0] || GameManagersScript.TutorialComplete[1] || GameManagersScript.TutorialComplete[2] || GameManagersScript.TutorialComplete[3] || GameManagersScript.TutorialComplete[4])
                {
                    return;
                }
                else
                {
                    // With no tutorial done, the step points at the first image container. Any
                    // exception from the lookups is caught and logged, and the rest of PlayStory
                    // still runs, so currentStory advances either way.
                    try
                    {
                        currentStory = 2;
                        GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_4;
                        clickOFF = true;

                        GetComponent<Animator>().Play("open");
                        GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
                        ArrowCanvas.gameObject.SetActive(true);
                        GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
                        Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-780, 0, 0);
                        ChangeArrowRotation(Arrow.transform.parent.gameObject, "right", true);
                        storyStack[currentStory] = FindObjectOfType<ImageManagerScript>().imageContainers[0].transform.GetChild(0).GetChild(1).gameObject;
                        storyStack[currentStory].AddComponent<TrainingMember>();
                        storyStack[currentStory].GetComponent<TrainingMember>().Activate();
                        ChangeMaskSize(new Vector3(0.58f, 0.58f, 0.58f));
                    }
                    catch
                    {
                        DgLog.Log("Ошибка");
                    }

                }
            }
        }
        else if (currentStory == 3)
        {
            if (GameManagersScript.TutorialComplete[0] || GameManagersScript.TutorialComplete[1] || GameManagersScript.TutorialComplete[2] || GameManagersScript.TutorialComplete[3] || GameManagersScript.TutorialComplete[4])
            {
                return;
            }
            else
            {
                HideMask();
                storyStack[currentStory] = GameObject.Find("ImageContainerManager").GetComponent<ImageManagerScript>().imageContainers[0].GetComponent<ImageContainerScript>().complexityTypeImage.gameObject;
                storyStack[currentStory].AddComponent<TrainingMember>();
                storyStack[currentStory].GetComponent<TrainingMember>().Activate();
                ChangeMaskSize(new Vector3(0.55f, 0.55f, 1));
                savePosition = GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D;
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMin = new Vector2(1, 1);
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D -= new Vector3(0, 670, 0);
                GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = "null";
                clickOFF = true;
                GetComponent<Animator>().Play("open");
                GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
                GameManagersScript.BlockButtonMap = true;

                ArrowCanvas.gameObject.SetActive(true);
                GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
                Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-340, -435, 0);
                ChangeArrowRotation(Arrow.transform.parent.gameObject, "up", true);
                storyStack[currentStory].GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
                storyStack[currentStory].AddComponent<BlickAnimation>();
                ActivationBlickAnimation(storyStack[currentStory]);
            }
        }
        else if (currentStory == 4)
        {
            if (GameManagersScript.TutorialComplete[0] || GameManagersScript.TutorialComplete[1] || GameManagersScript.TutorialComplete[2] || GameManagersScript.TutorialComplete[3] || GameManagersScript.TutorialComplete[4])
            {
                return;
            }
            else
            if (Mode4 == false)
            {
                HideMask();
                GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = "null";
                clickOFF = true;
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = savePosition;
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
                storyStack[currentStory] = GameObject.Find("UI/UpperPanel/UIPanelTextBox (Life)/TextPanel");
                storyStack[currentStory].AddComponent<TrainingMember>();
                storyStack[currentStory].GetComponent<TrainingMember>().Activate();
                trainingMaskObject.GetComponent<RectTransform>().localScale = new Vector3(0.96f, 0.96f, 0.96f);
                GameObject mask = Instantiate(Resources.Load("Prefabs/Training/TrainingMask")) as GameObject;
                mask.transform.SetParent(transform.GetChild(0).transform);
                maskpack.Add(mask);
                mask.transform.position = GameObject.Find("UI/UpperPanel/UIPanelTextBox (Life)/ButtonPlus1/img02").transform.position;
                mask.GetComponent<Image>().sprite = GameObject.Find("UI/UpperPanel/UIPanelTextBox (Life)/ButtonPlus1/img02").GetComponent<Image>().sprite;
                mask.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                mask.GetComponent<RectTransform>().localScale = new Vector3(0.96f, 0.96f, 0.96f);
                mask = Instantiate(Resources.Load("Prefabs/Training/TrainingMask")) as GameObject;
                mask.transform.SetParent(transform.GetChild(0).transform);
                maskpack.Add(mask);
                mask.transform.position = GameObject.Find("UI/UpperPanel/UIPanelTextBox (Life)/smile/Image").transform.position;
                mask.GetComponent<Image>().sprite = GameObject.Find("UI/UpperPanel/UIPanelTextBox (Life)/smile/Image").GetComponent<Image>().sprite;
                mask.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                mask.GetComponent<RectTransform>().localScale = new Vector3(0.96f, 0.96f, 0.96f);
                GetComponent<Animator>().Play("open");
                GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
                ArrowCanvas.gameObject.SetActive(true);
                GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
                Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-565, 300, 0);
                ChangeArrowRotation(Arrow.transform.parent.gameObject, "up", true);
                storyStack[currentStory].GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
                storyStack[currentStory].AddComponent<BlickAnimation>();
                ActivationBlickAnimation(storyStack[currentStory]);
            }
            else
            if (Mode4 == true)
            {
                HideMask();
                GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_8;
                clickOFF = false;
                ArrowCanvas.gameObject.SetActive(true);
                GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
                Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(485, -375, 0);
                ChangeArrowRotation(Arrow.transform.parent.gameObject, "right", true);
                storyStack[currentStory].GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
                storyStack[currentStory].AddComponent<BlickAnimation>();
                ActivationBlickAnimation(storyStack[currentStory]);
            }
        }
        else if (currentStory == 101)
        {
            GameManagersScript.blockTrainingStory[3] = true;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = resultStr;
            clickOFF = false;
            ImageManagerScript IMS = FindObjectOfType<ImageManagerScript>();
            storyStack[currentStory] = FindObjectOfType<ImageManagerScript>().imageContainers[IMS.currentImageContainer].transform.GetChild(0).GetChild(1).gameObject;
            storyStack[currentStory].AddComponent<TrainingMember>();
            storyStack[currentStory].GetComponent<TrainingMember>().Activate();
            ChangeMaskSize(new Vector3(0.575f, .575f, .575f));
            FindObjectOfType<ImageManagerScript>().imageContainers[IMS.currentImageContainer].GetComponent<ImageContainerScript>().levelTypeImage.transform.parent.GetComponent<Animator>().Play("idle_alter");

            GameObject mask = Instantiate(Resources.Load("Prefabs/Training/TrainingMask")) as GameObject;
            mask.transform.SetParent(transform.GetChild(0).transform);
            maskpack.Add(mask);
            GameObject startlevelbutton = GameObject.FindGameObjectWithTag("startlevel");
            mask.GetComponent<Image>().sprite = startlevelbutton.GetComponent<Image>().sprite;
            mask.transform.localScale = new Vector3(0.24f, 0.33f, 1);
           mask.transform.position = startlevelbutton.transform.position;

            // After tutorial 0 but before tutorial 1, the helper and its text are mirrored by 180°
            // on Y and anchored bottom-left.
            if (GameManagersScript.TutorialComplete[0] && !GameManagersScript.TutorialComplete[1])
            {
                GameObject.Find("HelperBaba/HelperImage").transform.position = savePosition;
                GameObject.Find("HelperBaba").transform.localEulerAngles = new Vector3(0, 180, 0);
                GameObject.Find("HelperBaba/HelperImage").transform.localEulerAngles = new Vector3(0, 180, 0);
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 125);
                GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").transform.localEulerAngles = new Vector3(0, 180, 0);
                GameObject.Find("HelperBaba").GetComponent<Animator>().Play("openalter");
            }
            // Removes the first four children of the shared mask and of the new copy; both must
            // have at least four children or GetChild throws.
            for (int i = 0; i < 4; i++)
            {
                Destroy(trainingMaskObject.transform.GetChild(i).gameObject);
                Destroy(mask.transform.GetChild(i).gameObject);
            }
            GetComponent<Animator>().Play("openalter");
            ArrowCanvas.gameObject.SetActive(true);
            GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
            Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(485, -375, 0);
            ChangeArrowRotation(Arrow.transform.parent.gameObject, "right", true);
            startlevelbutton.GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
            startlevelbutton.AddComponent<BlickAnimation>();
            ActivationBlickAnimation(startlevelbutton);
        }
        else if (currentStory == 6)
        {
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, -8);
            CellGeneration CG = GameObject.Find("Background").GetComponent<CellGeneration>();
            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                CG.cellPack[i].GetComponent<CellOptions>().blockRotation = true;
            }
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_9;
            clickOFF = true;
            BloackMIC = true;
            viewImageOpen = false;
            HideMask();
            storyStack[currentStory] = GameObject.Find("UICanvas/StarsPanel/StepsMask");
            storyStack[currentStory].AddComponent<TrainingMember>();
            storyStack[currentStory].GetComponent<TrainingMember>().Activate();
            GetComponent<Animator>().Play("open");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
            ArrowCanvas.gameObject.SetActive(true);
            GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
            Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-565, -250, 0);
            ChangeArrowRotation(Arrow.transform.parent.gameObject, "left", true);
            if (ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC_WITHOUT_ROTATE)
            {
                currentStory = 94;
            }
        }
        else if (currentStory == 7 || currentStory == 18 || currentStory == 40 || currentStory == 50 || currentStory == 60)
        {
            BloackMIC = true;
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, -8);
            Texture2D texture = Resources.Load("Images/Tip small") as Texture2D;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite= Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            HideMask();
            // The helper names the level type using the localized prefix and LevelTypeDisplayName.
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = $"{GameManagersScript.Localization.TutorString_this} {LevelTypeDisplayName.GetDisplayLevelTypeName(ServerInteractionScript.CurrentLevel.Type)}.";
            clickOFF = true;
            // These entries are read without being assigned here, so storyStack must already hold
            // an object for 7, 18, 40, 50 and 60.
            storyStack[currentStory].AddComponent<TrainingMember>();
            storyStack[currentStory].GetComponent<TrainingMember>().Activate();
            GameObject.Find("HelperBaba/HelperImage").transform.localEulerAngles = new Vector3(0, 0, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").transform.localEulerAngles = new Vector3(0, 0, 0);
            ChangeMaskSizeRect(new Vector2(190, 190));

            GetComponent<Animator>().Play("open");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
            GameManagersScript.BlockControl = true;
            // The entry number is blocked now, before the SLIDE remap below changes it.
            GameManagersScript.blockTrainingStory[currentStory] = true;
            ChangeMaskSize(new Vector3(0.98f, 0.98f, 0.98f));

            MouseInputController MIC = GameObject.Find("GameController").GetComponent<MouseInputController>();
            // Each type has its own follow-up: SLIDE continues at 21 (the value plus the closing
            // increment); CLASSIC goes on to its own stories from 61, with the pieces blocked.
            if (ServerInteractionScript.CurrentLevel.Type == LevelType.SLIDE)
            {
                currentStory = 20;
            }
            else
            if (ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC||ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC_WITHOUT_ROTATE)
            {
                blockvisiblecellbutton = true;
                MIC.TutorialBlockPuzzleController = true;
                for (int i = 0; i < CG.cellPack.Count; i++)
                {
                    CG.cellPack[i].GetComponent<CellOptions>().blockInput = true;
                }
                FindObjectOfType<MouseInputController>().blockPuzzle = true;
            }
            viewImageOpen = false;
            // All three parts of the puzzle-type button blink together; OFF removes each one on
            // close.
            GameObject.Find("UICanvas/LowerPanel/PuzzleTypeButton/back").GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
            GameObject.Find("UICanvas/LowerPanel/PuzzleTypeButton/back").AddComponent<BlickAnimation>();
            ActivationBlickAnimation(GameObject.Find("UICanvas/LowerPanel/PuzzleTypeButton/back"));
            GameObject.Find("UICanvas/LowerPanel/PuzzleTypeButton/top").GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
            GameObject.Find("UICanvas/LowerPanel/PuzzleTypeButton/top").AddComponent<BlickAnimation>();
            ActivationBlickAnimation(GameObject.Find("UICanvas/LowerPanel/PuzzleTypeButton/top"));
            GameObject.Find("UICanvas/LowerPanel/PuzzleTypeButton/Image").GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
            GameObject.Find("UICanvas/LowerPanel/PuzzleTypeButton/Image").AddComponent<BlickAnimation>();
            ActivationBlickAnimation(GameObject.Find("UICanvas/LowerPanel/PuzzleTypeButton/Image"));
        }
        else if (currentStory == 8)
        {
            Texture2D texture = Resources.Load("Images/Tip") as Texture2D;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_10;
            clickOFF = true;
            CellGeneration CG = GameObject.Find("Background").GetComponent<CellGeneration>();
            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                CG.cellPack[i].GetComponent<CellOptions>().blockRotation = true;
            }
            GetComponent<Animator>().Play("open");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
            currentStory = 90;
            viewImageOpen = false;
        }
        else if (currentStory == 91)
        {
            Texture2D texture = Resources.Load("Images/Tip") as Texture2D;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite= Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_11;
            BloackMIC = false;
            clickOFF = false;
            CellGeneration CG = GameObject.Find("Background").GetComponent<CellGeneration>();
            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                CG.cellPack[i].GetComponent<CellOptions>().blockRotation = true;
            }
            storyStack[currentStory] = CG.cellPack[CG.sizeX * (CG.sizeY - 2) + 3];
            storyStack[currentStory].GetComponent<CellOptions>().blockRotation = false;
            storyStack[currentStory].AddComponent<TrainingMember>();
            storyStack[currentStory].GetComponent<TrainingMember>().Activate();
            ChangeMaskSize(new Vector3(1, 1, 1));
            ChangeMaskSizeRect(new Vector2(182, 182));
            

            GetComponent<Animator>().Play("open");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
            // The yellow board sits at the cell's x and y with z 500, is parented to UICanvas and
            // recorded in otherObjects so OFF removes it.
            GameObject yellowBoard = Instantiate(Resources.Load("YellowBoard")) as GameObject;
            yellowBoard.transform.position = new Vector3(storyStack[currentStory].transform.position.x, storyStack[currentStory].transform.position.y, 500);
            yellowBoard.transform.SetParent(GameObject.Find("UICanvas").transform);
            yellowBoard.transform.localScale = new Vector3(45, 45, 1);
            otherObjects.Add(yellowBoard);
            viewImageOpen = false;
            storyStack[currentStory].GetComponent<SpriteRenderer>().material = Resources.Load("Material/Emission") as Material;
            storyStack[currentStory].AddComponent<BlickAnimation>();
            ActivationBlickAnimation(storyStack[currentStory]);

            ArrowCanvas.gameObject.SetActive(true);
            GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
            Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 245, 0);
            ChangeArrowRotation(Arrow.transform.parent.gameObject, "down", true);
        }
        else if (currentStory == 92)
        {
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_12;
            BloackMIC = false;
            clickOFF = false;
            CellGeneration CG = GameObject.Find("Background").GetComponent<CellGeneration>();
            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                CG.cellPack[i].GetComponent<CellOptions>().blockRotation = true;
            }
            storyStack[currentStory] = CG.cellPack[CG.sizeX * (CG.sizeY - 2) + 2];
            storyStack[currentStory].GetComponent<CellOptions>().blockRotation = false;
            storyStack[currentStory].AddComponent<TrainingMember>();
            storyStack[currentStory].GetComponent<TrainingMember>().Activate();
            ChangeMaskSize(new Vector3(1, 1, 1));
            ChangeMaskSizeRect(new Vector2(182, 182));

            GetComponent<Animator>().Play("open");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
            GameObject yellowBoard = Instantiate(Resources.Load("YellowBoard")) as GameObject;
            otherObjects.Add(yellowBoard);
            yellowBoard.transform.SetParent(GameObject.Find("UICanvas").transform);
            yellowBoard.transform.localScale = new Vector3(45, 45, 1);
            yellowBoard.transform.position = storyStack[currentStory].transform.position;
            viewImageOpen = false;
            ArrowCanvas.gameObject.SetActive(true);
            GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
            Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-180, 245, 0);
            ChangeArrowRotation(Arrow.transform.parent.gameObject, "down", true);
            storyStack[currentStory].GetComponent<SpriteRenderer>().material = Resources.Load("Material/Emission") as Material;
            storyStack[currentStory].AddComponent<BlickAnimation>();
            ActivationBlickAnimation(storyStack[currentStory]);

        }
        else if (currentStory == 93)
        {
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_13;
            BloackMIC = false;
            clickOFF = false;
            CellGeneration CG = GameObject.Find("Background").GetComponent<CellGeneration>();
            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                CG.cellPack[i].GetComponent<CellOptions>().blockRotation = true;
            }
            storyStack[currentStory] = CG.cellPack[CG.sizeX * (CG.sizeY - 1) + 2];
            storyStack[currentStory].GetComponent<CellOptions>().blockRotation = false;
            storyStack[currentStory].AddComponent<TrainingMember>();
            storyStack[currentStory].GetComponent<TrainingMember>().Activate();
            ChangeMaskSize(new Vector3(1, 1, 1));
            ChangeMaskSizeRect(new Vector2(182, 182));
            GetComponent<Animator>().Play("open");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
            GameObject yellowBoard = Instantiate(Resources.Load("YellowBoard")) as GameObject;
            otherObjects.Add(yellowBoard);
            yellowBoard.transform.SetParent(GameObject.Find("UICanvas").transform);
            yellowBoard.transform.localScale = new Vector3(45, 45, 1);
            yellowBoard.transform.position = storyStack[currentStory].transform.position;
            viewImageOpen = false;
            ArrowCanvas.gameObject.SetActive(true);
            GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
            Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-180, 185, 0);
            ChangeArrowRotation(Arrow.transform.parent.gameObject, "up", true);
            storyStack[currentStory].GetComponent<SpriteRenderer>().material = Resources.Load("Material/Emission") as Material;
            storyStack[currentStory].AddComponent<BlickAnimation>();
            ActivationBlickAnimation(storyStack[currentStory]);
        }
        else if (currentStory == 94)
        {
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_14;
            BloackMIC = false;
            clickOFF = false;
            CellGeneration CG = FindObjectOfType<CellGeneration>();
            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                CG.cellPack[i].GetComponent<CellOptions>().blockRotation = true;
            }
            storyStack[currentStory] = CG.cellPack[CG.sizeX * (CG.sizeY - 1) + 3];
            storyStack[currentStory].GetComponent<CellOptions>().blockRotation = false;
            storyStack[currentStory].AddComponent<TrainingMember>();
            storyStack[currentStory].GetComponent<TrainingMember>().Activate();
            ChangeMaskSize(new Vector3(1, 1, 1));
            ChangeMaskSizeRect(new Vector2(182, 182));
            GetComponent<Animator>().Play("open");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
            GameObject yellowBoard = Instantiate(Resources.Load("YellowBoard")) as GameObject;
            otherObjects.Add(yellowBoard);
            yellowBoard.transform.SetParent(GameObject.Find("UICanvas").transform);
            yellowBoard.transform.localScale = new Vector3(45, 45, 1);
            yellowBoard.transform.position = storyStack[currentStory].transform.position;
            viewImageOpen = true;
            ArrowCanvas.gameObject.SetActive(true);
            GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
            Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 185, 0);
            ChangeArrowRotation(Arrow.transform.parent.gameObject, "up", true);
            storyStack[currentStory].GetComponent<SpriteRenderer>().material = Resources.Load("Material/Emission") as Material;
            storyStack[currentStory].AddComponent<BlickAnimation>();
            ActivationBlickAnimation(storyStack[currentStory]);


        }
        else if (currentStory == 95)
        {
            if (ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC)
            {
                CellGeneration CG = FindObjectOfType<CellGeneration>();
                for (int i = 0; i < CG.cellPack.Count; i++)
                {
                    CG.cellPack[i].GetComponent<CellOptions>().blockRotation = false;
                    CG.cellPack[i].GetComponent<BoxCollider>().enabled = true;
                }
                if (ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC)
                {
                    BloackMIC = false;
                }
            }
            if (ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC_WITHOUT_ROTATE)
            {
                Texture2D texture = Resources.Load("Images/Tip") as Texture2D;
                GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                BloackMIC = true;
                clickOFF = false;
                GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_15;
                GameObject.Find("TrainingCanvas/TrainingPanel/TrainingMask").transform.GetChild(0).transform.GetComponent<RectTransform>().anchoredPosition3D += new Vector3(155,0,0);
                GameObject.Find("TrainingCanvas/TrainingPanel/TrainingMask").transform.GetChild(1).transform.GetComponent<RectTransform>().anchoredPosition3D += new Vector3(-155, 0, 0);
                GameObject.Find("TrainingCanvas/TrainingPanel/TrainingMask").transform.GetChild(2).transform.GetComponent<RectTransform>().anchoredPosition3D += new Vector3(0, 155, 0);
                GameObject.Find("TrainingCanvas/TrainingPanel/TrainingMask").transform.GetChild(3).transform.GetComponent<RectTransform>().anchoredPosition3D += new Vector3(0, -155, 0);
                storyStack[currentStory] = GameObject.Find("UICanvas/LowerPanel/PuzzleTypeButton/back");
                storyStack[currentStory].AddComponent<TrainingMember>();
                storyStack[currentStory].GetComponent<TrainingMember>().Activate();

                ChangeMaskSize(new Vector3(0.5f, .5f, .5f));
                GetComponent<Animator>().Play("open");
                GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
                currentStory = 50;
                viewImageOpen = true;
                ArrowCanvas.gameObject.SetActive(true);
                GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
                Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-600, -420, 0);
                ChangeArrowRotation(Arrow.transform.parent.gameObject, "left", true);
                // The object tagged viewFullImage must have at least three children; each gets the
                // Emission material and a blink, and the blink chain is then started.
                GameObject Obj = GameObject.FindGameObjectWithTag("viewFullImage");
                for (int i = 0; i < 3; i++)
                {
                    Obj.transform.GetChild(i).gameObject.GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
                    Obj.transform.GetChild(i).gameObject.AddComponent<BlickAnimation>();
                    ActivationBlickAnimation(Obj.transform.GetChild(i).gameObject);
                }
                IEviewFullImage = BacklightButtonViewFullImage();
                StartCoroutine(IEviewFullImage);
            }
        }
        else if(currentStory==11)
        {
            HideMask();
            MouseInputController MIC = GameObject.Find("GameController").GetComponent<MouseInputController>();
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = "У тебя есть еще " + (MIC.stepstart - MIC.step) + " шагов. Собери картинку целиком, чтобы пройти уровень и получить награду. Ты справишься!";
            clickOFF = true;
            GameManagersScript.BlockControl = false;
            CellGeneration CG = FindObjectOfType<CellGeneration>();
            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                CG.cellPack[i].GetComponent<CellOptions>().blockRotation = false;
                CG.cellPack[i].GetComponent<BoxCollider>().enabled = true;
            }
            GameObject.Find("HelperBaba/HelperImage").transform.localEulerAngles = new Vector3(0, 0, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").transform.localEulerAngles = new Vector3(0, 0, 0);
            ChangeMaskSize(new Vector3(1, 1, 1));
            storyStack[currentStory] = GameObject.Find("UICanvas/StarsPanel/StepsMask");
            storyStack[currentStory].AddComponent<TrainingMember>();
            storyStack[currentStory].GetComponent<TrainingMember>().Activate();
            GetComponent<Animator>().Play("open");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
            viewImageOpen = true;
            ArrowCanvas.gameObject.SetActive(true);
            GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
            Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-565, -215, 0);
            ChangeArrowRotation(Arrow.transform.parent.gameObject, "left", true);
            GameObject obj = GameObject.FindGameObjectWithTag("steps").transform.GetChild(0).gameObject;
            obj.GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
            obj.AddComponent<BlickAnimation>();
            ActivationBlickAnimation(obj);
            obj = GameObject.FindGameObjectWithTag("steps").transform.GetChild(1).gameObject;
            obj.GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
            obj.AddComponent<BlickAnimation>();
            ActivationBlickAnimation(obj);
        }

        else if (currentStory == 12)
        {
            if (GameManagersScript.FirstWinModal == false)
            {
                GameManagersScript.FirstWinModal = true;
                Texture2D texture = Resources.Load("Images/Tip") as Texture2D;
                GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite= Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                HideMask();
                GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_16;
                clickOFF = false;
                GameObject.Find("HelperBaba/HelperImage").transform.localEulerAngles = new Vector3(0, 0, 0);
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
                GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").transform.localEulerAngles = new Vector3(0, 0, 0);

                GameObject mask = Instantiate(Resources.Load("Prefabs/Training/TrainingMask")) as GameObject;
                mask.transform.SetParent(transform.GetChild(0).transform);
                maskpack.Add(mask);
                mask.GetComponent<Image>().sprite = GameObject.Find("UICanvas/WinModalWindow(Clone)/ModalBase/LootPanel").GetComponent<Image>().sprite;
                mask.transform.position = GameObject.Find("UICanvas/WinModalWindow(Clone)/ModalBase/LootPanel").transform.position;
                mask.GetComponent<RectTransform>().sizeDelta = new Vector2(321.27f, 151.55f);
                mask.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                mask.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-103.44f, -175.56f, 0);
                mask = Instantiate(Resources.Load("Prefabs/Training/TrainingMask")) as GameObject;
                mask.transform.SetParent(transform.GetChild(0).transform);
                maskpack.Add(mask);
                mask.GetComponent<Image>().sprite = GameObject.Find("UICanvas/WinModalWindow(Clone)/ModalBase/LootPanel/Puzzle_coin (1)/Puzzlecoin").GetComponent<Image>().sprite;
                mask.transform.position = GameObject.Find("UICanvas/WinModalWindow(Clone)/ModalBase/LootPanel/Puzzle_coin (1)/Puzzlecoin").transform.position;
                mask.GetComponent<RectTransform>().sizeDelta = new Vector2(185, 185);
                mask.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-2, 388, 0);

                GetComponent<Animator>().Play("open");
                GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
                StartCoroutine(ActivateClickOFF(1));
                mask = GameObject.Find("UICanvas/WinModalWindow(Clone)/ModalBase/LootPanel/Puzzle_coin (1)/Puzzlecoin");
                mask.GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
                mask.AddComponent<BlickAnimation>();
                ActivationBlickAnimation(mask);
            }
        }
        else if (currentStory == 13)
        {
            GameManagersScript.blockTrainingStory[12] = true;
            if (!GameManagersScript.TutorialComplete[1])
            {
                GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_17;
                clickOFF = false;
                // A tap cannot close this step during its first second; ActivateClickOFF turns
                // clickOFF on after that.
                StartCoroutine(ActivateClickOFF(1));
                GameObject.Find("HelperBaba/HelperImage").transform.localEulerAngles = new Vector3(0, 0, 0);
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
                GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").transform.localEulerAngles = new Vector3(0, 0, 0);
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().localScale = new Vector3(0.05f, 0.05f, 0.05f);
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 485, 125);
                storyStack[currentStory] = GameObject.Find("UICanvas/WinModalWindow(Clone)/ModalBase/InfoButton/Did_You Know_button_Prefab/Did_you_know_button_side").gameObject;
                storyStack[currentStory].AddComponent<TrainingMember>();
                storyStack[currentStory].GetComponent<TrainingMember>().Activate();
                ChangeMaskRectSize(725, 190);
                GetComponent<Animator>().Play("open");
                GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
                trainingMaskObject.transform.Find("Block1").GetComponent<RectTransform>().sizeDelta = new Vector2(-4344, -2752.625f);
                trainingMaskObject.transform.Find("Block2").GetComponent<RectTransform>().sizeDelta = new Vector2(-4134, -2728.5f);
                ArrowCanvas.gameObject.SetActive(true);
                GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
                Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-325, -210, 0);
                ChangeArrowRotation(Arrow.transform.parent.gameObject, "right", true);
                storyStack[currentStory].GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
                storyStack[currentStory].AddComponent<BlickAnimation>();
                ActivationBlickAnimation(storyStack[currentStory]);
                storyStack[currentStory] = GameObject.Find("UICanvas/WinModalWindow(Clone)/ModalBase/InfoButton/Did_You Know_button_Prefab/Did_you_know_button_top").gameObject;
                storyStack[currentStory].GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
                storyStack[currentStory].AddComponent<BlickAnimation>();
                ActivationBlickAnimation(storyStack[currentStory]);



            }
        }
        else if (currentStory == 85)
        {
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_18;
            clickOFF = false;
            storyStack[currentStory] = GameObject.Find("UICanvas/WinModalWindow(Clone)/NextButton/icon").gameObject;
            storyStack[currentStory].AddComponent<TrainingMember>();
            storyStack[currentStory].GetComponent<TrainingMember>().Activate();
            StartCoroutine(ActivateClickOFF(1));
            storyStack[currentStory].GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
            storyStack[currentStory].AddComponent<BlickAnimation>();
            ActivationBlickAnimation(storyStack[currentStory]);
            storyStack[currentStory].GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
            storyStack[currentStory].AddComponent<BlickAnimation>();
            ActivationBlickAnimation(storyStack[currentStory]);
        }
        else if (currentStory == 14)
        {
            LoseModalScript LMS = FindObjectOfType<LoseModalScript>();
            if (LMS != null)
            {
                Texture2D texture = Resources.Load("Images/Tip") as Texture2D;
                GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                HideMask();
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = savePosition;
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
                GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_19;
                storyStack[currentStory] = GameObject.Find("UICanvas/LoseModalWindow(Clone)/BackgroundPanel/ContinuePanel/ContinueButton/Image").gameObject;
                storyStack[currentStory].AddComponent<TrainingMember>();
                storyStack[currentStory].GetComponent<TrainingMember>().Activate();
                trainingMaskObject.GetComponent<RectTransform>().localScale = new Vector3(.98f, .98f, .98f);
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().localScale = new Vector3(0.05f, 0.05f, 0.05f);
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 485, 125);
                clickOFF = false;
                GetComponent<Animator>().Play("open");
                GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
                storyStack[currentStory].GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
                storyStack[currentStory].AddComponent<BlickAnimation>();
                ActivationBlickAnimation(storyStack[currentStory]);
                ContinueButtonActive = true;
                ArrowCanvas.gameObject.SetActive(true);
                GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
                Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-115, -170, 0);
                ChangeArrowRotation(Arrow.transform.parent.gameObject, "right", true);
            }
        }
        else if (currentStory == 20)
        {
            Texture2D texture = Resources.Load("Images/Tip") as Texture2D;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite= Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            CellGeneration CG = GameObject.Find("Background").GetComponent<CellGeneration>();
            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                CG.cellPack[i].GetComponent<CellOptions>().blockSwipe = true;
            }
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_20;
            clickOFF = true;
            GetComponent<Animator>().Play("open");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
            viewImageOpen = false;
        }
        else if (currentStory == 21)
        {
            CellGeneration CG = GameObject.Find("Background").GetComponent<CellGeneration>();
            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                CG.cellPack[i].GetComponent<CellOptions>().blockSwipe = true;
            }
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_21;
            clickOFF = false;
            BloackMIC = false;
            storyStack[currentStory] = GameObject.Find("CellSprite(Clone) 21");
            storyStack[currentStory].GetComponent<CellOptions>().blockSwipe = false;
            storyStack[currentStory].AddComponent<TrainingMember>();
            storyStack[currentStory].GetComponent<TrainingMember>().Activate();
            trainingMaskObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
            storyStack[currentStory].GetComponent<SpriteRenderer>().material = Resources.Load("Material/Emission") as Material;
            storyStack[currentStory].AddComponent<BlickAnimation>();
            ActivationBlickAnimation(storyStack[currentStory]);
            GameObject mask = Instantiate(Resources.Load("Prefabs/Training/TrainingMask")) as GameObject;
            mask.transform.SetParent(transform.GetChild(0).transform);
            maskpack.Add(mask);
            mask.transform.position = GameObject.Find("Background").GetComponent<CellGeneration>().blackObject.transform.position;
            mask.GetComponent<Image>().sprite = GameObject.Find("CellSprite(Clone) 21").GetComponent<SpriteRenderer>().sprite;
            mask.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
            mask.GetComponent<RectTransform>().localScale = new Vector3(2.7f, 2.7f, 2.7f);
            GameObject.Find("HelperBaba/HelperImage").transform.localEulerAngles = new Vector3(0, 180, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").transform.localEulerAngles = new Vector3(0, 180, 0);
            // The tip arrow sits 1.35 units left of the cell and is rotated 180° on z; it goes
            // into otherObjects so OFF removes it.
            GameObject obj = Instantiate(Resources.Load("Prefabs/Training/Tip_Arrow")) as GameObject;
            obj.transform.SetParent(GameObject.Find("UICanvas").transform);
            otherObjects.Add(obj);
            obj.transform.localScale = new Vector3(1, 1, 1);
            obj.transform.position = storyStack[currentStory].transform.position + new Vector3(-1.35f, 0, 0);
            obj.transform.localEulerAngles = new Vector3(0, 0, 180);
            obj.GetComponent<Image>().SetNativeSize();
            obj.GetComponent<RectTransform>().localScale = new Vector3(0.5f, 0.5f, 0.5f);
            ChangeArrowRotation(obj, "left", false);
            GetComponent<Animator>().Play("openalter");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("openalter");
            viewImageOpen = false;
        }
        else if (currentStory == 22)
        {
            Texture2D texture = Resources.Load("Images/Tip small") as Texture2D;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            CellGeneration CG = GameObject.Find("Background").GetComponent<CellGeneration>();
            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                CG.cellPack[i].GetComponent<CellOptions>().blockSwipe = true;
            }
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_23;
            clickOFF = false;
            BloackMIC = false;
            storyStack[currentStory] = GameObject.Find("CellSprite(Clone) 22");
            storyStack[currentStory].GetComponent<CellOptions>().blockSwipe = false;
            storyStack[currentStory].AddComponent<TrainingMember>();
            storyStack[currentStory].GetComponent<TrainingMember>().Activate();
            trainingMaskObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
            storyStack[currentStory].GetComponent<SpriteRenderer>().material = Resources.Load("Material/Emission") as Material;
            storyStack[currentStory].AddComponent<BlickAnimation>();
            ActivationBlickAnimation(storyStack[currentStory]);
            GameObject mask = Instantiate(Resources.Load("Prefabs/Training/TrainingMask")) as GameObject;
            mask.transform.SetParent(transform.GetChild(0).transform);
            maskpack.Add(mask);
            mask.transform.position = GameObject.Find("Background").GetComponent<CellGeneration>().blackObject.transform.position;
            mask.GetComponent<Image>().sprite = GameObject.Find("CellSprite(Clone) 21").GetComponent<SpriteRenderer>().sprite;
            mask.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
            mask.GetComponent<RectTransform>().localScale = new Vector3(2.7f, 2.7f, 2.7f);
            GameObject.Find("HelperBaba/HelperImage").transform.localEulerAngles = new Vector3(0, 180, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").transform.localEulerAngles = new Vector3(0, 180, 0);
            
            GameObject obj = Instantiate(Resources.Load("Prefabs/Training/Tip_Arrow")) as GameObject;
            obj.transform.SetParent(GameObject.Find("UICanvas").transform);
            otherObjects.Add(obj);
            obj.transform.localScale = new Vector3(1, 1, 1);
            obj.transform.position = storyStack[currentStory].transform.position + new Vector3(-1.35f, 0, 0);
            obj.transform.localEulerAngles = new Vector3(0, 0, 180);
            obj.GetComponent<Image>().SetNativeSize();
            obj.GetComponent<RectTransform>().localScale = new Vector3(0.5f, 0.5f, 0.5f);
            ChangeArrowRotation(obj, "left", false);
            GetComponent<Animator>().Play("openalter");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("openalter");
            viewImageOpen = false;
        }
        else if (currentStory == 23)
        {
            CellGeneration CG = GameObject.Find("Background").GetComponent<CellGeneration>();
            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                CG.cellPack[i].GetComponent<CellOptions>().blockSwipe = true;
            }
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_24;
            clickOFF = false;
            BloackMIC = false;
            storyStack[currentStory] = GameObject.Find("CellSprite(Clone) 23");
            storyStack[currentStory].GetComponent<CellOptions>().blockSwipe = false;
            storyStack[currentStory].AddComponent<TrainingMember>();
            storyStack[currentStory].GetComponent<TrainingMember>().Activate();
            trainingMaskObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
            storyStack[currentStory].GetComponent<SpriteRenderer>().material = Resources.Load("Material/Emission") as Material;
            storyStack[currentStory].AddComponent<BlickAnimation>();
            ActivationBlickAnimation(storyStack[currentStory]);
            GameObject mask = Instantiate(Resources.Load("Prefabs/Training/TrainingMask")) as GameObject;
            mask.transform.SetParent(transform.GetChild(0).transform);
            maskpack.Add(mask);
            mask.transform.position = GameObject.Find("Background").GetComponent<CellGeneration>().blackObject.transform.position;
            mask.GetComponent<Image>().sprite = GameObject.Find("CellSprite(Clone) 21").GetComponent<SpriteRenderer>().sprite;
            mask.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
            mask.GetComponent<RectTransform>().localScale = new Vector3(2.7f, 2.7f, 2.7f);
            GameObject.Find("HelperBaba/HelperImage").transform.localEulerAngles = new Vector3(0, 180, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").transform.localEulerAngles = new Vector3(0, 180, 0);
            GameObject Obj = Instantiate(Resources.Load("Prefabs/Training/Tip_Arrow")) as GameObject;
            Obj.transform.SetParent(GameObject.Find("UICanvas").transform);
            otherObjects.Add(Obj);
            Obj.transform.localScale = new Vector3(1, 1, 1);
            Obj.transform.position = storyStack[currentStory].transform.position + new Vector3(-1.35f, 0, 0);
            Obj.transform.localEulerAngles = new Vector3(0, 0, 180);
            Obj.GetComponent<Image>().SetNativeSize();
            Obj.GetComponent<RectTransform>().localScale = new Vector3(0.5f, 0.5f, 0.5f);
            ChangeArrowRotation(Obj, "left", false);
            GetComponent<Animator>().Play("openalter");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("openalter");
            viewImageOpen = true;
            IEviewFullImage= BacklightButtonViewFullImage();
            StartCoroutine(IEviewFullImage);
        }
        else if (currentStory == 30)
        {
            Texture2D texture = Resources.Load("Images/Tip small") as Texture2D;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite= Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            storyStack[currentStory].AddComponent<TrainingMember>();
            storyStack[currentStory].GetComponent<TrainingMember>().Activate();
            clickOFF = false;
            GameObject.Find("HelperBaba/HelperImage").transform.localEulerAngles = new Vector3(0, 0, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").transform.localEulerAngles = new Vector3(0, 0, 0);
            trainingMaskObject.GetComponent<RectTransform>().localScale = new Vector3(.96f, .96f, .96f);
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text=GameManagersScript.Localization.TutorString_25;
            GetComponent<Animator>().Play("open");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
            GameManagersScript.BlockButtonMap = false;
            GameManagersScript.BlockAlbumControl = false;
            GameObject obj = GameObject.Find("UI/LowerPanel/PlanetButton/Image");
            obj.GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
            obj.AddComponent<BlickAnimation>();
            ActivationBlickAnimation(obj);
            obj = GameObject.Find("UI/LowerPanel/PlanetButton/Image (1)");
            obj.GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
            obj.AddComponent<BlickAnimation>();
            ActivationBlickAnimation(obj);
            ArrowCanvas.gameObject.SetActive(true);
            GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
            Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-760, -140, 0);
            ChangeArrowRotation(Arrow.transform.parent.gameObject, "down", true);
        }
        else if (currentStory == 35)
        {
            Texture2D texture = Resources.Load("Images/Tip small") as Texture2D;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            HideMask();
            clickOFF = true;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_27;
            GetComponent<Animator>().Play("open");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
            GameManagersScript.BlockControl = false;
            GameManagersScript.BlockCameraControl = true;
            GameManagersScript.BlockWorldTap = false;
            FindObjectOfType<CameraController>().SetCameraOnPoint(new Vector2(1.083f, 14.44f), 6);
            GameManagersScript.BlockBuyTickets = true;
            GameManagersScript.BlockBuyTransport = true;
        }
        else if (currentStory == 41)
        {
            Texture2D texture = Resources.Load("Images/Tip") as Texture2D;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_26;
            clickOFF = true;
            BlockSwitchFirstMove = true;
            GetComponent<Animator>().Play("open");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
            viewImageOpen = false;
        }
        else if (currentStory == 42)
        {
            HideMask();
            CellGeneration CG = GameObject.Find("Background").GetComponent<CellGeneration>();
            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                CG.cellPack[i].GetComponent<CellOptions>().blockSwipe = true;
            }
            GameObject.Find("HelperBaba/HelperImage").transform.localEulerAngles = new Vector3(0, 180, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").transform.localEulerAngles = new Vector3(0, 180, 0);
            GameObject.Find("CellSprite(Clone) 14").GetComponent<CellOptions>().blockSwipe = false;
            GameObject.Find("CellSprite(Clone) 24").GetComponent<CellOptions>().blockSwipe = false;
            GameObject mask = Instantiate(Resources.Load("Prefabs/Training/TrainingMask")) as GameObject;
            mask.transform.SetParent(transform.GetChild(0).transform);
            maskpack.Add(mask);
            mask.transform.position = GameObject.Find("CellSprite(Clone) 14").transform.position;
            mask.GetComponent<Image>().sprite = GameObject.Find("CellSprite(Clone) 14").GetComponent<SpriteRenderer>().sprite;
            mask.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
            mask.GetComponent<RectTransform>().localScale = new Vector3(2.7f, 2.7f, 2.7f);
            mask = Instantiate(Resources.Load("Prefabs/Training/TrainingMask")) as GameObject;
            mask.transform.SetParent(transform.GetChild(0).transform);
            maskpack.Add(mask);
            mask.transform.position = GameObject.Find("CellSprite(Clone) 24").transform.position;
            mask.GetComponent<Image>().sprite = GameObject.Find("CellSprite(Clone) 24").GetComponent<SpriteRenderer>().sprite;
            mask.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
            mask.GetComponent<RectTransform>().localScale = new Vector3(2.7f, 2.7f, 2.7f);
            GameObject tipArrow = Instantiate(Resources.Load("Prefabs/Training/Tip_Arrow")) as GameObject;
            tipArrow.transform.SetParent(GameObject.Find("UICanvas").transform);
            otherObjects.Add(tipArrow);
            tipArrow.transform.localScale = new Vector3(1, 1, 1);
            tipArrow.transform.position = GameObject.Find("CellSprite(Clone) 24").transform.position + new Vector3(0, 1.35f, 0);
            tipArrow.transform.localEulerAngles = new Vector3(0, 0, -90);
            tipArrow.GetComponent<Image>().SetNativeSize();
            tipArrow.GetComponent<RectTransform>().localScale = new Vector3(0.5f, 0.5f, 0.5f);
            ChangeArrowRotation(tipArrow, "down", false);
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_40;
            clickOFF = false;
            BloackMIC = false;
            GetComponent<Animator>().Play("openalter");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("openalter");
            viewImageOpen = false;
            GameObject obj = GameObject.Find("CellSprite(Clone) 24");
            obj.GetComponent<SpriteRenderer>().material = Resources.Load("Material/Emission") as Material;
            obj.AddComponent<BlickAnimation>();
            ActivationBlickAnimation(obj);
            obj = GameObject.Find("CellSprite(Clone) 14");
            obj.GetComponent<SpriteRenderer>().material = Resources.Load("Material/Emission") as Material;
            obj.AddComponent<BlickAnimation>();
            ActivationBlickAnimation(obj);
        }
        else if (currentStory == 43)
        {
            CellGeneration CG = GameObject.Find("Background").GetComponent<CellGeneration>();
            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                CG.cellPack[i].GetComponent<CellOptions>().blockSwipe = false;
            }
            BlockSwitchFirstMove = false;
            viewImageOpen = true;
            clickOFF = true;
            IEviewFullImage = BacklightButtonViewFullImage();
            StartCoroutine(IEviewFullImage);

        }
        else if (currentStory == 51)
        {
            BloackMIC = false;
            Texture2D texture = Resources.Load("Images/Tip") as Texture2D;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            HideMask();
            CellGeneration CG = GameObject.Find("Background").GetComponent<CellGeneration>();
            MouseInputController MIC = GameObject.Find("GameController").GetComponent<MouseInputController>();
            MIC.TutorialBlockPuzzleController = true;
            MIC.TutorialPuzzleActive = true;
            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                CG.cellPack[i].GetComponent<CellOptions>().blockInput = true;
            }
            GameObject target = CG.TutorialPuzzleTarget;
            target.GetComponent<CellOptions>().blockInput = false;
            FindObjectOfType<MouseInputController>().blockPuzzle = true;
            // blockPuzzle is raised now and lowered 0.1 s later by ActivateBlockPuzzle.
            StartCoroutine(ActivateBlockPuzzle());
            GameObject.Find("HelperBaba/HelperImage").transform.localEulerAngles = new Vector3(0, 180, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").transform.localEulerAngles = new Vector3(0, 180, 0);
            GameObject mask = Instantiate(Resources.Load("Prefabs/Training/TrainingMask")) as GameObject;
            mask.transform.SetParent(transform.GetChild(0).transform);
            maskpack.Add(mask);
            mask.transform.position = target.transform.position;
            mask.GetComponent<Image>().sprite = Resources.Load<Sprite>("Interface/СircleMask");
            mask.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
            mask.GetComponent<RectTransform>().localScale = new Vector3(3, 3, 3);
            mask = Instantiate(Resources.Load("Prefabs/Training/TrainingMask")) as GameObject;
            mask.transform.SetParent(transform.GetChild(0).transform);
            maskpack.Add(mask);
            mask.transform.position = target.GetComponent<CellOptions>().StatusOriginPosition;
            mask.GetComponent<Image>().sprite = Resources.Load<Sprite>("Interface/СircleMask");
            mask.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
            mask.GetComponent<RectTransform>().localScale = new Vector3(1.75f, 1.75f, 1.75f);
            // When the origin mask is at or below y 0 the helper moves up (485), otherwise it
            // stays low (0), keeping it off the opened spots.
            if (mask.transform.position.y <= 0)
            {
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 485, 125);
            }
            else
            {
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 125);
            }
            MIC.TutorialBlockPuzzleController = true;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_29;
            clickOFF = false;
            GetComponent<Animator>().Play("openalter");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("openalter");
            target.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().material = Resources.Load("Material/Emission") as Material;
            target.transform.GetChild(0).transform.GetChild(0).gameObject.AddComponent<BlickAnimation>();
            ActivationBlickAnimation(target.transform.GetChild(0).transform.GetChild(0).gameObject);
        }
        else if (currentStory == 52)
        {
            HideMask();
            BloackMIC = false;
            CellGeneration CG = GameObject.Find("Background").GetComponent<CellGeneration>();
            MouseInputController MIC = GameObject.Find("GameController").GetComponent<MouseInputController>();
            MIC.TutorialBlockPuzzleController = true;
            MIC.TutorialBlockPuzzle = false;
            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                CG.cellPack[i].GetComponent<CellOptions>().blockInput = true;
            }
            // Searches a sphere of radius globalCellSizeY around the cell panel on layerMask[0];
            // the first collider carrying CellOptions becomes the target. If none qualifies, the
            // previous TutorialPuzzleTarget is kept.
            Collider[] colliders = Physics.OverlapSphere(CG.CellPanel.transform.position, CG.globalCellSizeY, layerMask[0].value);
            foreach (Collider collider in colliders)
            {
                if (collider.GetComponent<CellOptions>() != null)
                {
                    CG.TutorialPuzzleTarget = collider.gameObject;
                    break;

                }
            }
            GameObject target = CG.TutorialPuzzleTarget;
            target.GetComponent<CellOptions>().blockInput = false;
            FindObjectOfType<MouseInputController>().blockPuzzle = true;
            StartCoroutine(ActivateBlockPuzzle());
            GameObject.Find("HelperBaba/HelperImage").transform.localEulerAngles = new Vector3(0, 180, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").transform.localEulerAngles = new Vector3(0, 180, 0);
            GameObject mask = Instantiate(Resources.Load("Prefabs/Training/TrainingMask")) as GameObject;
            mask.transform.SetParent(transform.GetChild(0).transform);
            maskpack.Add(mask);
            mask.transform.position = target.transform.position;
            mask.GetComponent<Image>().sprite = Resources.Load<Sprite>("Interface/СircleMask");
            mask.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
            mask.GetComponent<RectTransform>().localScale = new Vector3(3, 3, 3);
            mask = Instantiate(Resources.Load("Prefabs/Training/TrainingMask")) as GameObject;
            mask.transform.SetParent(transform.GetChild(0).transform);
            maskpack.Add(mask);
            mask.transform.position = target.GetComponent<CellOptions>().StatusOriginPosition;
            mask.GetComponent<Image>().sprite = Resources.Load<Sprite>("Interface/СircleMask");
            mask.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
            mask.GetComponent<RectTransform>().localScale = new Vector3(1.75f, 1.75f, 1.75f);
            if (mask.transform.position.y <= 0)
            {
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 485, 125);
            }
            else
            {
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 125);
            }
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_30;
            clickOFF = false;
            GetComponent<Animator>().Play("openalter");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("openalter");
            target.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().material = Resources.Load("Material/Emission") as Material;
            target.transform.GetChild(0).transform.GetChild(0).gameObject.AddComponent<BlickAnimation>();
            ActivationBlickAnimation(target.transform.GetChild(0).transform.GetChild(0).gameObject);
        }
        else if (currentStory == 53)
        {
            HideMask();
            CellGeneration CG = GameObject.Find("Background").GetComponent<CellGeneration>();
            MouseInputController MIC = GameObject.Find("GameController").GetComponent<MouseInputController>();
            MIC.TutorialBlockPuzzleController = false;
            MIC.TutorialPuzzleActive = false;

            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                CG.cellPack[i].GetComponent<CellOptions>().blockInput = false;
            }
            MIC.TutorialBlockPuzzleController = false;
            clickOFF = true;
            viewImageOpen = true;
            blockvisiblecellbutton = false;
            IEviewFullImage = BacklightButtonViewFullImage();
            StartCoroutine(IEviewFullImage);
        }
        else if (currentStory == 61)
        {
            Texture2D texture = Resources.Load("Images/Tip") as Texture2D;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            HideMask();
            BloackMIC = false;
            CellGeneration CG = GameObject.Find("Background").GetComponent<CellGeneration>();
            MouseInputController MIC = GameObject.Find("GameController").GetComponent<MouseInputController>();
            MIC.TutorialBlockPuzzleController = true;
            MIC.TutorialPuzzleActive = true;
            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                CG.cellPack[i].GetComponent<CellOptions>().blockInput = true;
            }
            GameObject target = CG.TutorialPuzzleTarget;
            target.GetComponent<CellOptions>().blockInput = false;
            FindObjectOfType<MouseInputController>().blockPuzzle = true;
            StartCoroutine(ActivateBlockPuzzle());
            GameObject.Find("HelperBaba/HelperImage").transform.localEulerAngles = new Vector3(0, 180, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").transform.localEulerAngles = new Vector3(0, 180, 0);
            GameObject mask = Instantiate(Resources.Load("Prefabs/Training/TrainingMask")) as GameObject;
            mask.transform.SetParent(transform.GetChild(0).transform);
            maskpack.Add(mask);
            mask.transform.position = target.transform.position;
            mask.GetComponent<Image>().sprite = Resources.Load<Sprite>("Interface/СircleMask");
            mask.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
            mask.GetComponent<RectTransform>().localScale = new Vector3(3, 3, 3);
            mask = Instantiate(Resources.Load("Prefabs/Training/TrainingMask")) as GameObject;
            mask.transform.SetParent(transform.GetChild(0).transform);
            maskpack.Add(mask);
            mask.transform.position = target.GetComponent<CellOptions>().StatusOriginPosition;
            mask.GetComponent<Image>().sprite = Resources.Load<Sprite>("Interface/СircleMask");
            mask.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
            mask.GetComponent<RectTransform>().localScale = new Vector3(1.75f, 1.75f, 1.75f);
            if (mask.transform.position.y <= 0)
            {
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 485, 125);
            }
            else
            {
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 125);
            }
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_32;
            clickOFF = false;
            GetComponent<Animator>().Play("openalter");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("openalter");
            target.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().material = Resources.Load("Material/Emission") as Material;
            target.transform.GetChild(0).transform.GetChild(0).gameObject.AddComponent<BlickAnimation>();
            ActivationBlickAnimation(target.transform.GetChild(0).transform.GetChild(0).gameObject);
        }
        else if (currentStory == 62)
        {
            Texture2D texture = Resources.Load("Images/Tip small") as Texture2D;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            HideMask();
            BloackMIC = false;
            CellGeneration CG = GameObject.Find("Background").GetComponent<CellGeneration>();
            MouseInputController MIC = GameObject.Find("GameController").GetComponent<MouseInputController>();
            MIC.TutorialBlockPuzzleController = true;
            MIC.TutorialPuzzleActive = true;
            GameObject target = CG.TutorialPuzzleTarget;
            target.GetComponent<CellOptions>().blockInput = false;
            FindObjectOfType<MouseInputController>().blockPuzzle = true;
            StartCoroutine(ActivateBlockPuzzle());
            GameObject.Find("HelperBaba/HelperImage").transform.localEulerAngles = new Vector3(0, 180, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").transform.localEulerAngles = new Vector3(0, 180, 0);
            GameObject mask = Instantiate(Resources.Load("Prefabs/Training/TrainingMask")) as GameObject;
            mask.transform.SetParent(transform.GetChild(0).transform);
            maskpack.Add(mask);
            mask.transform.position = target.transform.position;
            mask.GetComponent<Image>().sprite = Resources.Load<Sprite>("Interface/СircleMask");
            mask.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
            mask.GetComponent<RectTransform>().localScale = new Vector3(3, 3, 3);
            mask = Instantiate(Resources.Load("Prefabs/Training/TrainingMask")) as GameObject;
            mask.transform.SetParent(transform.GetChild(0).transform);
            maskpack.Add(mask);
            mask.transform.position = target.GetComponent<CellOptions>().StatusOriginPosition;
            mask.GetComponent<Image>().sprite = Resources.Load<Sprite>("Interface/СircleMask");
            mask.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
            mask.GetComponent<RectTransform>().localScale = new Vector3(1.75f, 1.75f, 1.75f);
            if (mask.transform.position.y <= 0)
            {
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 485, 125);
            }
            else
            {
                GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 125);
            }
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_33;
            clickOFF = false;
            GetComponent<Animator>().Play("openalter");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("openalter");
            target.transform.GetChild(0).transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().material = Resources.Load("Material/Emission") as Material;
            target.transform.GetChild(0).transform.GetChild(0).gameObject.AddComponent<BlickAnimation>();
            ActivationBlickAnimation(target.transform.GetChild(0).transform.GetChild(0).gameObject);
        }
        else if (currentStory == 63)
        {
            HideMask();
            MIC.TutorialBlockPuzzleController = false;
            MIC.TutorialPuzzleActive = false;

            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                CG.cellPack[i].GetComponent<CellOptions>().blockInput = false;
            }
            CG.CellPanelList.Remove(GameObject.Find("CellSprite(Clone) 16"));
            viewImageOpen = true;
            blockvisiblecellbutton = false;
            clickOFF = true;
            IEviewFullImage = BacklightButtonViewFullImage();
            StartCoroutine(IEviewFullImage);
        }
        else if (currentStory == 70)
        {
            Texture2D texture = Resources.Load("Images/Tip small") as Texture2D;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            clickOFF = false;
            GameManagersScript.BlockBuyTickets = false;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_35;
            storyStack[currentStory] = GameObject.FindGameObjectWithTag("TicketsButton");
            storyStack[currentStory].AddComponent<TrainingMember>();
            storyStack[currentStory].GetComponent<TrainingMember>().Activate();
            GameObject.Find("TrainingCanvas/TrainingPanel/TrainingMask").transform.GetChild(0).transform.GetComponent<RectTransform>().anchoredPosition3D += new Vector3(155, 0, 0);
            GameObject.Find("TrainingCanvas/TrainingPanel/TrainingMask").transform.GetChild(1).transform.GetComponent<RectTransform>().anchoredPosition3D += new Vector3(-155, 0, 0);
            GameObject.Find("TrainingCanvas/TrainingPanel/TrainingMask").transform.GetChild(2).transform.GetComponent<RectTransform>().anchoredPosition3D += new Vector3(0, 155, 0);
            GameObject.Find("TrainingCanvas/TrainingPanel/TrainingMask").transform.GetChild(3).transform.GetComponent<RectTransform>().anchoredPosition3D += new Vector3(0, -155, 0);
            GetComponent<Animator>().Play("open");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
            ArrowCanvas.gameObject.SetActive(true);
            GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
            Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-725, -25, 0);
            ChangeArrowRotation(Arrow.transform.parent.gameObject, "right", true);
            storyStack[currentStory].GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
            storyStack[currentStory].AddComponent<BlickAnimation>();
            ActivationBlickAnimation(storyStack[currentStory]);
        }
        else if (currentStory == 71)
        {
            clickOFF = false;
            GameManagersScript.BlockBuyTransport = false;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_36;
            storyStack[currentStory] = GameObject.FindGameObjectWithTag("PlaneButtonMask");
            storyStack[currentStory].AddComponent<TrainingMember>();
            storyStack[currentStory].GetComponent<TrainingMember>().Activate();
            GameObject.Find("HelperBaba/HelperImage").transform.localEulerAngles = new Vector3(0, 180, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").transform.localEulerAngles = new Vector3(0, 180, 0);
            GetComponent<Animator>().Play("openalter");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("openalter");
            storyStack[currentStory].GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
            storyStack[currentStory].AddComponent<BlickAnimation>();
            ActivationBlickAnimation(storyStack[currentStory]);
            ArrowCanvas.gameObject.SetActive(true);
            GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
            Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(770, -25, 0);
            ChangeArrowRotation(Arrow.transform.parent.gameObject, "left", true);
        }
        else if (currentStory == 72)
        {
            Texture2D texture = Resources.Load("Images/Tip") as Texture2D;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            clickOFF = false;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_37;
            storyStack[currentStory] = GameObject.Find("UICanvas/SkipTravelButton/top");
            storyStack[currentStory].AddComponent<TrainingMember>();
            storyStack[currentStory].GetComponent<TrainingMember>().Activate();
            GameObject.Find("HelperBaba/HelperImage").transform.localEulerAngles = new Vector3(0, 180, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMax = new Vector2(0, 0);
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").transform.localEulerAngles = new Vector3(0, 180, 0);
            trainingMaskObject.transform.Find("Block1").GetComponent<RectTransform>().sizeDelta = new Vector2(-4815, -2752.625f);
                   trainingMaskObject.transform.Find("Block2").GetComponent<RectTransform>().sizeDelta = new Vector2(1210, -2752.5f);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 485, 125);

            // The clock background gets the mask material until this story closes (73 next).
            GameObject.Find("Player/TimeContainerCanvas/back").GetComponent<Image>().material = Resources.Load("Material/Shaders/Mask/Mask") as Material;
           
            GetComponent<Animator>().Play("openalter");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("openalter");
            GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent <RectTransform>().anchoredPosition3D = new Vector3(-13265, 2000, 0);
            storyStack[currentStory] = GameObject.Find("UICanvas/SkipTravelButton/pillow");
            storyStack[currentStory].GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
            storyStack[currentStory].AddComponent<BlickAnimation>();
            ActivationBlickAnimation(storyStack[currentStory]);

            storyStack[currentStory] = GameObject.Find("UICanvas/SkipTravelButton/top");
            storyStack[currentStory].GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
            storyStack[currentStory].AddComponent<BlickAnimation>();
            ActivationBlickAnimation(storyStack[currentStory]);
            ArrowCanvas.gameObject.SetActive(true);
            GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
            Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(25, -120, 0);
            ChangeArrowRotation(Arrow.transform.parent.gameObject, "down", true);
        }
       else if (currentStory == 80)
        {
            Texture2D texture = Resources.Load("Images/Tip small") as Texture2D;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            HideMask();
            clickOFF = false;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_38;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-13265, -760, 0);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 125);
            GetComponent<Animator>().Play("openalter");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("openalter");
            GameManagersScript.WaitModalNickName = false;
            storyStack[currentStory] = GameObject.Find("UICanvas/CityInfoModalWindow(Clone)/ModalBase/BasePanel/VisitButton/body");
            storyStack[currentStory].AddComponent<TrainingMember>();
            storyStack[currentStory].GetComponent<TrainingMember>().Activate();
            
            trainingMaskObject.transform.Find("Block1").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 1376.313f, 0);
            trainingMaskObject.transform.Find("Block2").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(289, 1376.313f, 0);
            trainingMaskObject.transform.localScale = new Vector3(0.97f, 0.97f, 0.97f);
            GameObject.Find("UICanvas/CityInfoModalWindow(Clone)/ModalBase/BasePanel/VisitButton/body").GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
            GameObject.Find("UICanvas/CityInfoModalWindow(Clone)/ModalBase/BasePanel/VisitButton/body").AddComponent<BlickAnimation>();
            ActivationBlickAnimation(GameObject.Find("UICanvas/CityInfoModalWindow(Clone)/ModalBase/BasePanel/VisitButton/body"));
        }
        else if (currentStory == 105)
        {
            UIWinModalWindowController controller = FindObjectOfType<UIWinModalWindowController>();
            if(controller!=null)
            {
                if(controller.X2Use==false)
                {
                    Texture2D texture = Resources.Load("Images/Tip") as Texture2D;
                    GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    if (ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC)
                    {
                        DidYouKnowModal didModal = FindObjectOfType<DidYouKnowModal>();
                        if(didModal!=null)
                        {
                            FindObjectOfType<DidYouKnowModal>().CloseWindow();
                        }
                        clickOFF = false;
                        storyStack[currentStory] = GameObject.Find("UICanvas/WinModalWindow(Clone)/ModalBase/x2Button/back");
                        storyStack[currentStory].AddComponent<TrainingMember>();
                        storyStack[currentStory].GetComponent<TrainingMember>().Activate();
                        GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_39;
                        GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 490, 125);
                        GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().localScale = new Vector3(0.05f, 0.05f, 0.05f);
                        trainingMaskObject.GetComponent<RectTransform>().localScale = new Vector3(.96f, .96f, .96f);

                        GetComponent<Animator>().Play("open");
                        GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
                        ArrowCanvas.gameObject.SetActive(true);
                        GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
                        Arrow.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-125, -60, 0);
                        ChangeArrowRotation(Arrow.transform.parent.gameObject, "right", true);
                    }
                }
            }
        }
        else if(currentStory==111)
        {
            Texture2D texture = Resources.Load("Images/Tip") as Texture2D;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            clickOFF = true;            
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_22;
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 125);
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().localScale = new Vector3(0.05f, 0.05f, 0.05f);
            GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-13495, -2900, 0);
            GetComponent<Animator>().Play("open");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
            GameObject mask = Instantiate(Resources.Load("Prefabs/Training/TrainingMask")) as GameObject;
            mask.transform.SetParent(transform.GetChild(0).transform);
            maskpack.Add(mask);
            mask.transform.position = GameObject.Find("UI/ProfileModalWindow(Clone)/ModalWindow/AvatarEditButton").transform.position;
            mask.GetComponent<Image>().sprite = GameObject.Find("UI/ProfileModalWindow(Clone)/ModalWindow/AvatarEditButton").GetComponent<Image>().sprite;
            mask.GetComponent<RectTransform>().sizeDelta = new Vector2(96.06f, 96.06f);
            mask.GetComponent<RectTransform>().localScale = new Vector3(0.99f, 0.98f, 0.99f);
            GameObject.Find("UI/ProfileModalWindow(Clone)/ModalWindow/AvatarEditButton/Image (1)").GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
            GameObject.Find("UI/ProfileModalWindow(Clone)/ModalWindow/AvatarEditButton/Image (1)").AddComponent<BlickAnimation>();
            ActivationBlickAnimation(GameObject.Find("UI/ProfileModalWindow(Clone)/ModalWindow/AvatarEditButton/Image (1)"));
        }
        else if(currentStory==130)
        {
            Texture2D texture = Resources.Load("Images/Tip") as Texture2D;
            GameObject.Find("HelperBaba/HelperImage/HelperDialog").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            clickOFF = true;
            storyStack[currentStory] = GameObject.FindGameObjectWithTag("changename");
            storyStack[currentStory].AddComponent<TrainingMember>();
            storyStack[currentStory].GetComponent<TrainingMember>().Activate();
            trainingMaskObject.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -33, 107);
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = GameManagersScript.Localization.TutorString_45;
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 125);
            GetComponent<Animator>().Play("open");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
        }
        // The number tested is the final one after any remap. Stories 51, 52, 61 and 62 accept a
        // closing tap anywhere after 5 s; every other story stops a still-pending timer so it
        // cannot turn clickOFF on in the middle of a later step.
        if(currentStory!=51&&currentStory!=52&&currentStory!=61&&currentStory!=62)
        {
            if(OFFTimer!=null)
            {
                StopCoroutine(OFFTimer);
            }
        }
        else
        {
            OFFTimer = ActivateClickOFF(5);
            StartCoroutine(OFFTimer);
        }

        GameObject.Find("HelperBaba/HelperImage/Baba-Helper (1)").GetComponent<Animator>().Play("baba_idle");
		SoundManagerScript.CreateSound (SoundEffect.HelperBabaOpen);
        // Blocks the final number and then advances. Example: story 6 remapped to 94 blocks 94 and
        // leaves 95, which is why Start unblocks 94 again for ROTATE levels.
        GameManagersScript.blockTrainingStory[currentStory] = true;
        currentStory++;
    }
    /// <summary>
    /// obj must already carry a BlickAnimation, which every caller adds just before. Recording it
    /// lets OFF undo the material and remove the component.
    /// </summary>
    void ActivationBlickAnimation(GameObject obj)
    {
        obj.GetComponent<BlickAnimation>().Active(true);
        blickObjects.Add(obj);
    }
    /// <summary>
    /// Turns clickOFF on after the delay and clears OFFTimer, including when the timer was started
    /// directly rather than through OFFTimer.
    /// </summary>
    IEnumerator ActivateClickOFF(float time)
    {
        yield return new WaitForSeconds(time);
        clickOFF = true;
        OFFTimer = null;
    }
    /// <summary>
    /// Runs 0.5 s after OFF and reads currentStory only then. It releases locks for the step that
    /// closed, hides the panel and, for listed numbers, starts the next step.
    /// </summary>
    IEnumerator CloseAnimation(float time)
    {
        yield return new WaitForSeconds(time);
        if (GameManagersScript.CurrentScene == Scenes.GameLevel)
        {
            // In a level a CoreTips component must exist; its tap timer restarts after each closed
            // step.
            FindObjectOfType<CoreTips>().TapTimerStart();
        }
        // isActive stays true at 2, 73, 80 and 81, which keeps the view-full-image blink
        // suppressed across those closes.
        if (currentStory!=2&&currentStory!=81&&currentStory!=80&&currentStory!=73)
        {
            isActive = false;
        }
        // These numbers unlock input. After story 92 (93) rotation is freed on every cell; after
        // 21 (22) and 42 (43) swiping is freed, and 43 also lowers BlockSwitchFirstMove. Null
        // cells are skipped.
        if(currentStory==54||currentStory==93||currentStory==63||currentStory==43||currentStory==15||currentStory==16||currentStory==22)
        {
            BloackMIC = false;
            if(currentStory==93)
            {
                for(int i=0;i<CG.cellPack.Count;i++)
                {
                    if (CG.cellPack[i] != null)
                        CG.cellPack[i].GetComponent<CellOptions>().blockRotation = false;
                }
            }
            if(currentStory==22)
            {
                for (int i = 0; i < CG.cellPack.Count; i++)
                {
                    if (CG.cellPack[i] != null)
                        CG.cellPack[i].GetComponent<CellOptions>().blockSwipe = false;
                }
            }
            if (currentStory == 43)
            {
                for (int i = 0; i < CG.cellPack.Count; i++)
                {
                    if (CG.cellPack[i] != null)
                        CG.cellPack[i].GetComponent<CellOptions>().blockSwipe = false;
                }
                BlockSwitchFirstMove = false;
            }
            viewImageOpen = true;

        }
        // Control is released from 3 on; after stories 0 and 1 it stays locked.
        if(currentStory>2)
        {
            GameManagersScript.BlockControl = false;
        }
        // The panel hides after the close clip has had its 0.5 s.
        transform.GetChild(0).gameObject.SetActive(false);
        // Story 72 closed: the clock background gives back the mask material that 72 set (the
        // clock may be hidden by then, on arrival).
        if (currentStory == 73)
        {
            GameObject.Find("Player").transform.Find("TimeContainerCanvas/back").GetComponent<Image>().material = null;
        }
        // The listed numbers continue the tutorial without input; others wait for outside code to
        // call PlayStory.
        if (currentStory == 3 || currentStory == 4 || currentStory == 5 || currentStory == 6 || currentStory == 7 || currentStory == 8 || currentStory == 9 || currentStory == 10 || currentStory == 11 ||currentStory==13|| currentStory == 20 || currentStory == 21 || currentStory == 17 || currentStory == 18 || currentStory==40 || currentStory==52 || currentStory == 41 || currentStory == 42 || currentStory == 50 || currentStory == 51 || currentStory == 61 || currentStory == 62|| currentStory==71 || currentStory == 72 || currentStory == 90 || currentStory == 91 || currentStory == 92 || currentStory == 95|| currentStory == 111)
        {
            // Story 4's first close replays 4 through its Mode4 branch; 4 must be unblocked first,
            // because PlayStory would refuse it otherwise.
            if (currentStory == 5 && Mode4 == false)
            {
                GameManagersScript.blockTrainingStory[4] = false;
                currentStory = 4;
                Mode4 = true;
                StartCoroutine(PlayNextStory(.1f));
            }
            else if (currentStory == 3 && Mode2 == true && GameManagersScript.CurrentScene == Scenes.Map)
            {
                currentStory = 16;
                PlayStory();
              }
            else if (currentStory == 71)
            {
               
                StartCoroutine(FindObjectOfType<TravelManagerScript>().WaitTransportTravelTraining(71));
            }
            else if (currentStory == 72)
            {
                TravelManagerScript TMS = FindObjectOfType<TravelManagerScript>();
                StartCoroutine(TMS.WaitOnEnable(TMS.playerScript.skipButton.gameObject,72));
            }
            else if (currentStory == 51 || currentStory == 2 )
            {
                StartCoroutine(PlayNextStory(1));
            }
            else
            {
                StartCoroutine(PlayNextStory(.1f));
            }

        }
        
    }
    /// <summary>
    /// Plays whatever currentStory holds when the wait ends, not the value at the time of the call.
    /// </summary>
    public IEnumerator PlayNextStory(float time)
    {
        yield return new WaitForSeconds(time);
        PlayStory();
    }
    /// <summary>
    /// Waits until the camera reports it has stopped, so story 1 places its mask on the city after
    /// the camera has settled.
    /// </summary>
    IEnumerator WaitStory()
    {
        CameraController CC = FindObjectOfType<CameraController>();
        yield return new WaitWhile(() => CC.isCameraMove);

        PlayStory();
    }
    /// <summary>
    /// Reopens the tap gate that Update closes when a tap triggers OFF.
    /// </summary>
    IEnumerator Ping(float time)
    {
        yield return new WaitForSeconds(time);
        pause = true;
    }
    /// <summary>
    /// A mouse release counts only while clickOFF and pause are both true. isActive is set before
    /// OFF so that the helper's close clip plays.
    /// </summary>
    void Update()
    {
        if (clickOFF)
        {
            if (pause)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    {
                        isActive = true;
                        pause = false;
                        OFF();
                        // 131 means story 130 just closed.
                        if (currentStory==131)
                        {
                            SocialController SC = FindObjectOfType<SocialController>();
                            if(SC!=null)
                            {
                                SC.OpenInputField();
                            }
                        }
                        StartCoroutine(Ping(.1f));
                    }
                }
            }
        }
    }
    /// <summary>
    /// Destroys whatever maskpack holds after the delay and empties it.
    /// </summary>
    IEnumerator DeleteMasks(float time)
    {
        yield return new WaitForSeconds(time);
        if (maskpack.Count != 0)
        {
            for (int i = 0; i < maskpack.Count; i++)
            {
                Destroy(maskpack[i]);
            }
            maskpack.Clear();
        }
    }
    
    /// <summary>
    /// With all five tutorials done, the tutorial city's album runs story 30 and the map runs story
    /// 35. CurrentCity must be set in the album case.
    /// </summary>
    public void EndTutorial()
    {
        if (GameManagersScript.CurrentScene == Scenes.Album && ServerInteractionScript.CurrentCity.Abbreviation == GameManagersScript.PuzzlandTutorCityAbbr && GameManagersScript.EnableTutorial && GameManagersScript.TutorialComplete[0] && GameManagersScript.TutorialComplete[1] && GameManagersScript.TutorialComplete[2] && GameManagersScript.TutorialComplete[3] && GameManagersScript.TutorialComplete[4])
        {
            currentStory = 30;
            PlayStory();
        }
        if (GameManagersScript.CurrentScene == Scenes.Map && GameManagersScript.EnableTutorial && GameManagersScript.TutorialComplete[0] && GameManagersScript.TutorialComplete[1] && GameManagersScript.TutorialComplete[2] && GameManagersScript.TutorialComplete[3] && GameManagersScript.TutorialComplete[4])
        {
            currentStory = 35;
            PlayStory();
        }
    }
    /// <summary>
    /// Plays the arrow clip for left, right, up or down; any other string plays nothing.
    /// </summary>
    void ChangeArrowRotation(GameObject obj,string rotation,bool anim=false)
    {
        if (rotation=="left")
        {
            obj.GetComponent<Animator>().Play("Arrow_Left");
        }
        else if (rotation == "right")
        {
            obj.GetComponent<Animator>().Play("Arrow_Right");
        }
        else if (rotation == "up")
        {
            obj.GetComponent<Animator>().Play("Arrow_Up");
        }
        else if (rotation == "down")
        {
            obj.GetComponent<Animator>().Play("Arrow_Down");
        }

    }
    /// <summary>
    /// Lowers blockPuzzle after the delay, 0.1 s by default.
    /// </summary>
    IEnumerator ActivateBlockPuzzle(float time = 0.1f)
    {
        yield return new WaitForSeconds(time);
        FindObjectOfType<MouseInputController>().blockPuzzle = false;
    }
    /// <summary>
    /// Every 33.5 s (30 s wait plus the 3.5 s removal) the view-full-image button blinks, but only
    /// while no step is active and the level is neither won nor lost. Each start begins a chain
    /// that keeps restarting itself, since this class stops none of them.
    /// </summary>
    IEnumerator BacklightButtonViewFullImage()
    {
        yield return new WaitForSeconds(30);
        if (!MIC.isWin&&!MIC.isDefeat && isActive==false)
        {
            GameObject objButton = GameObject.FindGameObjectWithTag("viewFullImage");
            for (int i = 0; i < 3; i++)
            {
                objButton.transform.GetChild(i).gameObject.GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
                objButton.transform.GetChild(i).gameObject.AddComponent<BlickAnimation>();
                ActivationBlickAnimation(objButton.transform.GetChild(i).gameObject);
            }
        }
        // The removal is scheduled even when nothing was blinked, keeping the chain going.
        StartCoroutine(BacklightButtonViewFillImageDestroyEffect(3.5f));
    }
    /// <summary>
    /// Needs the viewFullImage object to have at least three children. It also removes blinks that
    /// story 95 added to the same children; those objects stay in blickObjects, where OFF's checks
    /// skip the missing component.
    /// </summary>
    IEnumerator BacklightButtonViewFillImageDestroyEffect(float ping)
    {
        yield return new WaitForSeconds(ping);
        GameObject objButton = GameObject.FindGameObjectWithTag("viewFullImage");
        for (int i = 0; i < 3; i++)
        {
            if (objButton.transform.GetChild(i).gameObject.GetComponent<Image>() != null)
            {
                objButton.transform.GetChild(i).gameObject.GetComponent<Image>().material = null;
            }
            if (objButton.transform.GetChild(i).gameObject.GetComponent<BlickAnimation>() != null)
            {
                objButton.transform.GetChild(i).gameObject.GetComponent<BlickAnimation>().Active(false);
                Destroy(objButton.transform.GetChild(i).gameObject.GetComponent<BlickAnimation>());
            }
        }
        // A fresh enumerator restarts the cycle, and IEviewFullImage is pointed at it.
        IEviewFullImage = BacklightButtonViewFullImage();
        StartCoroutine(IEviewFullImage);
    }
    /// <summary>
    /// Shows a one-off helper message outside the numbered sequence. leftOrRight true opens plain,
    /// false opens mirrored with openalter; downOrUp picks z 125 or 0 for the helper. It neither
    /// checks nor changes currentStory or blockTrainingStory, and clickOFF true lets the next tap
    /// close it through OFF, which then runs its steps for whatever currentStory holds.
    /// </summary>
    public void CreateInfoWindow(string text, bool leftOrRight,bool downOrUp,GameObject target, Vector3 maskScale, string arrowRotation, Vector3 arrowPosition)
    {
        transform.GetChild(0).gameObject.SetActive(true);
        GameObject.Find("HelperBaba").transform.GetChild(0).gameObject.SetActive(true);
        storyStack[0] = target = GameObject.FindGameObjectWithTag("smile");
        clickOFF = true;
        HideMask();
        GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").GetComponent<Text>().text = text;
        GameObject.Find("HelperBaba/HelperImage").transform.position = savePosition;
        GameObject.Find("HelperBaba").transform.localEulerAngles = new Vector3(0, 180, 0);
        if (downOrUp)
        {
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 125);
        }
        else
        {
            GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);
        }
        if (target != null)
        {
            storyStack[0] = target;
            storyStack[0].AddComponent<TrainingMember>();
            storyStack[0].GetComponent<TrainingMember>().Activate();
        }
        GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
        GameObject.Find("HelperBaba/HelperImage").GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
        if (leftOrRight == false)
        {
            GameObject.Find("HelperBaba/HelperImage").transform.localEulerAngles = new Vector3(0, 180, 0);
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").transform.localEulerAngles = new Vector3(0, 180, 0);
            GetComponent<Animator>().Play("openalter");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("openalter");


        }
        else if (leftOrRight == true)
        {
            GameObject.Find("HelperBaba/HelperImage").transform.localEulerAngles = new Vector3(0, 0, 0);
            GameObject.Find("HelperBaba/HelperImage/HelperDialog/HelperText").transform.localEulerAngles = new Vector3(0, 0, 0);
            GetComponent<Animator>().Play("open");
            GameObject.Find("HelperBaba").GetComponent<Animator>().Play("open");
        }
        if (target != null)
        {
            ArrowCanvas.gameObject.SetActive(true);
            GameObject Arrow = ArrowCanvas.transform.Find("Arrow").gameObject;
            Arrow.GetComponent<RectTransform>().anchoredPosition3D = arrowPosition;
            ChangeArrowRotation(Arrow.transform.parent.gameObject, arrowRotation, true);
            storyStack[0].GetComponent<Image>().material = Resources.Load("Material/Emission") as Material;
            storyStack[0].AddComponent<BlickAnimation>();
            ActivationBlickAnimation(storyStack[0]);
        }
    }
    /// <summary>
    /// Starts story 101 from the profile modal with its own text 0.1 s later and raises
    /// isTutorInProfileModal.
    /// </summary>
    public void PlayProfileModalTutorStory()
    {
        GameManagersScript.isTutorInProfileModal = true;
        currentStory = 101;
        resultStr = GameManagersScript.Localization.TutorString_41;
        StartCoroutine(PlayNextStory(.1f));

    }
}
