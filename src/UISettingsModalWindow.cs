/*
 * Drives a settings popup. On creation it registers with the event and cancel systems, then a
 * coroutine fills in player stats, the mute and reload button visuals, the music slider and the
 * language label, loads the avatar, and only then reveals its contents. User actions either change
 * the shared settings and announce the change through onSettingsUpdate, or open other modal
 * windows and scene-specific leave prompts. Closing plays a close animation before the object is
 * destroyed, and OnDestroy undoes the registrations made in Start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UISettingsModalWindow : MonoBehaviour
{
    public Slider soundSlider;
    public SoundManagerScript soundManager;

    /// <summary>
    /// Index into languageNames; it stays 0 when the saved language is not found.
    /// </summary>
    private int currentLanguageId;

    public Text languageNameText;
    ArrayList languageNames = new ArrayList();

    public UnityEngine.UI.Image avatar;

    public Text starsText;
    public Text stepsText;
    public Text cityText;

    public Sprite[] reloadButtonTopSprite;
    public Sprite[] reloadButtonSideSprite;
    public Sprite[] reloadButtonIconSprite;

    public Sprite grayExitButtonSpriteTop;
    public Sprite grayExitButtonSpriteSide;

    public Image exitButtonSpriteTop;
    public Image exitButtonSpriteSide;

    public Button exitButton;
    public EventTrigger exitButtonEventTrigger;
    public Image[] reloadButtonImages;
    public GameObject reloadButton;
    public ButtonClickAnimation reloadButtonClickAnimController;
    public GameObject languageButton;
    public GameObject soundButton;
    private bool isRated = true;
    public Animator animator;
    public Sprite[] muteIcons;
    public Image muteImage;
    private bool isInitiated = false;

    // Use this for initialization
    private void Start()
    {
        // Each registration here has a matching removal in OnDestroy.
        EventManager.onAvatarLoad.Subscribe(UpdateAvatar);        
        GameManagersScript.AddCancelAction(CloseWindow);
        StartCoroutine(Init());
    }

    // Update is called once per frame
    private void Update()
    {

    }

    IEnumerator Init()
    {
        EventManager.onModalWindowOpen.Call(gameObject);
        // Children stay hidden behind the loading shadow until the avatar has loaded.
        GetComponent<ModalWindowBlocker>().SetChildRenderer(false);
        GameManagersScript.ShowLoadingShadow();
        // During the tutorial the exit button is disabled both as a Button and as an EventTrigger,
        // and it is shown with gray sprites.
        if (GameManagersScript.EnableTutorial == true)
        {
            exitButton.enabled = false;
            exitButtonEventTrigger.enabled = false;
            exitButtonSpriteTop.sprite = grayExitButtonSpriteTop;
            exitButtonSpriteSide.sprite = grayExitButtonSpriteSide;
        }

        // Any missing progress value is shown as 0.
        if (ServerInteractionScript.CurrentUser.Progress != null)
        {
            if (ServerInteractionScript.CurrentUser.Progress.stars != null)
                starsText.text = ServerInteractionScript.CurrentUser.Progress.stars.ToString();
            else
                starsText.text = 0.ToString();
            if (ServerInteractionScript.CurrentUser.Progress.city != null)
                cityText.text = ServerInteractionScript.CurrentUser.Progress.city.ToString();
            else
                cityText.text = 0.ToString();
            if (ServerInteractionScript.CurrentUser.Progress.steps != null)
            {
                int steps = (int)ServerInteractionScript.CurrentUser.Progress.steps;
                // Counts above 9999 are shown in rounded thousands: 15700 becomes 15.7 and is
                // displayed as 16k.
                if (steps > 9999)
                    stepsText.text = string.Format("{0}k", Mathf.RoundToInt(steps / 1000.0f));
                else
                    stepsText.text = steps.ToString();
            }
            else
                stepsText.text = 0.ToString();
        }
        else
        {
            starsText.text = 0.ToString();
            cityText.text = 0.ToString();
            stepsText.text = 0.ToString();
        }
        SetMuteIcon();
        SetRealodButtonSprites();
        soundSlider.value = GameManagersScript.Settings.musicVolume;

        // Every slider change writes the volume into the shared settings and fires
        // onSettingsUpdate.
        soundSlider.onValueChanged.AddListener((float x) =>
        {
            x = soundSlider.value;
            GameManagersScript.Settings.musicVolume = x;
            EventManager.onSettingsUpdate.Call();
        });

        InitLanguageNames();
        RefreshLanguageName();
        // When the load finishes, the avatar sprite is taken from FileManager.ImageSprite and
        // stored in GameManagersScript.UserAvatar before it is shown.
        yield return StartCoroutine(FileManager.LoadAvatar(ServerInteractionScript.CurrentUser));
        GameManagersScript.UserAvatar = FileManager.ImageSprite;
        UpdateAvatar();
        GameManagersScript.CloseLoadinghadow();
        GetComponent<ModalWindowBlocker>().SetChildRenderer(true);
        // isInitiated becomes true only after the length of the popup animation has elapsed.
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Popup"));
        isInitiated = true;
    }

    void InitLanguageNames()
    {
        // Only one language is added, so the search below can only select index 0.
        languageNames.Add(Language.RU);

        for (int i = 0; i < languageNames.Count; i++)
        {
            if ((Language)languageNames[i] == GameManagersScript.Settings.language)
            {
                currentLanguageId = i;
                break;
            }
        }
    }

    void RefreshLanguageName()
    {
        // Besides updating the label, this writes the selected language back into the settings and
        // fires onSettingsUpdate. Calling it right after InitLanguageNames therefore replaces an
        // unmatched saved language with the first entry.
        languageNameText.text = LanguagesDictionary.dictionary[(Language)languageNames[currentLanguageId]];
        GameManagersScript.Settings.language = (Language)languageNames[currentLanguageId];
        EventManager.onSettingsUpdate.Call();
    }

    public void RateClick()
    {
        ModalWindowsManager.CreateModalWindow(ModalWindowsType.GoogleVoteModal, GameObject.FindGameObjectWithTag("ModalCanvas").transform);
    }

    public void UpdateAvatar()
    {
       avatar.sprite = GameManagersScript.UserAvatar;
       avatar.SetNativeSize();
    }

    public void ExitClick()
    {
        // Nothing happens during the tutorial or in scenes other than the three handled below.
        if (GameManagersScript.EnableTutorial == false)
        {
            switch (GameManagersScript.CurrentScene)
            {
                case Scenes.WorldMap:
                    ModalWindowsManager.CreateModalWindow(ModalWindowsType.ExitModal, GameObject.FindGameObjectWithTag("ModalCanvas").transform);
                    break;

                case Scenes.Album:
                    FindObjectOfType<AlbumManagerScript>().AskLeavingAlbum();
                    break;

                case Scenes.GameLevel:
                    FindObjectOfType<GameEndingManager>().AskLeavingGameLevel();
                    break;
            }
        }
    }

    public void ReloadClick()
    {
        // This only acts inside a level; elsewhere the click is ignored, and
        // SetRealodButtonSprites has also disabled the button's EventTrigger.
        if (GameManagersScript.CurrentScene == Scenes.GameLevel)
        {
            reloadButtonClickAnimController.PressButtonAnimation(reloadButtonClickAnimController.gameObject);
            // With no energy left, a tired window opens instead of a restart; the settings window
            // closes in both cases.
            if (ServerInteractionScript.CurrentUser.Energy == 0)
            {
                ModalWindowsManager.CreateModalWindow(ModalWindowsType.TiredModal, GameObject.FindGameObjectWithTag("ModalCanvas").transform);
            }
            else
            {
                ServerInteractionScript.RestartGame();
                DgLog.Log("Click restart game");
            }
            CloseWindow();
        }
    }

    public void LeftArrowClick()
    {
        // C# % keeps the sign of the dividend. With three entries, index 0 becomes -1, -1 % 3
        // stays -1, and adding the count wraps it to 2.
        currentLanguageId--;
        currentLanguageId = currentLanguageId % languageNames.Count;
        if (currentLanguageId < 0)
        {
            currentLanguageId += languageNames.Count;
        }
        RefreshLanguageName();
    }

    public void RightArrowClick()
    {
        currentLanguageId++;
        currentLanguageId = currentLanguageId % languageNames.Count;
        RefreshLanguageName();
    }


    public void SetRealodButtonSprites()
    {
        // Sprite index 0 is the inactive look used outside a level and index 1 is the active one;
        // reloadButtonImages holds the side, top and icon images in that order.
        if (GameManagersScript.CurrentScene != Scenes.GameLevel)
        {
            reloadButton.GetComponent<EventTrigger>().enabled = false;
            reloadButtonImages[0].sprite = reloadButtonSideSprite[0];
            reloadButtonImages[1].sprite = reloadButtonTopSprite[0];
            reloadButtonImages[2].sprite = reloadButtonIconSprite[0];
        }
        else
        {
            reloadButton.GetComponent<EventTrigger>().enabled = true;
            reloadButtonImages[0].sprite = reloadButtonSideSprite[1];
            reloadButtonImages[1].sprite = reloadButtonTopSprite[1];
            reloadButtonImages[2].sprite = reloadButtonIconSprite[1];
        }
    }

    public void Mute(Image senderIcon)
    {
        // The icon is then refreshed from Settings.isMuted rather than from a local flag.
        SoundManagerScript.Mute();
        SetMuteIcon();
    }

    void SetMuteIcon()
    {
        // muteIcons[0] is shown when sound is on and muteIcons[1] when it is muted.
        if (GameManagersScript.Settings.isMuted == false)
        {
            muteImage.sprite = muteIcons[0];
        }
        else
        {
            muteImage.sprite = muteIcons[1];
        }
    }

    public void AvatarClick()
    {
        ModalWindowsManager.CreateModalWindow(ModalWindowsType.ProfileModal, GameObject.FindGameObjectWithTag("ModalCanvas").transform);
        var training = GameObject.Find("TrainingCanvas").GetComponent<TrainingController>();
        // When the tutorial controller is at story 112, opening the profile also calls OFF(false)
        // on it.
        if (training.currentStory == 112)
        {
            training.OFF(false);
        }
    }

    public void CloseWindow()
    {
        StartCoroutine(WaitAndClose());
    }

    IEnumerator WaitAndClose()
    {
        // Destruction is delayed by the length of the close clip so the animation is visible;
        // OnDestroy then runs the cleanup.
        animator.Play("Modal Close");
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Close"));
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        EventManager.onAvatarLoad.UnSubscribe(UpdateAvatar);
        EventManager.onModalWindowClose.Call(this.gameObject);
        GameManagersScript.RemoveCancelAction(CloseWindow);    
    }
}
