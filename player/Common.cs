using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The pieces every game scene shares: the camera, the two tagged canvases with an event system,
    /// the upper panel (HUD) and the tutorial's objects.
    /// </summary>
    public static class Common
    {
        /// <summary>"Main Camera", tagged MainCamera, orthographic, looking along +z from z = -10.</summary>
        public static Camera Camera()
        {
            GameObject go = Build.Go("Main Camera", null, "MainCamera");
            go.transform.position = new Vector3(0f, 0f, -10f);
            Camera camera = go.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 5f;
            return camera;
        }

        /// <summary>
        /// The main UI canvas (tagged MainUICanvas, named as the scene names it: "UI" or "UICanvas"),
        /// the modal canvas (tagged ModalCanvas) drawn above it, and an "EventSystem".
        /// </summary>
        public static (Canvas main, Canvas modal) Canvases(string mainName = "UI", string modalName = "ModalCanvas")
        {
            Canvas main = ScreenCanvas(mainName, "MainUICanvas", 0);
            Canvas modal = ScreenCanvas(modalName, "ModalCanvas", 10);
            Build.Go("EventSystem").AddComponent<EventSystem>();
            return (main, modal);
        }

        /// <summary>A root overlay canvas the size of the screen.</summary>
        public static Canvas ScreenCanvas(string name, string tag, int sortingOrder)
        {
            Canvas canvas = Build.Canvas(name, null, tag);
            canvas.sortingOrder = sortingOrder;
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            return canvas;
        }

        /// <summary>
        /// "UpperPanel": the life, puzzle-coin and gem boxes with their texts and plus buttons, the smile
        /// (tagged "smile", SmileAnimController) and the menu button. The paths are those the tutorial
        /// finds (UpperPanel/UIPanelTextBox (Life)/TextPanel, .../ButtonPlus1/img02, .../smile/Image).
        /// </summary>
        public static UpperPanelUIController UpperPanel(Transform parent)
        {
            GameObject panel = Build.Ui("UpperPanel", parent);
            var upc = panel.AddComponent<UpperPanelUIController>();

            Transform life = Build.Ui("UIPanelTextBox (Life)", panel.transform).transform;
            upc.lifeText = BoxText(life);
            Button plus = PlusButton("ButtonPlus1", life, ("press", 0.3f));
            Build.Image("img02", plus.transform);
            plus.onClick.AddListener(() => upc.PressButtonPlus(plus.gameObject));
            plus.onClick.AddListener(() => upc.StoreClick((int)ResourceType.Life));
            Smile(life, upc);

            Transform coins = Build.Ui("UIPanelTextBox (PuzzleCoin)", panel.transform).transform;
            upc.puzzleCoinText = BoxText(coins);
            Button coin = PlusButton("ButtonPlus", coins, ("puzzle_coin_flip", 0.5f));
            coin.onClick.AddListener(() => upc.PressPuzzleCoin(coin.gameObject));
            coin.onClick.AddListener(() => upc.StoreClick((int)ResourceType.SoftCoin));

            Transform gems = Build.Ui("UIPanelTextBox (Gem)", panel.transform).transform;
            upc.hardCoinText = BoxText(gems);
            Button gem = PlusButton("ButtonPlus", gems, ("gem_anim", 0.5f));
            gem.onClick.AddListener(() => upc.PressHardCoin(gem.gameObject));
            gem.onClick.AddListener(() => upc.StoreClick((int)ResourceType.HardCoin));

            upc.menuButton = Build.Button("MenuButton", panel.transform, upc.MenuButtonClick);
            return upc;
        }

        /// <summary>A box's "TextPanel" image with its "Text".</summary>
        static Text BoxText(Transform box)
        {
            Image textPanel = Build.Image("TextPanel", box);
            return Build.Text("Text", textPanel.transform);
        }

        /// <summary>A button animated through AnimationController (ChangeStatus plays the state by name).</summary>
        static Button PlusButton(string name, Transform box, (string, float) clip)
        {
            Button b = Build.Button(name, box);
            Build.Animator(b.gameObject, clip);
            b.gameObject.AddComponent<AnimationController>();
            return b;
        }

        /// <summary>The smile: an Image (the tutorial highlights it), its Animator states and an "Image" child.</summary>
        static void Smile(Transform box, UpperPanelUIController upc)
        {
            Button smile = Build.Button("smile", box);
            smile.gameObject.tag = "smile";
            Build.Animator(smile.gameObject,
                ("idle_smile", 1f), ("idle_sad", 1f), ("sad_surprise_smile", 0.5f),
                ("smile_surprise_sad", 0.5f), ("sad_surprise_sad", 0.5f), ("smile_surprise_smile", 0.5f));
            smile.gameObject.AddComponent<SmileAnimController>();
            Build.Image("Image", smile.transform);
            smile.onClick.AddListener(() => upc.PressSmile(smile.gameObject));
        }

        /// <summary>
        /// The tutorial: "TrainingCanvas" (Canvas, Animator, AnimationController, TrainingController) whose
        /// child 0 "TrainingPanel" (hidden until a story plays) holds "TrainingMask" (TrainingMask below)
        /// "TraningBackground" and "SkipTutorButton" (SkipTutor); child 1 "HelperBaba" (Animator; shown with the panel) with "HelperImage/HelperDialog/HelperText"
        /// and "HelperImage/Baba-Helper (1)" (Animator, "baba_idle"); and the root "ArrowCanvas"-tagged object with its "Arrow".
        /// </summary>
        public static TrainingController Training(Transform parent = null)
        {
            Canvas canvas = Build.Canvas("TrainingCanvas", parent);
            canvas.sortingOrder = 20;
            GameObject go = canvas.gameObject;
            Build.Animator(go, ("open", 0.3f), ("openalter", 0.3f), ("close", 0.3f), ("closealter", 0.3f));
            go.AddComponent<AnimationController>();
            var tc = go.AddComponent<TrainingController>();
            // Stories index storyStack by their number; the inspector list has a slot per story.
            tc.storyStack = new List<GameObject>(new GameObject[GameManagersScript.blockTrainingStory.Length]);

            GameObject panel = Build.Ui("TrainingPanel", go.transform);
            TrainingMask(panel.transform);
            Build.Image("TraningBackground", panel.transform);
            // SkipTutor's button: saves the tutorial's first steps on the server.
            Button skip = Build.Button("SkipTutorButton", panel.transform, null, GameManagersScript.Localization.promoButton_skipTutor);
            skip.onClick.AddListener(skip.gameObject.AddComponent<SkipTutor>().SlipTutor);
            panel.SetActive(false);

            GameObject helper = Build.Ui("HelperBaba", go.transform);
            Build.Animator(helper, ("open", 0.3f), ("openalter", 0.3f), ("close", 0.3f), ("closealter", 0.3f));
            helper.AddComponent<HelperFollowsPanel>().panel = panel;
            Image helperImage = Build.Image("HelperImage", helper.transform);
            Image dialog = Build.Image("HelperDialog", helperImage.transform);
            Build.Text("HelperText", dialog.transform);
            Build.Animator(Build.Image("Baba-Helper (1)", helperImage.transform).gameObject, ("baba_idle", 1f));

            GameObject arrowCanvas = Build.Ui("ArrowCanvas", null, "ArrowCanvas");
            arrowCanvas.AddComponent<Canvas>().sortingOrder = 21;
            Build.Animator(arrowCanvas, ("Arrow_Left", 0.5f), ("Arrow_Right", 0.5f), ("Arrow_Up", 0.5f), ("Arrow_Down", 0.5f));
            Build.Image("Arrow", arrowCanvas.transform);
            return tc;
        }

        /// <summary>
        /// The tutorial's cut-out mask (also the prefab Prefabs/Training/TrainingMask): an Image whose four
        /// edge blocks "Block1".."Block4" dim the rest of the screen; stories resize Block1/Block2 and
        /// remove all four.
        /// </summary>
        public static GameObject TrainingMask(Transform parent)
        {
            Image mask = Build.Image("TrainingMask", parent);
            for (int i = 1; i <= 4; i++)
            {
                Build.Image("Block" + i, mask.transform);
            }
            return mask.gameObject;
        }

        /// <summary>
        /// Stands in for what the tutorial's animations show: the helper's picture and dialog (child 0) are
        /// seen while the training panel is (PlayStory shows both; closing a story hides the panel).
        /// </summary>
        class HelperFollowsPanel : MonoBehaviour
        {
            public GameObject panel;

            void Update()
            {
                GameObject picture = transform.GetChild(0).gameObject;
                if (!panel.activeSelf && picture.activeSelf)
                {
                    picture.SetActive(false);
                }
            }
        }
    }
}
