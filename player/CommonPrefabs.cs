using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The prefabs that the boot and every scene load: the error/info, exit, settings and tired windows,
    /// the loading shadow, the bonus gift, the coin pop-up and the tutorial's mask, arrow and yellow board.
    /// </summary>
    public static class CommonPrefabs
    {
        public static void Register()
        {
            Resources.RegisterPrefab("Prefabs/UI/Modals/ErrorModalWindow", () => ErrorWindow("ErrorModalWindow", ErrorModalType.Error));
            Resources.RegisterPrefab("Prefabs/UI/Modals/InfoModalWindow", () => ErrorWindow("InfoModalWindow", ErrorModalType.Info));
            Resources.RegisterPrefab("Prefabs/UI/Modals/ExitModalWindow", ExitWindow);
            Resources.RegisterPrefab("Prefabs/UI/Modals/TiredModalWindow", TiredWindow);
            Resources.RegisterPrefab("Prefabs/UI/Modals/SettingsModalWindow", SettingsWindow);
            Resources.RegisterPrefab("Prefabs/UI/UI/Loading", LoadingShadowObject);
            Resources.RegisterPrefab("BonusGift", BonusGiftObject);
            Resources.RegisterPrefab("Prefabs/UI/Pop-up", Popup);
            Resources.RegisterPrefab("Prefabs/Training/TrainingMask", () => Common.TrainingMask(null));
            Resources.RegisterPrefab("Prefabs/Training/Tip_Arrow", TipArrow);
            // The tutorial's frame behind the piece a level story points at: a plain sprite.
            Resources.RegisterPrefab("YellowBoard", () => { GameObject board = Build.Go("YellowBoard"); board.AddComponent<SpriteRenderer>(); return board; });
        }

        /// <summary>
        /// A modal window's root: the window animator ("Modal Popup", "Modal Close"), a ModalWindowBlocker
        /// (it toggles the direct children, here "Background" and "ModalBase"), and "ModalBase" returned.
        /// </summary>
        internal static Transform ModalRoot(GameObject root)
        {
            Build.ModalAnimator(root);
            Build.Image("Background", root.transform);
            Transform modalBase = Build.Ui("ModalBase", root.transform).transform;
            root.AddComponent<ModalWindowBlocker>();
            return modalBase;
        }

        /// <summary>
        /// ErrorModalScript's window: header, message, the cross, close and try-again buttons with their labels. Each
        /// button also closes the window (the prefab's own listener), so a window given actions still closes.
        /// </summary>
        static GameObject ErrorWindow(string name, ErrorModalType type)
        {
            GameObject root = Build.Ui(name);
            var window = root.AddComponent<ErrorModalScript>();
            Transform modalBase = ModalRoot(root);
            window.modalType = type;
            window.animator = root.GetComponent<Animator>();
            window.headerText = Build.Text("HeaderText", modalBase);
            window.errorTextBox = Build.Text("MessageText", modalBase);
            window.crossCloseButton = Build.Button("CrossButton", modalBase, window.CloseWindow);
            window.closeButton = Build.Button("CloseButton", modalBase, window.CloseWindow, "");
            window.closeButtonImage = window.closeButton.GetComponent<Image>();
            window.closeText = window.closeButton.GetComponentInChildren<Text>();
            // The prefab's own label; Init may replace it.
            window.tryAgainButton = Build.Button("TryAgainButton", modalBase, window.CloseWindow, GameManagersScript.Localization.commonModal_tryAgain);
            window.tryAgainButtonImage = window.tryAgainButton.GetComponent<Image>();
            window.tryButtonText = window.tryAgainButton.GetComponentInChildren<Text>();
            return root;
        }

        /// <summary>ExitModalWindow: header, text, and the stay and leave buttons with their labels.</summary>
        static GameObject ExitWindow()
        {
            GameObject root = Build.Ui("ExitModalWindow");
            var window = root.AddComponent<ExitModalWindow>();
            Transform modalBase = ModalRoot(root);
            window.animator = root.GetComponent<Animator>();
            window.header = Build.Text("HeaderText", modalBase);
            window.mainText = Build.Text("MainText", modalBase);
            window.stayText = Build.Button("StayButton", modalBase, window.StayClick, "").GetComponentInChildren<Text>();
            window.leaveText = Build.Button("LeaveButton", modalBase, window.LeaveClick, "").GetComponentInChildren<Text>();
            return root;
        }

        /// <summary>
        /// The out-of-energy window has no script: its texts are the prefab's own, its store button opens
        /// the store on energy and hides it, and its close button hides it (GameObject.SetActive(false)).
        /// </summary>
        static GameObject TiredWindow()
        {
            TextLocalization texts = GameManagersScript.Localization;
            GameObject root = Build.Ui("TiredModalWindow");
            Transform modalBase = ModalRoot(root);
            Build.Text("HeaderText", modalBase, texts.tiredModal_header);
            Build.Text("MainText", modalBase, texts.tiredModal_mainText);
            Button store = Build.Button("StoreButton", modalBase, () => ServerInteractionScript.GetStoreModal(ResourceType.Life), texts.tiredModal_buyFood);
            store.onClick.AddListener(Build.Call(store.gameObject, root, nameof(GameObject.SetActive), false));
            Build.Button("CloseButton", modalBase, Build.Call(root, root, nameof(GameObject.SetActive), false), texts.tiredModal_goAsleep);
            return root;
        }

        /// <summary>
        /// UISettingsModalWindow: the player's stars/steps/cities, avatar, language, sound (mute button and
        /// music slider), the reload and exit buttons (EventTriggers; reload also animates through
        /// ButtonClickAnimation) and the close button.
        /// </summary>
        static GameObject SettingsWindow()
        {
            GameObject root = Build.Ui("SettingsModalWindow");
            var window = root.AddComponent<UISettingsModalWindow>();
            Transform modalBase = ModalRoot(root);
            window.animator = root.GetComponent<Animator>();

            Button avatar = Build.Button("AvatarButton", modalBase, window.AvatarClick);
            window.avatar = Build.Image("Avatar", avatar.transform);
            window.starsText = Build.Text("StarsText", modalBase);
            window.stepsText = Build.Text("StepsText", modalBase);
            window.cityText = Build.Text("CityText", modalBase);

            window.languageButton = Build.Ui("LanguageButton", modalBase);
            window.languageNameText = Build.Text("LanguageNameText", window.languageButton.transform);
            Build.Button("LeftArrowButton", window.languageButton.transform, window.LeftArrowClick);
            Build.Button("RightArrowButton", window.languageButton.transform, window.RightArrowClick);

            Button sound = Build.Button("SoundButton", modalBase);
            window.soundButton = sound.gameObject;
            window.muteImage = Build.Image("MuteIcon", sound.transform);
            sound.onClick.AddListener(Build.Call(sound.gameObject, window, nameof(UISettingsModalWindow.Mute), window.muteImage));
            window.muteIcons = Build.Sprites("SoundIcon", 2);
            window.soundSlider = Build.Ui<Slider>("SoundSlider", modalBase);

            window.reloadButton = Build.Ui("ReloadButton", modalBase);
            Build.ClickTrigger(window.reloadButton, window.ReloadClick);
            Build.Animator(window.reloadButton, ("press", 0.3f));
            window.reloadButton.AddComponent<AnimationController>();
            window.reloadButtonClickAnimController = window.reloadButton.AddComponent<ButtonClickAnimation>();
            window.reloadButtonImages = new[]
            {
                Build.Image("Side", window.reloadButton.transform),
                Build.Image("Top", window.reloadButton.transform),
                Build.Image("Icon", window.reloadButton.transform)
            };
            window.reloadButtonSideSprite = Build.Sprites("ReloadSide", 2);
            window.reloadButtonTopSprite = Build.Sprites("ReloadTop", 2);
            window.reloadButtonIconSprite = Build.Sprites("ReloadIcon", 2);

            window.exitButton = Build.Button("ExitButton", modalBase);
            window.exitButtonEventTrigger = Build.ClickTrigger(window.exitButton.gameObject, window.ExitClick);
            window.exitButtonSpriteSide = Build.Image("Side", window.exitButton.transform);
            window.exitButtonSpriteTop = Build.Image("Top", window.exitButton.transform);
            window.grayExitButtonSpriteSide = Build.Sprite("GrayExitSide");
            window.grayExitButtonSpriteTop = Build.Sprite("GrayExitTop");

            Build.Button("RateButton", modalBase, window.RateClick);
            Build.Button("CloseButton", modalBase, window.CloseWindow);
            return root;
        }

        /// <summary>The loading overlay ("Loading") that GameManagersScript.ShowLoadingShadow puts under the ModalCanvas.</summary>
        static GameObject LoadingShadowObject()
        {
            Image shadow = Build.Image("Loading", null);
            shadow.gameObject.AddComponent<LoadingShadow>();
            return shadow.gameObject;
        }

        /// <summary>BonusGift: an icon, a "+N" text and the Animator with "open".</summary>
        static GameObject BonusGiftObject()
        {
            GameObject root = Build.Ui("BonusGift");
            var gift = root.AddComponent<BonusGift>();
            Build.Animator(root, ("open", 1f));
            gift.icon = Build.Image("Icon", root.transform);
            gift.text = Build.Text("Text", root.transform);
            return root;
        }

        /// <summary>
        /// The "+N"/"-N" pop-up beside a counter: child 0 is the text, which its animation raises; the game
        /// destroys the pop-up once the text is above y = 60. Rise stands in for that animation.
        /// </summary>
        static GameObject Popup()
        {
            GameObject root = Build.Ui("Pop-up");
            Build.Text("Text", root.transform).gameObject.AddComponent<Rise>();
            return root;
        }

        /// <summary>The tutorial's loose arrow: an Image and the Animator with the four directions.</summary>
        static GameObject TipArrow()
        {
            Image arrow = Build.Image("Tip_Arrow", null);
            Build.Animator(arrow.gameObject, ("Arrow_Left", 0.5f), ("Arrow_Right", 0.5f), ("Arrow_Up", 0.5f), ("Arrow_Down", 0.5f));
            return arrow.gameObject;
        }

        /// <summary>Moves its object up 80 units a second: the pop-up's rising animation.</summary>
        class Rise : MonoBehaviour
        {
            void Update()
            {
                transform.localPosition += new Vector3(0f, 80f * Time.deltaTime, 0f);
            }
        }
    }
}
