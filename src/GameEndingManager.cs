/*
 * Runs the end of a game level: it reacts to the win and lose events from EventManager, reports
 * the result to the server and shows the matching modal window. On a win, a save request runs
 * first, then a win request, and only after both succeed and the user data is updated does a
 * shared flag let the delayed win window open. On a lose, the lose window opens at once, while
 * leaving a level early goes through a yes/no confirmation and then a server lose request. During
 * the tutorial, a training story step is started once the result window reports it is initiated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using selrorex;

public class GameEndingManager : MonoBehaviour
{
    /// <summary>
    /// Used for modal windows creating.
    /// </summary>
    public GameObject UICanvas;
    /// <summary>
    /// Cathc input data
    /// </summary>
    private MouseInputController mic;
    private bool isContinued;
    private bool isEndGameModalWindow;
    GameObject[] fireworkPrefabs;
    /// <summary>
    /// Set to true only at the end of IEWinGame, after the win is accepted and the user is updated
    /// with no error; WaitWinModal polls it, and OnWinGameSession clears it first so a previous win
    /// cannot open the window early.
    /// </summary>
    private bool isWinSessionInitiated;

    /// <summary>
    /// Caches the input controller that SaveAndWin and OnLoseGameSession read, subscribes to the
    /// session events and loads six firework prefabs by resource path; OnWinGameSession
    /// instantiates the one at index 4.
    /// </summary>
    private void Start()
    {
        mic = FindObjectOfType<MouseInputController>();
        EventManager.onWinGameSession.Subscribe(OnWinGameSession);
        EventManager.onLoseGameSession.Subscribe(OnLoseGameSession);

        fireworkPrefabs = new GameObject[6];
        fireworkPrefabs[0] = Resources.Load("Prefabs/Effects/FireWorks/FireWork") as GameObject;
        fireworkPrefabs[1] = Resources.Load("Prefabs/Effects/FireWorks/FireWork2") as GameObject;
        fireworkPrefabs[2] = Resources.Load("Prefabs/Effects/FireWorks/FireWork3") as GameObject;
        fireworkPrefabs[3] = Resources.Load("Prefabs/Effects/FireWorks/FireWork4") as GameObject;
        fireworkPrefabs[4] = Resources.Load("Prefabs/Effects/Fireworks_1") as GameObject;
        fireworkPrefabs[5] = Resources.Load("Prefabs/Effects/Fireworks_3") as GameObject;
    }

    /// <summary>
    /// Removes the subscriptions made in Start so the static events stop calling handlers on a
    /// destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        EventManager.onWinGameSession.UnSubscribe(OnWinGameSession);
        EventManager.onLoseGameSession.UnSubscribe(OnLoseGameSession);
    }

    void Update()
    {

    }

    #region Exit methods
    /// <summary>
    /// This is the TryAction of the confirmation window built in AskLeavingGameLevel, so it runs
    /// only when the player answers yes.
    /// </summary>
    private void LoseOnLeave()
    {
        DgLog.Log("Exit");
        TryLoseGame();
    }

    private void TryLoseGame()
    {
        // When the server marks the user as in game, the loss is reported first; otherwise the
        // album scene is loaded directly.
        if (ServerInteractionScript.CurrentUser.InGame)
            StartCoroutine(IELoseGame());
        else // Это место возникает тогда, когда пользователь неправильно вышел из игры, а затем прогресс сброшен, но при этом текущая игра осталась на сервере
            StartCoroutine(SceneManagerScript.LoadScene(Scenes.Album));
    }

    private IEnumerator IELoseGame()
    {
        // The second callback restarts this coroutine, so a retry repeats the whole
        // request-and-deserialize sequence.
        yield return StartCoroutine(ServerInteractionScript.LoseGame(GameManagersScript.ExitGame, () => { StartCoroutine(IELoseGame()); }));

        // The list holds TryLoseGame and is handed to both the deserializer and onError as the
        // retry action.
        var actions = new List<UnityEngine.Events.UnityAction>();
        actions.Add(TryLoseGame);
        try
        {
            // If this throws, the lines after it are skipped, so the album scene is not loaded and
            // no analytics are sent.
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.GameSession, GameManagersScript.ExitGame, actions);
            StartCoroutine(SceneManagerScript.LoadScene(Scenes.Album));
            GameAnalytics.Analytics.LevelsWL(GameAnalytics.Analytics.LevelResult.lose);
            GameAnalytics.AnalyticsV2.WinLose(GameAnalytics.AnalyticsV2.EndOfLevelEType.Lose);
            CheckFirstPlayAfterTutor();
        }
        catch (ServerInteractionException e)
        {
            DgLog.Log("[Game ending manager] Error in IELoseGame: " + e.Message);
        }
        catch (Exception e)
        {
            DgLog.Log("[Game ending manager] Error in IELoseGame: " + e.Message);
            EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, actions);
        }
    }

    /// <summary>
    /// Opens a yes/no window under the object tagged MainUICanvas; only yes has an action, which
    /// leads to LoseOnLeave.
    /// </summary>
    public void AskLeavingGameLevel()
    {
        //Лень объяснять, но для охоты есть выход только через экран победы/поражения. На экране победы/поражения эта кнопка никак невозможна, т.к. GameLevelBackground присутсвует только в StageType.GameSession
        if (GameManagersScript.EnableTutorial)
        {
            DgLog.Log(string.Format("[Game ending manager] Can not leave cause: GameManagersScript.EnableTutorial - {0}", GameManagersScript.EnableTutorial));

            return;
        }

        UnityEngine.Events.UnityAction Action = LoseOnLeave;

        var parameters = new Dictionary<ModalWindowsParameters, object>();
        parameters.Add(ModalWindowsParameters.Message, GameManagersScript.Localization.exitModal_leaveGameLevel);
        parameters.Add(ModalWindowsParameters.TryButtonText, GameManagersScript.Localization.commonModal_yes);
        parameters.Add(ModalWindowsParameters.TryAction, Action);
        parameters.Add(ModalWindowsParameters.TryButtonColor, ButtonColorType.Blue);
        parameters.Add(ModalWindowsParameters.CloseButtonColor, ButtonColorType.Yellow);
        parameters.Add(ModalWindowsParameters.CloseButtonText, GameManagersScript.Localization.commonModal_no);
        parameters.Add(ModalWindowsParameters.Header, GameManagersScript.Localization.exitModal_header);

        ModalWindowsManager.CreateModalWindow(ModalWindowsType.InfoModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform, parameters);
    }

    #region Win Game
    private void OnWinGameSession()
    {
        // Cleared before any coroutine starts, since WaitWinModal waits for IEWinGame to set it
        // again.
        isWinSessionInitiated = false;

        BonusGiftManager.Active = false;

        HideInterface hiObject = GameObject.FindObjectOfType<HideInterface>();
        if (hiObject != null)
        {
            hiObject.SetZoomStatus(true);
        }

        FindObjectOfType<CoreCamera>().MoveCameraUp();

        // WaitWinModal starts the training step itself once the win window is open.
        if (GameManagersScript.EnableTutorial)
            StartCoroutine(WaitWinModal(3f));
        else
            StartCoroutine(WaitWinModalAndWaitWinTraining());


        // The board cells and the black border cells are destroyed so the fireworks play on an
        // empty field.
        CellGeneration cellGeneration = GameObject.Find("Background").GetComponent<CellGeneration>();
        for (int s = 0; s < cellGeneration.cellPack.Count; s++)
        {
            Destroy(cellGeneration.cellPack[s]);
        }
        for (int s = 0; s < cellGeneration.BlackSlideBorderCells.Count; s++)
        {
            Destroy(cellGeneration.BlackSlideBorderCells[s]);
        }
        // Two instances of the same firework are placed at (0, -5, 0), and each is destroyed after
        // 4 seconds.
        Vector3 itempos = new Vector3(0f, -5, 0f);
        GameObject item = Instantiate(fireworkPrefabs[4]);
        item.transform.position = itempos;
        Destroy(item, 4);
        item = Instantiate(fireworkPrefabs[4]);
        item.transform.position = itempos;
        Destroy(item, 4);

        // Three firework sounds are scheduled at 1, 2 and 3 seconds after the win.
        StartCoroutine(InitFireWorksSoundEffect(1));
        StartCoroutine(InitFireWorksSoundEffect(2));
        StartCoroutine(InitFireWorksSoundEffect(3));

        // The integer Range excludes its upper bound, so it yields 0, 1 or 2, and exactly one of
        // the three cases plays.
        switch (UnityEngine.Random.Range(0, 3))
        {
            case 0:
                SoundManagerScript.CreateSound(SoundEffect.vay1);
                break;
            case 1:
                SoundManagerScript.CreateSound(SoundEffect.vay2);
                break;
            case 2:
                SoundManagerScript.CreateSound(SoundEffect.vay3);
                break;
        }

        GameObject.Find("Background/BackgroundImage").GetComponent<Animator>().Play("BackgroundWinGame");
        DgLog.Log("Win");
        SoundManagerScript.CreateSound(SoundEffect.Win);
        if (GameManagersScript.EnableTutorial)
            StartCoroutine(ServerInteractionScript.SaveTutorialProgress());
        // The main camera is reset to (0, 0, -10) after MoveCameraUp was called above.
        Camera.main.transform.position = new Vector3(0f, 0f, -10f);
    }

    /// <summary>
    /// Waits the given number of seconds, then plays one firework sound.
    /// </summary>
    IEnumerator InitFireWorksSoundEffect(float ping)
    {
        yield return new WaitForSeconds(ping);
        SoundManagerScript.CreateSound(SoundEffect.fireworks);
    }

    /// <summary>
    /// Start initiating first training window, while win modal window waiting
    /// </summary>
    /// <returns></returns>
    IEnumerator WaitWinTraining(int index, float ping = 0.1f)
    {
        // Polls every frame until the win window controller reports it is initiated, so the
        // training step is drawn over an open window.
        yield return new WaitUntil(() => FindObjectOfType<UIWinModalWindowController>().isInitiated);

        // Both checks can pass, and each one starts PlayNextStory(6) after setting a different
        // story index.
        if (!GameManagersScript.FirstWinModal)
        {
            TrainingController TC = FindObjectOfType<TrainingController>();

            TC.currentStory = index;

            StartCoroutine(TC.PlayNextStory(6));
        }

        if (ServerInteractionScript.CurrentLevel.Type == LevelType.Training)
        {
            // Этот код выполняется только в тур. уровне #1. И #последнем окне истории.

            TrainingController TC = FindObjectOfType<TrainingController>();

            TC.currentStory = 105;

            StartCoroutine(TC.PlayNextStory(6));
        }
    }

    /// <summary>
    /// Same waiting scheme as WaitWinTraining, but for the lose window, and it plays the given
    /// story directly instead of the next one.
    /// </summary>
    IEnumerator WaitLoseTraining(int index, float ping = 1f)
    {
        yield return new WaitUntil(() => FindObjectOfType<LoseModalScript>().isInitiated);
        TrainingController TC = FindObjectOfType<TrainingController>();
        TC.currentStory = index;
        TC.PlayStory(index);
    }

    public IEnumerator WaitWinModal(float time)
    {
        // The deadline is taken before saving starts, so the window opens at whichever comes
        // later: the end of the server work or the deadline. With time 3 and a save taking 1 s, it
        // waits 2 more seconds; with a 5 s save, it does not wait at all.
        DateTime endTime = DateTime.UtcNow.AddSeconds(time);
        yield return StartCoroutine(SaveAndWin());//запускаем IE сохранения и заканчивающую части и ждем выполнения всех корутин которые в ней запускается
        yield return new WaitUntil(() => isWinSessionInitiated);
        yield return new WaitUntil(() => endTime < DateTime.UtcNow);//если с сохранением быстро то дожидаемся паузы, если медленно то нет

        // Win and lose windows go under the UICanvas field, unlike the confirmation windows, which
        // look up MainUICanvas by tag.
        ModalWindowsManager.CreateModalWindow(ModalWindowsType.WinModal, UICanvas.transform);
        // Story 12 is passed as the index used when FirstWinModal is false.
        StartCoroutine(WaitWinTraining(12, 0.1f));
    }
    public IEnumerator WaitWinModalAndWaitWinTraining()
    {
        yield return StartCoroutine(WaitWinModal(3f));
    }

    IEnumerator SaveAndWin()
    {
        bool isGameSaved = false;

        // Sends the current step and position data from the input controller; the second callback
        // restarts SaveAndWin as a retry.
        yield return StartCoroutine(ServerInteractionScript.SaveGame(mic.step, mic.currentPositionData, GameManagersScript.ExitGame, () => { StartCoroutine(SaveAndWin()); }));

        // On a request error nothing further runs, so isWinSessionInitiated stays false and
        // WaitWinModal keeps waiting until a retry succeeds.
        if (!ServerInteractionScript.IsError)
        {
            var actions = new List<UnityEngine.Events.UnityAction>();
            actions.Add(() => { StartCoroutine(SaveAndWin()); });

            try
            {
                ServerInteractionScript.DeserializeServerResponse(ServerResponceType.GameSession, GameManagersScript.ExitGame, actions);
                isGameSaved = true;
            }
            catch (ServerInteractionException e)
            {
                DgLog.Log("[Modal Window] Error in IESaveGameSession: " + e.Message);
            }
            catch (Exception e)
            {
                DgLog.Log("[Modal Window] Error in IESaveGameSession: " + e.Message);
                EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, actions);
            }

            // If deserialization threw, the local flag stays false and this instance never
            // proceeds; only a retry that starts a new SaveAndWin can go on to IEWinGame.
            yield return new WaitUntil(() => isGameSaved);


            // The win is reported only after the save has been deserialized.
            yield return StartCoroutine(IEWinGame());
        }
    }

    private IEnumerator IEWinGame()
    {
        bool isGameWinSend = false;

        yield return StartCoroutine(ServerInteractionScript.WinGame(GameManagersScript.ExitGame, () =>
        {
            StartCoroutine(IEWinGame());
        }));

        // Follows the same steps as SaveAndWin: request, check IsError, deserialize with retry
        // actions, then wait on a local flag.
        if (!ServerInteractionScript.IsError)
        {
            var actions = new List<UnityEngine.Events.UnityAction>();
            actions.Add(() => { StartCoroutine(IEWinGame()); });

            try
            {
                ServerInteractionScript.DeserializeServerResponse(ServerResponceType.GameSession, GameManagersScript.ExitGame, actions);
                isGameWinSend = true;
                GameAnalytics.Analytics.LevelsWL(GameAnalytics.Analytics.LevelResult.win);
                GameAnalytics.AnalyticsV2.WinLose(GameAnalytics.AnalyticsV2.EndOfLevelEType.Win);
                CheckFirstPlayAfterTutor();
            }
            catch (ServerInteractionException e)
            {
                DgLog.Log("[Modal Window] Error in IEWinGame: " + e);
            }
            catch (Exception e)
            {
                DgLog.Log("[Modal Window] Error in IEWinGame: " + e.Message);
                EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, actions);
            }

            yield return new WaitUntil(() => isGameWinSend);
            // Also waits for the server script to report the user as updated, then checks IsError
            // again before releasing the win window.
            yield return new WaitUntil(() => ServerInteractionScript.isUserUpdated);

            if (!ServerInteractionScript.IsError)
            {
                isWinSessionInitiated = true;
            }
        }
    }

    private void CheckFirstPlayAfterTutor()
    {
        // Settings.hasFirstPlayAfterTutor makes this run once; after it is set, later wins and
        // losses skip it.
        if (!GameManagersScript.EnableTutorial && !GameManagersScript.Settings.hasFirstPlayAfterTutor)//это условие нужно чтобы понимать первый раз прошел игрок уровень после туториала или нет
        {
            GameManagersScript.Settings.hasFirstPlayAfterTutor = true;
            EventManager.onSettingsUpdate.Call();
            GameAnalytics.Analytics.Event("useful-user", string.Empty, string.Empty, 0);//it need for analytic only
            GameAnalytics.AnalyticsV2.Event("useful-user", new Dictionary<string, object>());
        }
    }
    #endregion

    #region Lose Game
    /// <summary>
    /// Does not contact the server; it shows the lose window at once and clears the multi-swipe
    /// block and the current target in the input controller.
    /// </summary>
    private void OnLoseGameSession()
    {
        FindObjectOfType<CoreCamera>().MoveCameraUp();
        mic.blockMultySwype = false;
        mic.target = null;

        ModalWindowsManager.CreateModalWindow(ModalWindowsType.LoseModal, UICanvas.transform);

        // In the tutorial, story 14 is played once the lose window is initiated.
        if (GameManagersScript.EnableTutorial)
            StartCoroutine(WaitLoseTraining(14, 0.1f));

        DgLog.Log("Lose");
        SoundManagerScript.CreateSound(SoundEffect.Lose);
    }
    #endregion

    #region Check first bonus(s)
    /// <summary>
    /// Either the callback goes into the first-win bonus window as its FirstWinBonusCallback
    /// parameter, or, for a session that is not the first, it is invoked immediately.
    /// </summary>
    public void CheckFirstBonus(UnityEngine.Events.UnityAction afterModalWindowCallback)
    {
        if (ServerInteractionScript.CurrentGameSession.IsFirst == true)
        {
            var parameters = new Dictionary<ModalWindowsParameters, object>();
            parameters.Add(ModalWindowsParameters.FirstWinBonusCallback, afterModalWindowCallback);

            ModalWindowsManager.CreateModalWindow(ModalWindowsType.FirstWinBonusModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform, parameters);
        }
        else
        {
            afterModalWindowCallback();
        }
    }
    #endregion
    #endregion
}
