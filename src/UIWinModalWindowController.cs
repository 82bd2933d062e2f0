/*
 * Drives the win dialog shown after a level ends. Start hides the buttons and the new-city panel,
 * then runs a chain of coroutines. The chain asks the server for video bonus info, then for newly
 * opened cities, merges any of those cities into two local city files, and only then fills in the
 * result texts. EndInit reveals the window and waits for the popup and button animations before
 * setting isInitiated. It then plays one star animation per earned star, adds the rating table
 * and, for a top-ranked new record, a medal, and finally offers the rate prompt. Button handlers
 * act only after isInitiated; close and reload may first show an interstitial ad and then load a
 * scene, while X2Click requests a rewarded video and confirms the bonus with the server once it
 * pays out.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using GameAnalytics;

using selrorex;

/// <summary>
/// Class for controll the UI in modal window when player has win
/// </summary>
public class UIWinModalWindowController : MonoBehaviour
{
    #region Links
    public Text header;
    /// <summary>
    /// Start gives getX2Text a "+0" placeholder, and LoadResult later replaces it with the value of
    /// the first video item.
    /// </summary>
    public Text getX2Text;
    public Text didYouKnowText;
    public Text newCityOpenText;

    /// <summary>
    /// LoadResult fills these three fields from ServerInteractionScript.CurrentGameSession.
    /// </summary>
    public Text StepsText;
    public Text TimeText;
    public Text LootText;

    /// <summary>
    /// The lengths of the "Modal Popup" and "Modal Close" clips set the waits in EndInit and
    /// WaitAndClose. The medal prefab is also parented under this animator's transform.
    /// </summary>
    public Animator windowAnimator;
    public Animator reloadButtonAnimator;
    public Animator nextButtonAnimator;

    /// <summary>
    /// Both buttons stay hidden and non-interactive until PlayButtonAnimation, and the reload
    /// button stays hidden for the whole tutorial.
    /// </summary>
    public Button nextButton;
    public Button reloadButton;

    /// <summary>
    /// Show the current state of modal window
    /// </summary>
    public bool isInitiated = false;

    /// <summary>
    /// SetX2ButtonSkin uses index 0 for the available X2 button and index 1 for the used one, so
    /// the array needs at least two sprites.
    /// </summary>
    public Sprite[] buttonSkins;
    public Image X2ButtonImage;
    public EventTrigger buttonTrigger;

    /// <summary>
    /// LoadResult shows this panel only when SaveNewCities added a city that was not already in the
    /// local open-city file.
    /// </summary>
    public GameObject newCityPanel;

    /// <summary>
    /// Medal prefab
    /// </summary>
    public GameObject medalPrefab;

    /// <summary>
    /// Medal controller
    /// </summary>
    public MedalScript medalAnim;

    /// <summary>
    /// InitRateTable creates this as a child of the window after the stars have played, and
    /// CloseWindow closes it along with the window.
    /// </summary>
    public GameObject ratingTablePrefab;
    /// <summary>
    /// Rating table controller
    /// </summary>
    RatingTableScript ratingTable;

    [SerializeField]
    float starsAnimDelay = .5f;

    /// <summary>
    /// Stars of the result
    /// </summary>
    public StarController[] stars;

    #endregion

    /// <summary>
    /// New opened cities, wich we must save
    /// </summary>
    bool isNewCities;

    MouseInputController mic;

    /// <summary>
    /// Flag to stop X2 coroutine
    /// </summary>
    readonly selrorex.Utils.Ref<bool> adAbortFlag = new selrorex.Utils.Ref<bool>(false);

    /// <summary>
    /// Either interstitial callback sets this to true, and both continue coroutines wait on it
    /// before loading their scene.
    /// </summary>
    bool ADStop;

    /// <summary>
    /// Use time X2
    /// </summary>
    public bool X2Use = false;

    /// <summary>
    /// This holds the coroutine returned by TryShowRewardedVideo, which X2_RewardedVideo_Closed
    /// stops when no reward was granted.
    /// </summary>
    Coroutine adAbortCoroutine;

    /// <summary>
    /// Unity start
    /// </summary>
    void Start()
    {
        // The open event is sent before any setup, and OnDestroy sends the matching close event.
        EventManager.onModalWindowOpen.Call(gameObject);
        // Until the server data arrive, the panel and both buttons start hidden and disabled.
        newCityPanel.SetActive(false);
        nextButton.interactable = false;
        reloadButton.interactable = false;
        nextButton.gameObject.SetActive(false);
        reloadButton.gameObject.SetActive(false);

        mic = FindObjectOfType<MouseInputController>();

        header.text = GameManagersScript.Localization.winModal_header;
        didYouKnowText.text = GameManagersScript.Localization.winModal_didYouKnowText;
        newCityOpenText.text = GameManagersScript.Localization.winModal_newCityOpenText;

        // This placeholder stays until LoadResult writes the real bonus value.
        getX2Text.text = string.Format("+{0}", 0);

        StartCoroutine(Init());
    }

    private void Update()
    {
    }

    #region Methods
    
    /// <summary>
    /// Click on shadow action
    /// </summary>
    public void ShadowClick()
    {
        // During the tutorial a click on the shade does nothing. Otherwise it behaves like the
        // close button, which still requires isInitiated.
        if (!GameManagersScript.EnableTutorial)
        {
            CloseButtonClick();
        }
    }

    /// <summary>
    /// Init level ending after modal window open
    /// </summary>
    public IEnumerator Init()
    {
        // Hiding the child renderers keeps the unfilled window from being drawn while the server
        // requests run, and EndInit turns them back on.
        GetComponent<ModalWindowBlocker>().SetChildRenderer(false);
        yield return StartCoroutine(GetVideoBonus());
    }

    /// <summary>
    /// Request the video bonus info of this level
    /// </summary>
    /// <returns></returns>
    private IEnumerator GetVideoBonus()
    {
        // If IsError is set after the request, nothing further in the chain starts, so the window
        // stays hidden with no buttons.
        yield return StartCoroutine(ServerInteractionScript.GetVideoBonus());

        if (!ServerInteractionScript.IsError)
        {
            try
            {
                // Deserialize the video bonus info from server
                ServerInteractionScript.DeserializeServerResponse(
                    ServerResponceType.VideoBonusInfo,
                    GameManagersScript.ExitGame,
                    new List<UnityAction> { () => { StartCoroutine(GetVideoBonus()); } });
                // The next stage starts only if deserialization did not throw. A
                // ServerInteractionException is logged and ends the chain here. The retry action
                // passed above restarts this coroutine from the request.
                StartCoroutine(GetNewCities());
            }
            catch (ServerInteractionException ex)
            {
                DgLog.Log("[Modal Window] Error in IESaveGameSession: " + ex.Message);
            }
        }
    }

    private IEnumerator GetNewCities()
    {
        yield return StartCoroutine(ServerInteractionScript.GetNewOpenCities());

        if (!ServerInteractionScript.IsError)
        {
            try
            {
                // Deserialize the new cities from server
                ServerInteractionScript.DeserializeServerResponse(
                    ServerResponceType.NewCity,
                    GameManagersScript.ExitGame,
                    new List<UnityAction> { () => { StartCoroutine(GetNewCities()); } });
                // A null or empty list skips all file work and goes straight to LoadResult.
                if (ServerInteractionScript.NewCities != null && ServerInteractionScript.NewCities.Length > 0)
                {
                    StartCoroutine(SaveNewCities());
                }
                else
                {
                    LoadResult();
                }
            }
            catch (ServerInteractionException ex)
            {
                DgLog.Log("[Modal Window] Error in IESaveGameSession: " + ex.Message);
            }
        }
    }

    /// <summary>
    /// Сохраняем все открытые города в локальный файл
    /// </summary>
    /// <returns></returns>
    private IEnumerator SaveNewCities()
    {
        // openCities collects every city ever opened for the full file, and newCities collects
        // this round's additions for the session file.
        NewOpenCityEntity openCityEntity = new NewOpenCityEntity();
        List<City> openCities = new List<City>();
        List<City> newCities = new List<City>();
        // LoadOpenCityList fills the shared FileManager.textFileBuffer, so it must be deserialized
        // right away, before the second load overwrites the buffer.
        yield return StartCoroutine(FileManager.LoadOpenCityList());
        openCityEntity.Deserialize(FileManager.textFileBuffer);
        if (openCityEntity.newOpenCities != null)
        {
            foreach (JsonCityAbstract jsonCity in openCityEntity.newOpenCities)
                openCities.Add(new City(jsonCity));
        }
        // Only cities whose abbreviation is missing from the loaded file are added. For example,
        // if the server returns A and B and the file already has A, only B goes into both lists
        // and isNewCities becomes true.
        foreach (City city in ServerInteractionScript.NewCities)
        {
            if (!FindCity(city.Abbreviation, openCityEntity))
            {
                isNewCities = true;
                openCities.Add(city);
                newCities.Add(city);
            }
        }
        openCityEntity.LoadCities(openCities.ToArray());
        // Сохраняется файл со всеми открытыми городами
        FileManager.SaveOpenCityListFile(openCityEntity);

        // Дополняется файл городов, открытых на текущей сессии
        NewOpenCityEntity newOpenCityEntity = new NewOpenCityEntity();
        // This second load reuses the same buffer, which is why the first file's content was
        // consumed above.
        yield return StartCoroutine(FileManager.LoadNewOpenCityList());
        newOpenCityEntity.Deserialize(FileManager.textFileBuffer);
        if (newOpenCityEntity.newOpenCities != null)
        {
            foreach (JsonCityAbstract jsonCity in newOpenCityEntity.newOpenCities)
            {
                // Earlier session entries are appended after this round's cities, so newCities
                // lists this round first and older ones after.
                newCities.Add(new City(jsonCity));
            }
        }
        // Clearing the server list keeps the same cities from being processed again.
        ServerInteractionScript.NewCities = null;

        newOpenCityEntity.LoadCities(newCities.ToArray());
        // Сохраняется файл с новыми открытыми городами
        FileManager.SaveNewOpenCityListFile(newOpenCityEntity);
        LoadResult();
    }


    /// <summary>
    /// Находим город по локальной сборке
    /// </summary>
    /// <param name="cityAbbr">Аббревиатура города</param>
    /// <param name="_openCityEntity">Сборка</param>
    /// <returns></returns>
    private bool FindCity(string cityAbbr, NewOpenCityEntity _openCityEntity)
    {
        // FindCity scans linearly with string equality on the abbreviation and returns false when
        // the entity or its array is null.
        bool fCity = false;
        if (_openCityEntity != null && _openCityEntity.newOpenCities != null)
        {
            for (int i = 0; i < _openCityEntity.newOpenCities.Length; i++)
            {
                if (_openCityEntity.newOpenCities[i].abbreviation == cityAbbr)
                {
                    fCity = true;
                    break;
                }
            }
        }
        return fCity;
    }

    /// <summary>
    /// Анимация кнопочек
    /// </summary>
    /// <returns></returns>
    private IEnumerator PlayButtonAnimation()
    {
        // The next button is always shown, while the reload button is shown and enabled only
        // outside the tutorial.
        nextButton.gameObject.SetActive(true);
        if (!GameManagersScript.EnableTutorial)
        {
            reloadButton.gameObject.SetActive(true);
        }
        // The buttons become clickable only after the "open" clip of nextButtonAnimator has had
        // time to play.
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(nextButtonAnimator, "open"));
        nextButton.interactable = true;
        if (!GameManagersScript.EnableTutorial)
        {
            reloadButton.interactable = true;
        }
    }

    /// <summary>
    /// Показ результата
    /// </summary>
    private void LoadResult()
    {
        StepsText.text = ServerInteractionScript.CurrentGameSession.Steps.ToString();
        // The TimeSpan constructor normalizes the seconds, so a time of 125 becomes 2 minutes 5
        // seconds before formatting.
        TimeSpan time = new TimeSpan(0, 0, ServerInteractionScript.CurrentGameSession.Result.time);
        TimeText.text = AdaptiveTimerString.GetFormarTimerString(time);
        LootText.text = string.Format("+{0}", ServerInteractionScript.CurrentGameSession.Result.softCoin.ToString());
        // This reads VideoItems[0], so the video bonus response must have supplied at least one
        // item.
        getX2Text.text = string.Format("+{0}", ServerInteractionScript.VideoItems[0].Value);
        newCityPanel.SetActive(isNewCities);
        StartCoroutine(EndInit());

        // The level result is reported to both analytics classes after the texts are set.
        Analytics.LevelsR();
        AnalyticsV2.Result();
    }

    private void InitMedal()
    {
        // MedalScript sets isInitialized, and WaitMedalInitializationAndContinue polls it before
        // continuing.
        medalAnim = Instantiate(medalPrefab, windowAnimator.transform).GetComponent<MedalScript>();
    }

    /// <summary>
    /// Завершение инициализации окна
    /// </summary>
    /// <returns></returns>
    private IEnumerator EndInit()
    {
        // Shows the filled-in window and hides the buttons again before the opening animation;
        // the new city panel keeps what LoadResult set.
        GetComponent<ModalWindowBlocker>().SetChildRenderer(true);
        nextButton.interactable = false;
        reloadButton.interactable = false;
        nextButton.gameObject.SetActive(false);
        reloadButton.gameObject.SetActive(false);

        // The buttons are revealed only after the popup clip's length has elapsed.
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(windowAnimator, "Modal Popup"));
        yield return StartCoroutine(PlayButtonAnimation());
        // From here on every click handler responds, even while the stars and medal are still
        // animating.
        isInitiated = true;
        DgLog.Log("[Modal Window] WinModal initiated");
        // Stars play one after another, each receiving its index. With 2 stars, stars[0] finishes
        // before stars[1] starts, so the array must hold at least Result.stars elements.
        int starsCount = ServerInteractionScript.CurrentGameSession.Result.stars;
        for (int i = 0; i < starsCount; i++)
        {
            yield return StartCoroutine(stars[i].PlayStarAnimation(i));
        }
        InitRateTable();
        if (ServerInteractionScript.CurrentGameSession.Result.isNewRecord)
        {
            // A medal appears only for a new record that also has at least one of the three rank
            // flags set.
            if (ServerInteractionScript.CurrentGameSession.Result.levelTop100 ||
                ServerInteractionScript.CurrentGameSession.Result.levelTop1 ||
                ServerInteractionScript.CurrentGameSession.Result.cityTop1)
            {

                // Call if any rekord true
                InitMedal();
                yield return StartCoroutine(WaitMedalInitializationAndContinue());
                // The early exit is needed because WaitMedalInitializationAndContinue calls
                // FinalInitEnding itself; without it the rate step would run twice.
                yield break;
            }
        }
        FinalInitEnding();
    }

    private void InitRateTable()
    {
        var t = Instantiate(ratingTablePrefab, transform);
        ratingTable = t.GetComponent<RatingTableScript>();
    }

    private void FinalInitEnding()
    {
        ShowRateModal();
    }

    private void ShowRateModal()
    {
        // The flag is set and announced before the prompt opens, so later wins skip the prompt.
        // When the prompt is not shown, BonusGiftManager is activated instead.
        if (!GameManagersScript.Settings.isRateModalShown && !GameManagersScript.EnableTutorial)
        {
            GameManagersScript.Settings.isRateModalShown = true;
            EventManager.onSettingsUpdate.Call();
            ModalWindowsManager.CreateModalWindow(ModalWindowsType.GoogleVoteModal, GameObject.FindGameObjectWithTag("ModalCanvas").transform);
        }
        else
        {
            BonusGiftManager.Active = true;
        }
    }

    private IEnumerator WaitMedalInitializationAndContinue()
    {
        // This lambda is checked every frame until the medal reports it is ready.
        yield return new WaitUntil(() => medalAnim.isInitialized);
        if (!GameManagersScript.EnableTutorial)
        {
            // Outside the tutorial, cityTop1 takes priority over levelTop1 when both are set.
            // Either one queues a share modal through GameManagersScript.
            if (ServerInteractionScript.CurrentGameSession.Result.cityTop1)
            {
                GameManagersScript.shareModalType = ShareModal.ShareModalType.TopInCity;
                GameManagersScript.isShareModalToShow = true;
            }
            else if (ServerInteractionScript.CurrentGameSession.Result.levelTop1)
            {
                GameManagersScript.shareModalType = ShareModal.ShareModalType.TopInLevel;
                GameManagersScript.isShareModalToShow = true;
            }
        }
        FinalInitEnding();
    }

    public void DidYouKnowButtonClick()
    {
        // Tutorial masks are cleared on every click, even before the window is initiated.
        if (GameManagersScript.EnableTutorial)
        {
            TrainingController trainingController = FindObjectOfType<TrainingController>();
            trainingController.DeleteAllMask();
        }
        if (isInitiated)
        {
            if (GameManagersScript.EnableTutorial)
            {
                TrainingController trainingController = FindObjectOfType<TrainingController>();
                trainingController.DeleteAllMask();
                // In the tutorial, when FirstWinModal is false, the fact window opens only once
                // the training controller's currentStory is at least 14; earlier stories open
                // nothing.
                if (!GameManagersScript.FirstWinModal)
                {
                    if (trainingController.currentStory >= 14)
                    {
                        // If the first tutorial flag is complete, three training story entries are
                        // marked as blocked; otherwise training is switched off before the fact
                        // window opens.
                        if (GameManagersScript.TutorialComplete[0])
                        {
                            GameManagersScript.blockTrainingStory[12] = true;
                            GameManagersScript.blockTrainingStory[13] = true;
                            GameManagersScript.blockTrainingStory[85] = true;
                        }
                        else
                        {
                            trainingController.OFF(false);
                        }
                        ModalWindowsManager.CreateModalWindow(ModalWindowsType.DidYouKnowModalWindow, GameObject.FindGameObjectWithTag("MainUICanvas").transform);
                    }
                }
                else
                {
                    ModalWindowsManager.CreateModalWindow(ModalWindowsType.DidYouKnowModalWindow, GameObject.FindGameObjectWithTag("MainUICanvas").transform);
                }
            }
            else
            {
                // Outside the tutorial, the fact view is recorded in both analytics classes before
                // the window opens.
                Analytics.Event("fact-view", string.Empty, string.Empty, 1);
                AnalyticsV2.Event("fact-view", new Dictionary<string, object> { });
                ModalWindowsManager.CreateModalWindow(ModalWindowsType.DidYouKnowModalWindow, GameObject.FindGameObjectWithTag("MainUICanvas").transform);
            }
        }
    }

    /// <summary>
    /// Закрыть модальное окно
    /// </summary>
    public void CloseWindow()
    {
        if (GameManagersScript.EnableTutorial)
        {
            TrainingController trainingController = FindObjectOfType<TrainingController>();
            trainingController.DeleteAllMask();
        }
        // Зануляем остававшиеся подсказки и жизни
        GameManagersScript.ContinuesRequested = 0;
        GameManagersScript.HintsRequested = 0;

        // The rating table is closed together with this window when it exists.
        if (ratingTable != null) ratingTable.CloseWindow();

        StartCoroutine(WaitAndClose());
    }

    private IEnumerator WaitAndClose()
    {
        // isInitiated is cleared first, so no button handler acts during the close animation.
        isInitiated = false;
        windowAnimator.Play("Modal Close");
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(windowAnimator, "Modal Close"));
        // Destroy takes effect at the end of the frame, so BonusGiftManager.Clear still runs.
        Destroy(gameObject);
        BonusGiftManager.Clear();
    }

    /// <summary>
    /// Закрыть модальное окно
    /// </summary>
    public void CloseButtonClick()
    {
        if (isInitiated)
        {
            if (!GameManagersScript.EnableTutorial)
            {
                // The scene change happens only when CheckFirstBonus invokes the continuation it
                // receives.
                FindObjectOfType<GameEndingManager>().CheckFirstBonus(() => { StartCoroutine(CloseButtonClickContinue()); });
            }
            else
            {
                StartCoroutine(SceneManagerScript.LoadScene(Scenes.Album));
            }
        }
    }

    private IEnumerator CloseButtonClickContinue()
    {
        // Once the X2 bonus has been used, the interstitial is skipped and the scene loads
        // immediately.
        if (X2Use)
        {
            StartCoroutine(SceneManagerScript.LoadScene(Scenes.Album));
            yield break;
        }
        // Both callbacks set ADStop, so the scene loads whether the ad closes or fails;
        // timeout limits how long the wait lasts.
        ADManager.TryShowInterstitial(this, () => ADStop = true, () => ADStop = true, Utils.Ref<bool>(false), timeout: 10);
        yield return new WaitUntil(delegate ()
        {
            return ADStop;
        });
        StartCoroutine(SceneManagerScript.LoadScene(Scenes.Album));
    }

    /// <summary>
    /// Reload level
    /// </summary>
    public void ReloadButtonClick()
    {
        if (isInitiated)
        {
            if (!GameManagersScript.EnableTutorial)
            {
                // Same flow as CloseButtonClick, but it reloads the game level scene.
                FindObjectOfType<GameEndingManager>().CheckFirstBonus(() => { StartCoroutine(ReloadButtonClickContinue()); });
            }
            else
            {
                StartCoroutine(SceneManagerScript.LoadScene(Scenes.GameLevel));
            }
        }
    }

    private IEnumerator ReloadButtonClickContinue()
    {
        if (X2Use)
        {
            StartCoroutine(SceneManagerScript.LoadScene(Scenes.GameLevel));
            yield break;
        }
        // This is the same interstitial wait as the close path, followed by loading GameLevel.
        ADManager.TryShowInterstitial(this, () => ADStop = true, () => ADStop = true, Utils.Ref<bool>(false), timeout: 10);
        yield return new WaitUntil(delegate ()
        {
            return ADStop;
        });
        StartCoroutine(SceneManagerScript.LoadScene(Scenes.GameLevel));
    }

    /// <summary>
    /// Double gold
    /// </summary>
    public void X2Click()
    {
        if (isInitiated)
        {
            // X2Use is set before the ad request, so repeated clicks cannot start a second video.
            if (X2Use == true) return;
            else
            {
                X2Use = true;
                // Passing false disables the button's event trigger and shows the used skin.
                SetX2ButtonSkin(false);
                if (GameManagersScript.EnableTutorial)
                {
                    TrainingController trainingController = FindObjectOfType<TrainingController>();
                    trainingController.OFF();
                }
                // Closing and failure share one callback. adAbortFlag and the returned coroutine
                // let X2_RewardedVideo_Closed cancel the pending request.
                adAbortCoroutine = ADManager.TryShowRewardedVideo(this, X2_RewardedVideo_Rewarded, X2_RewardedVideo_Closed, X2_RewardedVideo_Closed, adAbortFlag, timeout: 10);
                DgLog.Log("[AD] rewarded video request");
            }
        }
    }

    /// <summary>
    /// Отправка серверу запроса на получения бонуса за рекламу
    /// </summary>
    /// <returns></returns>
    private IEnumerator WatchedVideoConfirm()
    {
        // Deserialization uses the same retry pattern as the video bonus info request, restarting
        // this coroutine on retry.
        yield return StartCoroutine(ServerInteractionScript.ConfirmVideoBonus());
        List<UnityAction> actions = new List<UnityAction>();
        actions.Add(() => { StartCoroutine(WatchedVideoConfirm()); });
        try
        {
            ServerInteractionScript.DeserializeServerResponse(
                ServerResponceType.VideoBonus,
                GameManagersScript.ExitGame,
                actions);
        }
        catch (ServerInteractionException ex)
        {
            DgLog.Log("[Modal Window] Error in WatchedVideoConfirm: " + ex.Message);
        }
    }

    private void X2_RewardedVideo_Rewarded()
    {
        GameManagersScript.CloseLoadinghadow();
        DgLog.Log("[AD] X2 rewarded video - rewarded");
        // Setting IsRewarded lets the later closed callback tell a paid-out video from an
        // abandoned one.
        ADManager.IsRewarded = true;
        StartCoroutine(WatchedVideoConfirm());
    }

    private void SetX2ButtonSkin(bool flag)
    {
        buttonTrigger.enabled = flag;
        if(flag)
        {
            X2ButtonImage.sprite = buttonSkins[0];
        }
        else
        {
            X2ButtonImage.sprite = buttonSkins[1];
        }
    }

    private void X2_RewardedVideo_Closed()
    {
        GameManagersScript.CloseLoadinghadow();
        DgLog.Log("[AD] X2 rewarded video - closed");
        // Without a reward, the closed callback restores everything X2Click changed: X2Use, the
        // skin, the abort flag and the pending coroutine. This lets the player try the video
        // again.
        if (ADManager.IsRewarded)
        {
            ADManager.DestroyRewarded();
        }
        else
        {
            X2Use = false;
            SetX2ButtonSkin(true);
            adAbortFlag.Set(false);
            StopCoroutine(adAbortCoroutine);
        }
    }

    #endregion

    void OnDestroy()
    {
        // This matches the open event sent in Start.
        EventManager.onModalWindowClose.Call(gameObject);
    }
}
