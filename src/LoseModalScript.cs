/*
 * Runs the popup shown after a lost level. On start it hides its children and shows a loading
 * shadow, then saves the game session to the server. Only once that response deserializes does it
 * fill in time, steps and continue cost, reveal itself, wait out the popup and button animations,
 * and set isInitiated. After that, continue spends gems on the server and resumes play, yes shows
 * an interstitial and restarts the level, and no shows an interstitial, reports the loss and loads
 * the album. Server steps register themselves as retry actions for error handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LoseModalScript : MonoBehaviour {

    public Text header;
    public Text continueText1;
    public Text continueText2;
    public Text continueButtonText;
    public Text tryAgainText;

    public Text YesText;
    public Text NoText;

    /// <summary>
    /// Index 0 and 1 are the enabled Yes and No sprites, and index 2 is the disabled sprite that
    /// both buttons share, so at least three entries are needed.
    /// </summary>
    public Sprite[] buttonsSprites;

    public Image YesButton;
    public Image NoButton;
    public EventTrigger YesButtonTrig;
    public EventTrigger NoButtonTrig;

    public Text timeTextBox;
    public Text stepsTextBox;
    public Text gemTextBox;
    public Text stepsCostTextBox;

    public Button nextButton;
    public Button reloadButton;
    public Animator nextButtonAnimator;

    private MouseInputController mic;

    public Animator animator;

    /// <summary>
    /// Set only at the end of ContinueInit and cleared when closing starts; the continue, yes and
    /// no handlers ignore clicks while it is false.
    /// </summary>
    public bool isInitiated = false;

    private GameObject loadingShadow;

    /// <summary>
    /// Static, so the value is shared across every instance of the popup; the ad callbacks set it
    /// and the continue methods reset it.
    /// </summary>
    static bool ADShown = false;
    // Use this for initialization
    void Start() {
        // Paired with the close event raised in OnDestroy.
        EventManager.onModalWindowOpen.Call(gameObject);

        // Both buttons stay hidden and unclickable until PlayButtonAnimation reveals them after
        // the popup animation.
        nextButton.interactable = false;
        reloadButton.interactable = false;
        nextButton.gameObject.SetActive(false);
        reloadButton.gameObject.SetActive(false);

        mic = GameObject.FindObjectOfType<MouseInputController>();
        header.text = GameManagersScript.Localization.loseModal_header;
        continueText1.text = GameManagersScript.Localization.loseModal_continueText1;
        continueText2.text = GameManagersScript.Localization.loseModal_continueText2;
        continueButtonText.text = GameManagersScript.Localization.loseModal_continueButtonText;
        tryAgainText.text = GameManagersScript.Localization.loseModal_tryAgainText;

        YesText.text = GameManagersScript.Localization.loseModal_YesText;
        NoText.text = GameManagersScript.Localization.loseModal_NoText;
        // Start returns before the save finishes, because Init waits on a server coroutine.
        StartCoroutine(Init());
        if (GameManagersScript.EnableTutorial)
        {
            // In tutorial mode the yes/no choice is locked: the triggers are disabled and both
            // buttons show the disabled sprite.
            SetYesNoButtonState(false);
        }
    }

    void SetYesNoButtonState(bool flag)
    {
        YesButtonTrig.enabled = flag;
        NoButtonTrig.enabled = flag;
        if (flag)
        {
            YesButton.sprite = buttonsSprites[0];
             NoButton.sprite = buttonsSprites[1];
        }
        else
        {
            YesButton.sprite = buttonsSprites[2];
            NoButton.sprite = buttonsSprites[2];
        }
    }

    public IEnumerator Init() {
        // Children stay hidden until ContinueInit has result data to display, so the popup never
        // appears half-filled.
        GetComponent<ModalWindowBlocker>().SetChildRenderer(false);
        loadingShadow = LoadingShadow.CreateLoadingShadow();
        // IESaveGameSession itself starts ContinueInit on success; Init does not wait for that
        // second coroutine.
        yield return StartCoroutine(IESaveGameSession());
    }

    /// <summary>
    /// Started only after the save response deserializes, because LoadResult reads the
    /// CurrentGameSession it fills.
    /// </summary>
    private IEnumerator ContinueInit() {
        LoadResult();
        loadingShadow.GetComponent<LoadingShadow>().CloseLoadingShadow();
        GetComponent<ModalWindowBlocker>().SetChildRenderer(true);
        nextButton.interactable = false;
        reloadButton.interactable = false;
        nextButton.gameObject.SetActive(false);
        reloadButton.gameObject.SetActive(false);

        // Buttons appear only after the full length of the popup animation.
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Popup"));

        if (!GameManagersScript.EnableTutorial)
        {
            // In tutorial mode the buttons are never shown, but isInitiated still becomes true so
            // the continue click works.
            yield return StartCoroutine(PlayButtonAnimation());
        }

        isInitiated = true;
        DgLog.Log("[Modal Window] LoseModal initiated");
    }

    IEnumerator PlayButtonAnimation()
    {
        nextButton.gameObject.SetActive(true);

        if (!GameManagersScript.EnableTutorial)
        {
            reloadButton.gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(nextButtonAnimator, "open"));
        // The buttons become clickable only after their open animation has had time to finish.
        nextButton.interactable = true;

        if (!GameManagersScript.EnableTutorial)
        {
            reloadButton.interactable = true;
        }
    }

    private IEnumerator IESaveGameSession() {
        // Sends the controller's step count and position; if the server call fails, the callback
        // restarts this whole coroutine.
        yield return StartCoroutine(ServerInteractionScript.SaveGame(mic.step, mic.currentPositionData, GameManagersScript.ExitGame,
            () => { StartCoroutine(IESaveGameSession()); }));

        // On IsError nothing more happens here; recovery relies on the retry callback passed
        // above.
        if (!ServerInteractionScript.IsError) {
            List<UnityEngine.Events.UnityAction> repeatActions = new List<UnityEngine.Events.UnityAction>();
            // Retrying from the error handler re-enters through SaveGameSession, which restarts
            // this coroutine.
            repeatActions.Add(SaveGameSession);
            try {
                ServerInteractionScript.DeserializeServerResponse(ServerResponceType.GameSession, GameManagersScript.ExitGame, repeatActions);
                // Reached only if deserialization does not throw, so a failed parse leaves the
                // popup hidden behind the loading shadow.
                StartCoroutine(ContinueInit());
            }
            catch (ServerInteractionException e) {
                DgLog.Log("[Modal Window] Error in IESaveGameSession: " + e.Message);
            }
            catch (Exception e) {
                DgLog.Log("[Modal Window] Error in IESaveGameSession: " + e.Message);
                EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, repeatActions);
            }
        }
    }

    public void SaveGameSession() {
        StartCoroutine(IESaveGameSession());
    }

    private void LoadResult() {
        TimeSpan timeInGame = ServerInteractionScript.CurrentGameSession.TimeInGame;

        timeTextBox.text = AdaptiveTimerString.GetFormarTimerString(timeInGame);
        stepsTextBox.text = ServerInteractionScript.CurrentGameSession.Steps.ToString();

        if (GameManagersScript.EnableTutorial) {
            gemTextBox.text = string.Format("0");
        }
        else {
            // A ContinueCost of 5 shows "-5"; tutorial shows "0" because tutorial continues skip
            // the gem check.
            gemTextBox.text = string.Format("-{0}",
                ServerInteractionScript.CurrentLevel.ContinueCost);
        }

       

        // A ContinueSteps of 10 shows "+10".
        stepsCostTextBox.text = string.Format("+{0}",
            ServerInteractionScript.CurrentLevel.ContinueSteps);
       
    }

    public void ContinueClick() {
        if (isInitiated) {

            if (GameManagersScript.EnableTutorial) {

                // Tutorial mode expects a TrainingController in the scene; an active one is
                // switched off before continuing.
                TrainingController trainingController = FindObjectOfType<TrainingController>();

                if (trainingController.isActive) {
                    trainingController.OFF(false);
                }

                StartCoroutine(IEContinue());
            }
            else if (ServerInteractionScript.CurrentUser.HardCoin < ServerInteractionScript.CurrentLevel.ContinueCost && !GameManagersScript.EnableTutorial) {
                Dictionary<ModalWindowsParameters, object> parameters = new Dictionary<ModalWindowsParameters, object>();
                parameters.Add(ModalWindowsParameters.Message, GameManagersScript.Localization.info_notEnoughGems);
                parameters.Add(ModalWindowsParameters.TryButtonText, GameManagersScript.Localization.commonModal_buyFood);

                // The modal's try button opens the store on the HardCoin page.
                UnityEngine.Events.UnityAction TryAction = () => { ServerInteractionScript.GetStoreModal(ResourceType.HardCoin); };
                parameters.Add(ModalWindowsParameters.TryAction, TryAction);

                // Requires an object tagged MainUICanvas to parent the modal.
                ModalWindowsManager.CreateModalWindow(ModalWindowsType.InfoModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform, parameters);
            }
            else {
                StartCoroutine(IEContinue());
            }
        }
    }

    public void YesClick() {
        if (isInitiated && !GameManagersScript.EnableTutorial) {

            // With zero energy the restart is refused and the tired modal opens instead.
            if (ServerInteractionScript.CurrentUser.Energy == 0) {
                ModalWindowsManager.CreateModalWindow(ModalWindowsType.TiredModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform, null);
            }
            else {
                // The restart runs only from the first callback; the second callback does nothing.
                ADManager.TryShowInterstitial(this, () => { ADShown = true; YesContinue(); }, () => { }, Utils.Ref<bool>(false), 10);
            }
        }
    }

    /// <summary>
    /// Closes the shared loading shadow before the restart coroutine talks to the server.
    /// </summary>
    void YesContinue()
    {
        DgLog.Log("[lose modal] Yes Continue");
        GameManagersScript.CloseLoadinghadow();
        StartCoroutine(IERestartGame());
        ADShown = false;
    }

    public void NoClick() {

        if (isInitiated && !GameManagersScript.EnableTutorial) {
            // The loss path, like the yes path, runs only from the interstitial's first callback.
            ADManager.TryShowInterstitial(this, () => { ADShown = true; NoContinue(); }, () => { }, Utils.Ref<bool>(false), 10);
        }
    }

    public void NoContinue()
    {
        DgLog.Log("[lose modal] No Continue ");
        GameManagersScript.CloseLoadinghadow();
        StartCoroutine(IELoseGame());
        ADShown = false;
    }

    /// <summary>
    /// After a successful continue, this shows the granted steps as a bonus gift and keeps the gift
    /// manager inactive until WaitAndClose re-enables it. Any other close reports results and
    /// resets the per-level continue and hint counters.
    /// </summary>
    public void CloseWindow() {
        if (GameManagersScript.Continued)
        {
            GameManagersScript.Continued = false;
            selrorex.BonusGiftManager.Active = false;
            selrorex.BonusGiftManager.Show(BonusGift.Icon.Steps, "+" + GameManagersScript.CurrentLevel.ContinueSteps);
        }
        else
        {
            GameAnalytics.Analytics.LevelsR();
            GameAnalytics.AnalyticsV2.Result();
            GameManagersScript.ContinuesRequested = 0;
            GameManagersScript.HintsRequested = 0;
        }
        StartCoroutine(WaitAndClose());
    }


    /// <summary>
    /// The final-loss close: it reports results, resets the counters and leaves for the album
    /// instead of returning to play.
    /// </summary>
    public void CloseWindow2()
    {
        GameAnalytics.Analytics.LevelsR();
        GameAnalytics.AnalyticsV2.Result();
        GameManagersScript.ContinuesRequested = 0;
        GameManagersScript.HintsRequested = 0;
       
        StartCoroutine(WaitAndLoadAlbum());
    }

    private IEnumerator WaitAndClose()
    {
        // Clearing the flag first blocks clicks while the close animation plays.
        isInitiated = false;
        animator.Play("Modal Close");
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Close"));
        // Destroy takes effect at the end of the frame, so the next line still runs; OnDestroy
        // then raises the close event.
        Destroy(gameObject);
        selrorex.BonusGiftManager.Active = true;
    }

    private IEnumerator WaitAndLoadAlbum()
    {
        isInitiated = false;
        animator.Play("Modal Close");
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Close"));
        // The scene load runs on SceneManagerScript's instance because coroutines on this object
        // stop when it is destroyed.
        SceneManagerScript.instance.StartCoroutine(SceneManagerScript.LoadScene(Scenes.Album));
        Destroy(gameObject);
    }

    /// <summary>
    /// Wrapper used as the retry action for IEContinue.
    /// </summary>
    void TryContinue() {
        StartCoroutine(IEContinue());
    }

    private IEnumerator IEContinue() {
        GameManagersScript.ShowLoadingShadow();
        // The loading shadow covers the whole server call and is closed before the result is
        // checked.
        yield return StartCoroutine(ServerInteractionScript.ContinueCurrentGameSession());
        GameManagersScript.CloseLoadinghadow();

        if (!ServerInteractionScript.IsError) {
            List<UnityEngine.Events.UnityAction> repeatActions = new List<UnityEngine.Events.UnityAction>();
            repeatActions.Add(TryContinue);
            try {
                ServerInteractionScript.DeserializeServerResponse(ServerResponceType.GameSession, GameManagersScript.ExitGame, repeatActions);
                // The controller resumes only after the continued session deserializes.
                mic.Continue();
                SoundManagerScript.CreateSound(SoundEffect.Continue);

                // Counts continues for the level; CloseWindow's non-continue branch and
                // CloseWindow2 reset it to zero.
                GameManagersScript.ContinuesRequested++;
                // Makes the CloseWindow call below take the bonus-gift branch.
                GameManagersScript.Continued = true;
                GameAnalytics.Analytics.LevelsCR(GameAnalytics.Analytics.LevelContinue.level_continue);
                GameAnalytics.Analytics.SpentCurrency(CurrencyType.HardCoin, GameManagersScript.CurrentLevel.ContinueCost);
                GameAnalytics.Analytics.ShopBought(GameAnalytics.Analytics.BoughtItem.level_continue.ToString(), GameManagersScript.CurrentLevel.ContinueCost);

                GameAnalytics.AnalyticsV2.ContinueRestart(GameAnalytics.AnalyticsV2.LevelContinueEType.Continue);
                GameAnalytics.AnalyticsV2.Currency(GameAnalytics.AnalyticsV2.CurrencyType.HardCoin, GameManagersScript.CurrentLevel.ContinueCost);
                GameAnalytics.AnalyticsV2.Item(GameAnalytics.AnalyticsV2.ItemPurchasedEType.LevelContinue.ToString(), GameManagersScript.CurrentLevel.ContinueCost);

                CloseWindow();
            }
            catch (ServerInteractionException e) {
                DgLog.Log("[Modal Window] Error in IEContinue: " + e.Message);
            }
            catch (Exception e) {
                DgLog.Log("[Modal Window] Error in IEContinue: " + e.Message);
                EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, repeatActions);
            }
        }
    }

    void TryLoseGame() {
        StartCoroutine(IELoseGame());
    }

    /// <summary>
    /// Reports the loss to the server, retrying this coroutine through the callback if the call
    /// fails.
    /// </summary>
    private IEnumerator IELoseGame() {
        yield return StartCoroutine(ServerInteractionScript.LoseGame(GameManagersScript.ExitGame,
            () => { StartCoroutine(IELoseGame()); }));
        if (!ServerInteractionScript.IsError) {
            List<UnityEngine.Events.UnityAction> repeatActions = new List<UnityEngine.Events.UnityAction>();
            repeatActions.Add(TryLoseGame);
            try {
                ServerInteractionScript.DeserializeServerResponse(ServerResponceType.GameSession, GameManagersScript.ExitGame, repeatActions);
                CloseWindow2();
            }
            catch (ServerInteractionException e) {
                DgLog.Log("[Modal Window] Error in IELoseGame: " + e.Message);
            }
            catch (Exception e) {
                DgLog.Log("[Modal Window] Error in IELoseGame: " + e.Message);
                EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, repeatActions);
            }
        }
    }

    private IEnumerator IERestartGame() {
        // If the user is still in a session, the loss must reach the server before the restart;
        // otherwise the restart happens locally at once.
        if (ServerInteractionScript.CurrentUser.InGame) {
            yield return StartCoroutine(ServerInteractionScript.LoseGame(GameManagersScript.ExitGame,
                () => { StartCoroutine(IELoseGame()); }));
            if (!ServerInteractionScript.IsError) {
                List<UnityEngine.Events.UnityAction> repeatActions = new List<UnityEngine.Events.UnityAction>();
                repeatActions.Add(TryLoseGame);
                try {
                    ServerInteractionScript.DeserializeServerResponse(ServerResponceType.GameSession, GameManagersScript.ExitGame, repeatActions);
                    FindObjectOfType<GameSessionInitiator>().Restart();
                    GameAnalytics.Analytics.LevelsCR(GameAnalytics.Analytics.LevelContinue.restart);
                    GameAnalytics.AnalyticsV2.ContinueRestart(GameAnalytics.AnalyticsV2.LevelContinueEType.Restart);
                    CloseWindow();
                }
                catch (ServerInteractionException e) {
                    DgLog.Log("[Modal Window] Error in IERestartGame (IELose): " + e.Message);
                }
                catch (Exception e) {
                    DgLog.Log("[Modal Window] Error in IERestartGame (IELose): " + e.Message);
                    EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, repeatActions);
                }
            }
        }
        else {
            FindObjectOfType<GameSessionInitiator>().Restart();
            GameAnalytics.Analytics.LevelsCR(GameAnalytics.Analytics.LevelContinue.restart);
            GameAnalytics.AnalyticsV2.ContinueRestart(GameAnalytics.AnalyticsV2.LevelContinueEType.Restart);

            CloseWindow();
        }
        
    }
    
    /// <summary>
    /// Raises the close event matching the open event from Start, whichever path destroyed the
    /// window.
    /// </summary>
    private void OnDestroy()
    {
        EventManager.onModalWindowClose.Call(gameObject);
    }
}
