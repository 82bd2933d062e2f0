using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The "GameLevel" scene: the board ("Background" with CellGeneration, GenerationPuzzle and
    /// LineController, its picture "BackgroundImage"), the input controller on "GameController", the side
    /// panel "CellPanel" with its backdrop, the camera with CoreCamera, the level HUD under "UICanvas"
    /// and the session scripts (GameSessionInitiator, GameEndingManager, CoreTips), and the tutorial.
    /// </summary>
    public static class GameLevelScene
    {
        /// <summary>Every layer: the inspector masks of the board queries take the cells' layer.</summary>
        internal const int AllLayers = -1;

        public static void Register()
        {
            SceneManager.RegisterScene("GameLevel", BuildScene);
            GameLevelPrefabs.Register();
        }

        static void BuildScene()
        {
            Camera camera = Common.Camera();
            (Canvas ui, _) = Common.Canvases("UICanvas");
            Build.Animator(ui.gameObject, ("open", 0.3f), ("close", 0.3f));

            Board();
            var mic = Build.Go("GameController").AddComponent<MouseInputController>();
            mic.layerMask = new LayerMask[] { AllLayers };
            GameObject cellPanel = Build.Go("CellPanel");
            // The side panel's area: a drag on it scrolls it (MouseInputController hits it).
            cellPanel.AddComponent<BoxCollider>();
            GameObject backdrop = CellPanelBackdrop();
            CameraControl(camera, cellPanel, backdrop);

            Common.UpperPanel(ui.transform);
            StepsAndTimer(ui.transform);
            GameObject puzzleTypeImage = LowerPanel(ui.transform);
            Buttons(ui.transform);
            TrainingController training = Common.Training();
            training.layerMask = new LayerMask[] { AllLayers };
            // The inspector targets of the "this is mode X" stories, one per level kind: the kind badge.
            foreach (int story in new[] { 7, 18, 40, 50, 60 })
            {
                training.storyStack[story] = puzzleTypeImage.transform.parent.Find("back").gameObject;
            }

            Build.Go("CoreTips").AddComponent<CoreTips>().matEffect = Resources.Load<Material>("Material/Emission");
            Build.Go("GameEndingManager").AddComponent<GameEndingManager>().UICanvas = ui.gameObject;
            SceneExtras.GameLevel(ui.transform);
            // Last, so that the scripts it drives in its Start (the cell mode button, the input
            // controller, the stars panel) have run their own Start first.
            Session(ui.transform, puzzleTypeImage);
            // After the session, whose Start sizes the camera to the board (CellGeneration: rows x 2),
            // so that HideInterface's Start takes that size as the one to ease back to, as CoreCamera does.
            Button hide = Build.Button("HideInterfaceButton", ui.transform);
            var hideInterface = hide.gameObject.AddComponent<HideInterface>();
            SetField(hideInterface, "UI", ui.gameObject);
            SetField(hideInterface, "cam", camera);
            hide.onClick.AddListener(hideInterface.Click);
        }

        /// <summary>
        /// "Background": scaled by CellGeneration to the board, with the Animator HideInterface plays and
        /// the child "BackgroundImage" (the whole picture: SpriteRenderer and its open/close Animator).
        /// </summary>
        static void Board()
        {
            GameObject board = Build.Go("Background");
            Build.Animator(board, ("open", 0.3f), ("close", 0.3f));
            var cells = board.AddComponent<CellGeneration>();
            // The inspector grid (the tutorial's 7 x 4, the largest): CellVisibleMode sizes its flags
            // from it in Start, before Initialization sets the level's own size.
            cells.sizeX = 7;
            cells.sizeY = 4;
            cells.layerMask = new LayerMask[] { AllLayers };
            cells.cellPack = new List<GameObject>();
            cells.ZoomPositions = new List<Vector3>();
            cells.BlackSlideBorderCells = new List<GameObject>();
            cells.CellPanelList = new List<GameObject>();
            cells.CellPanelListBorder = new List<GameObject>();
            cells.ColletionCellPack = new List<GameObject>();
            cells.borderSprite = Build.Sprite("Gameplay/CellBorder");
            SetField(cells, "ComplexitySprite", Build.Sprites("Gameplay/Complexity", 3));

            var puzzle = board.AddComponent<GenerationPuzzle>();
            puzzle.PackBlockF.AddRange(Build.Sprites("Gameplay/PuzzleTab", 2));
            puzzle.PackBlockM.AddRange(Build.Sprites("Gameplay/PuzzleSlot", 2));
            puzzle.PackBlockBorderF.AddRange(Build.Sprites("Gameplay/PuzzleTabBorder", 2));
            puzzle.PackBlockBorderM.AddRange(Build.Sprites("Gameplay/PuzzleSlotBorder", 2));
            puzzle.BlockBorder = Build.Sprite("Gameplay/PuzzleBlockBorder");
            puzzle.AngleBlock = Build.Sprite("Gameplay/PuzzleAngleBlock");
            board.AddComponent<LineController>();
            // The board's area: a piece dragged over it follows the finger's hit on it.
            board.AddComponent<BoxCollider>();

            GameObject picture = Build.Go("BackgroundImage", board.transform);
            picture.AddComponent<SpriteRenderer>();
            Build.Animator(picture, ("idle", 1f), ("open", 0.5f), ("close", 0.5f), ("BackgroundWinGame", 1f));
            cells.backgroundImage = picture.transform;
        }

        /// <summary>The backdrop of the classic side panel: CellPanelBackground and its child sprite.</summary>
        static GameObject CellPanelBackdrop()
        {
            GameObject backdrop = Build.Go("CellPanelBackground");
            backdrop.AddComponent<CellPanelBackground>();
            Build.Go("Sprite", backdrop.transform).AddComponent<SpriteRenderer>();
            return backdrop;
        }

        /// <summary>CoreCamera on the main camera: the panel it pans, the backdrop it moves and the two border marks.</summary>
        static void CameraControl(Camera camera, GameObject cellPanel, GameObject backdrop)
        {
            var core = camera.gameObject.AddComponent<CoreCamera>();
            core.cellPanelContainer = cellPanel.transform;
            core.panelBackground = backdrop;
            core.backgroundBorders = new[] { Build.Go("BackgroundBorderLeft"), Build.Go("BackgroundBorderRight") };
        }

        /// <summary>
        /// "UICanvas/Steps" (tagged "steps"; the tutorial lights its first two children; the press
        /// animation of StepsPanelScript), "Steps/Shoes", "Steps/StepsText", the stars bar
        /// "StarsPanel/StepsMask" (legacy Animation "StarsAnim") and the clock "Timer/Timer/Clock_Base".
        /// </summary>
        static void StepsAndTimer(Transform ui)
        {
            GameObject steps = Build.Ui("Steps", ui, "steps");
            Build.Animator(steps, ("press", 0.3f));
            steps.AddComponent<AnimationController>();
            steps.AddComponent<ButtonClickAnimation>();
            steps.AddComponent<StepsPanelScript>();
            Build.Image("StepsBack", steps.transform);
            Build.Animator(Build.Image("Shoes", steps.transform).gameObject, ("steps", 0.5f));
            Build.Text("StepsText", steps.transform);

            GameObject stars = Build.Ui("StarsPanel", ui);
            GameObject mask = Build.Image("StepsMask", stars.transform).gameObject;
            mask.AddComponent<Animation>().AddClip(new AnimationClip { name = "StarsAnim", length = 1f }, "StarsAnim");
            mask.AddComponent<StarsPanelScript>();

            GameObject timer = Build.Ui("Timer", ui);
            var clock = timer.AddComponent<GameSessionTimerScript>();
            clock.timerText = Build.Text("TimerText", timer.transform);
            GameObject inner = Build.Ui("Timer", timer.transform);
            Build.Animator(Build.Image("Clock_Base", inner.transform).gameObject, ("clock", 1f));
        }

        /// <summary>
        /// "UICanvas/LowerPanel" (TextInformationPanel): the level name "LevelNameText" with its
        /// complexity badge "LevelComplexity/Complexity", and the kind badge "PuzzleTypeButton" whose
        /// "back", "top" and "Image" the tutorial lights. Returns the kind image.
        /// </summary>
        static GameObject LowerPanel(Transform ui)
        {
            GameObject panel = Build.Ui("LowerPanel", ui);
            panel.AddComponent<TextInformationPanel>();
            Text levelName = Build.Text("LevelNameText", panel.transform);
            Image complexity = Build.Image("LevelComplexity", levelName.transform);
            Build.Text("Complexity", complexity.transform);

            GameObject kind = Build.Ui("PuzzleTypeButton", panel.transform);
            kind.AddComponent<PuzzleTypeButtonScript>();
            Build.Image("back", kind.transform);
            Build.Image("top", kind.transform);
            return Build.Image("Image", kind.transform).gameObject;
        }

        /// <summary>
        /// The board buttons: the full picture ("ViewImageButton", tagged "viewFullImage", three lit
        /// children, TrainingOFF: its first click ends the story that points at it), the panel mode
        /// toggle (CellVisibleMode with "Image1"/"Image2") and "ResetButton" with the images the tutorial
        /// lights. The interface toggle (HideInterface) is built last.
        /// </summary>
        static void Buttons(Transform ui)
        {
            Button view = Build.Button("ViewImageButton", ui);
            view.gameObject.tag = "viewFullImage";
            view.gameObject.AddComponent<ViewImageButton>();
            view.gameObject.AddComponent<TrainingOFF>();
            for (int i = 0; i < 3; i++)
            {
                Build.Image("Image" + i, view.transform);
            }

            Button mode = Build.Button("CellVisibleModeButton", ui);
            Build.Animator(mode.gameObject, ("open", 0.3f), ("close", 0.3f));
            var visible = mode.gameObject.AddComponent<CellVisibleMode>();
            visible.Image1 = Build.Image("Image1", mode.transform).gameObject;
            visible.Image2 = Build.Image("Image2", mode.transform).gameObject;
            mode.onClick.AddListener(() => visible.ChangeMode());

            GameObject reset = Build.Ui("ResetButton", ui);
            Build.Image("Image", reset.transform);
            Build.Image("Image (1)", reset.transform);
            Build.Image("Image (2)", reset.transform);
        }

        /// <summary>GameSessionInitiator: the level name text, the kind image and its five kind sprites.</summary>
        static void Session(Transform ui, GameObject puzzleTypeImage)
        {
            var session = Build.Go("GameSessionInitiator").AddComponent<GameSessionInitiator>();
            session.lowerPanelText = ui.Find("LowerPanel/LevelNameText").GetComponent<Text>();
            session.puzzleImageType = puzzleTypeImage.GetComponent<Image>();
            session.puzzleTypeImages = Build.Sprites("Gameplay/PuzzleType", 5);
        }

        /// <summary>Sets a private [SerializeField] field, as the inspector does.</summary>
        internal static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
