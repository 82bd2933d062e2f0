using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Sits on the managers object that lives through every scene and holds the game's global state:
/// texts, settings, tutorial progress, the scene to load, data preloaded for the next scene and
/// the blocking flags of the tutorial. It also runs the back key, the loading shadow, the promo
/// timer and the error window.
/// </summary>
public class GameManagersScript : MonoBehaviour
{
    /// <summary>
    /// Abbreviation of the tutorial city, where a new player starts.
    /// </summary>
    public const string PuzzlandTutorCityAbbr = "TUT";

    /// <summary>
    /// Size of the world map chunk grid (MapGenerator's mapArraySizeX by mapArraySizeY) and the
    /// texture level its chunks start with.
    /// </summary>
    private const int MapChunksX = 20;
    private const int MapChunksY = 10;
    private const int MapPreloadTextureLevel = 2;

    /// <summary>
    /// Seconds the promo button stays up after a click before it drops again.
    /// </summary>
    private const float PromoDownDelay = 180f;

    private static GameManagersScript instance;

    public static TextLocalization Localization = new TextLocalization();
    public static SettingParameters Settings = new SettingParameters();

    #region Tutorial

    public static bool EnableTutorial;
    /// <summary>
    /// One flag per tutorial step; step i is complete when the server's step counter is past it.
    /// </summary>
    public static bool[] TutorialComplete = new bool[5];
    /// <summary>
    /// Indexed by tutorial story number (0 to 131); a true entry keeps the story from playing
    /// again.
    /// </summary>
    public static bool[] blockTrainingStory = new bool[140];
    public static bool isTutorInProfileModal;
    public static bool WaitModalNickName;
    public static bool FirstWinModal;

    public static bool BlockControl;
    public static bool BlockAlbumControl;
    public static bool BlockButtonMap;
    public static bool BlockButtonMenu;
    public static bool BlockBuyTickets;
    public static bool BlockBuyTransport;
    public static bool BlockCameraControl;
    public static bool BlockWorldTap;

    #endregion

    #region Scenes and preloaded data

    /// <summary>
    /// The scene being shown, or while the loading scene runs, the scene it loads next.
    /// </summary>
    public static Scenes CurrentScene;
    public static Dictionary<Scenes, string> scenes = new Dictionary<Scenes, string>()
    {
        { Scenes.WorldMap, "WorldMap" },
        { Scenes.Album, "Album" },
        { Scenes.GameLevel, "GameLevel" }
    };
    /// <summary>
    /// True until the loading scene has started once; the first start authorises the player.
    /// </summary>
    public static bool isFirstLaunch = true;
    public static Sprite[,] mapTexturePreloadBuffer = new Sprite[MapChunksX, MapChunksY];
    /// <summary>
    /// The level image loaded for the game level scene.
    /// </summary>
    public static Sprite image;
    public static List<ImageContainerData> imageContainerData;

    /// <summary>
    /// The level being played: the same one as ServerInteractionScript.CurrentLevel, which the album
    /// and a resumed game session set.
    /// </summary>
    public static Level CurrentLevel
    {
        get { return ServerInteractionScript.CurrentLevel; }
        set { ServerInteractionScript.CurrentLevel = value; }
    }
    public static City NextCity;
    public static GameObject CurrentCityObj;
    public static List<City> oldCitiesInfo;

    #endregion

    #region Player

    public static Sprite UserAvatar;
    public static Texture2D uncompessedUserAvatar;
    public static string UserName;
    public static string FaceBookUserToken;

    public static ShareModal.ShareModalType shareModalType;
    public static bool isShareModalToShow;

    public static bool Continued;
    public static int ContinuesRequested;
    public static int HintsRequested;

    public static int oldEnergy;
    public static int oldSoftCoin;
    public static int oldHardCoin;
    public static int oldStep;

    /// <summary>
    /// True while the promo button hangs down and offers the promo; a click raises it and
    /// ResetPromoDownTimer drops it again after PromoDownDelay.
    /// </summary>
    public static bool PromoDown;

    #endregion

    private static List<UnityAction> cancelActions = new List<UnityAction>();
    private static GameObject loadingShadow;
    private static Coroutine promoDownTimer;

    /// <summary>
    /// The first copy stays for the whole run; a copy in a scene loaded later destroys itself.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);

            EventManager.onNetworkError.Subscribe(ShowNetworkErrorWindow);
            EventManager.onError.Subscribe(ShowErrorWindow);
            EventManager.onHttpError.Subscribe(ShowErrorWindow);

            ResetPromoDownTimer();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            EventManager.onNetworkError.UnSubscribe(ShowNetworkErrorWindow);
            EventManager.onError.UnSubscribe(ShowErrorWindow);
            EventManager.onHttpError.UnSubscribe(ShowErrorWindow);
            instance = null;
        }
    }

    void Update()
    {
        // The device back key arrives as Escape.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackKey();
        }
    }

    #region Tutorial progress

    /// <summary>
    /// Reads the tutorial progress of ServerInteractionScript.CurrentUser: TutorialStep counts the
    /// steps done, so steps below it are complete, and a finished tutorial completes every step.
    /// </summary>
    public static void SetTutorialProgress()
    {
        User user = ServerInteractionScript.CurrentUser;
        for (int i = 0; i < TutorialComplete.Length; i++)
        {
            TutorialComplete[i] = user.IsTutorialCompleted || i < user.TutorialStep;
        }
    }

    #endregion

    #region Back key

    /// <summary>
    /// Open windows register the action that closes them; the back key runs the one added last.
    /// </summary>
    public static void AddCancelAction(UnityAction action)
    {
        cancelActions.Add(action);
    }

    /// <summary>
    /// Removes the last registration of the same method on the same object.
    /// </summary>
    public static void RemoveCancelAction(UnityAction action)
    {
        int index = cancelActions.LastIndexOf(action);
        if (index >= 0)
        {
            cancelActions.RemoveAt(index);
        }
    }

    /// <summary>
    /// With a window open, the back key closes the top one. With none, it does what the settings
    /// window's exit button does in the current scene: the quit prompt on the world map, the
    /// leave prompt in the album and in a game level. Nothing happens during the tutorial or
    /// while a window without a cancel action is open (win, lose).
    /// </summary>
    private static void OnBackKey()
    {
        if (cancelActions.Count > 0)
        {
            DgLog.Log("[Game Managers] Back key: cancel the top window");
            cancelActions[cancelActions.Count - 1]();
            return;
        }

        if (EnableTutorial || ModalWindowsManager.isModalWindowActive)
        {
            return;
        }

        DgLog.Log("[Game Managers] Back key in scene " + CurrentScene);
        switch (CurrentScene)
        {
            case Scenes.WorldMap:
                TravelManagerScript travelManager = FindObjectOfType<TravelManagerScript>();
                if (travelManager != null)
                {
                    travelManager.CallExitModal();
                }
                break;
            case Scenes.Album:
                AlbumManagerScript albumManager = FindObjectOfType<AlbumManagerScript>();
                if (albumManager != null)
                {
                    albumManager.AskLeavingAlbum();
                }
                break;
            case Scenes.GameLevel:
                GameEndingManager gameEndingManager = FindObjectOfType<GameEndingManager>();
                if (gameEndingManager != null)
                {
                    gameEndingManager.AskLeavingGameLevel();
                }
                break;
        }
    }

    #endregion

    #region Loading shadow

    /// <summary>
    /// Shows the single loading overlay under the ModalCanvas; a second call while it is shown
    /// changes nothing.
    /// </summary>
    public static void ShowLoadingShadow()
    {
        if (loadingShadow == null)
        {
            loadingShadow = LoadingShadow.CreateLoadingShadow();
        }
    }

    /// <summary>
    /// Removes the overlay if it is shown; callers close it on every outcome, so extra calls are
    /// expected.
    /// </summary>
    public static void CloseLoadinghadow()
    {
        if (loadingShadow != null)
        {
            loadingShadow.GetComponent<LoadingShadow>().CloseLoadingShadow();
        }
        loadingShadow = null;
    }

    #endregion

    #region Preloading

    /// <summary>
    /// Loads the starting texture of every world map chunk, from the same Resources path that
    /// ChunkScript uses, so the map opens with its tiles in place.
    /// </summary>
    public static IEnumerator PreLoadMapTexture()
    {
        mapTexturePreloadBuffer = new Sprite[MapChunksX, MapChunksY];
        ResourceRequest[,] requests = new ResourceRequest[MapChunksX, MapChunksY];

        for (int y = 0; y < MapChunksY; y++)
        {
            for (int x = 0; x < MapChunksX; x++)
            {
                requests[x, y] = Resources.LoadAsync<Sprite>($"Images/WorldMap/{MapPreloadTextureLevel}/{x + 1}_{y + 1}");
            }
        }

        for (int y = 0; y < MapChunksY; y++)
        {
            for (int x = 0; x < MapChunksX; x++)
            {
                while (!requests[x, y].isDone)
                {
                    yield return null;
                }
                mapTexturePreloadBuffer[x, y] = requests[x, y].asset as Sprite;
            }
        }
    }

    /// <summary>
    /// Drops the references once the map has taken its sprites; the grid keeps its size.
    /// </summary>
    public static void ClearPreLoadMapTextureBuffer()
    {
        Array.Clear(mapTexturePreloadBuffer, 0, mapTexturePreloadBuffer.Length);
    }

    public static void ClearImageContainerData()
    {
        if (imageContainerData != null)
        {
            imageContainerData.Clear();
        }
    }

    public static void ClearMemory()
    {
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    #endregion

    #region Promo

    /// <summary>
    /// Raises the promo button and drops it again after PromoDownDelay seconds.
    /// </summary>
    public static void ResetPromoDownTimer()
    {
        PromoDown = false;
        if (instance == null)
        {
            DgLog.Log("[Game Managers] No managers object, the promo timer does not run");
            return;
        }

        if (promoDownTimer != null)
        {
            instance.StopCoroutine(promoDownTimer);
        }
        promoDownTimer = instance.StartCoroutine(PromoDownTimer());
    }

    private static IEnumerator PromoDownTimer()
    {
        yield return new WaitForSeconds(PromoDownDelay);
        PromoDown = true;
        promoDownTimer = null;
    }

    #endregion

    #region Errors

    /// <summary>
    /// Shows an error event in the error window. The close button runs the close action, or only
    /// closes the window when there is none; the retry button closes the window and runs the
    /// retry actions in order. Code -1 is the server's answer to a name that is taken.
    /// </summary>
    private static void ShowErrorWindow(int code, string message, UnityAction closeAction, List<UnityAction> retryActions)
    {
        DgLog.Log($"[Game Managers] Error {code}: {message}");
        if (GameObject.FindGameObjectWithTag("ModalCanvas") == null)
        {
            return;
        }

        string text = code == -1 ? Localization.error_userNameIsAlreadyTaken : message;
        GameObject window = null;
        Dictionary<ModalWindowsParameters, object> parameters = new Dictionary<ModalWindowsParameters, object>();
        parameters.Add(ModalWindowsParameters.Message, text);

        if (closeAction != null)
        {
            UnityAction close = () =>
            {
                CloseErrorWindow(window);
                closeAction();
            };
            parameters.Add(ModalWindowsParameters.CloseAction, close);
        }

        if (retryActions != null && retryActions.Count > 0)
        {
            UnityAction retry = () =>
            {
                CloseErrorWindow(window);
                foreach (UnityAction action in retryActions)
                {
                    action();
                }
            };
            parameters.Add(ModalWindowsParameters.TryAction, retry);
        }

        window = ModalWindowsManager.CreateModalWindow(ModalWindowsType.ErrorModal, null, parameters);
    }

    /// <summary>
    /// A request gives the network-error window its own retry, or none (null): the boot's requests
    /// give none. Without one, the retry starts again from the loading screen, which authorizes anew
    /// and loads the scene that the user's state names.
    /// </summary>
    private static void ShowNetworkErrorWindow(int code, string message, UnityAction closeAction, List<UnityAction> retryActions)
    {
        List<UnityAction> actions = retryActions == null ? new List<UnityAction>() : retryActions.FindAll(action => action != null);
        if (actions.Count == 0)
        {
            actions.Add(RestartFromLoading);
        }
        ShowErrorWindow(code, message, closeAction, actions);
    }

    private static void RestartFromLoading()
    {
        isFirstLaunch = true;
        SceneManager.LoadScene(SceneManagerScript.LoadingSceneName);
    }

    private static void CloseErrorWindow(GameObject window)
    {
        if (window != null)
        {
            window.GetComponent<ErrorModalScript>().CloseWindow();
        }
    }

    #endregion

    #region Application

    public static void OpenGameInStore()
    {
        Application.OpenURL("market://details?id=" + Application.identifier);
    }

    public static void ExitGame()
    {
        DgLog.Log("[Game Managers] Exit game");
        Application.Quit();
    }

    #endregion
}
