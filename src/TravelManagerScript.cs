/*
 * Runs the world-map travel flow: city selection, buying a trip by autostop, ticket or car,
 * starting the move, moving the player marker while the server reports the user in motion, and
 * handling arrival and paid skips. Each server step is a coroutine that yields on a
 * ServerInteractionScript request, then calls DeserializeServerResponse and only goes on to the
 * next step if that does not throw, passing retry actions for error handling. State is shared
 * through static fields: InitTravel writes GameManagersScript.NextCity, which BuyTicket and
 * StartMove read, and Update reads ServerInteractionScript.CurrentUserMove every frame. Arrival
 * arrives as EventManager events subscribed in Awake and released in OnDestroy, and tutorial
 * checks gate selection and start training stories by fixed index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using selrorex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using GameAnalytics;
using UnityEngine.EventSystems;

public class TravelManagerScript : MonoBehaviour {
    [Header("Refs")]
    public Transform playerObj;
    public PlayerScript playerScript;
    public Text timeLeftTextBox;
    public GameObject modalWindowPref;
    public GameObject carTimePrefab;
    public GameObject carTimeObject;

    public Text skipButtonHeader;
    public Text skipButtonGemText;

    public Sprite[] enterButtonSkins;
    public Image enterButtonImage;
    public EventTrigger enterButtonEventTrigger;

    public GameObject uiCanvas;

    public GameObject arrivalModalPrefab;

    public CityPlacement cityPlacementScript;
    public PathLineDraw pathLineDraw;

    [Header("Stats")] public bool isModalWindowEnabled;
    /// <summary>
    /// Set and cleared by the exit-modal events; CallExitModal reads it so a second exit modal is
    /// not opened while one is showing.
    /// </summary>
    public bool isExitModalWindow;

    private CameraController gameCamera;

    private Vector2 currentPosition;
    private City selectedCity;
    /// <summary>
    /// Gem price of skipping the current trip, recomputed every frame by CalculateCurrentPosition
    /// outside the tutorial; TrySkipTravel compares it with the user's HardCoin and SkipTravel
    /// reports it to analytics.
    /// </summary>
    private int skipCost;
    /// <summary>
    /// Built by CalculateAutostopCheckPoints with AutostopSteps + 2 entries, the last one always
    /// the destination.
    /// </summary>
    private Vector2[] autostopCheckPoints;
    
    /// <summary>
    /// Stored by MoveToAnoterCity before any purchase so BuyTicket and StartMove can map it through
    /// Transports.TransportDictionaryType to the server's transport key.
    /// </summary>
    private TransportType currentTransportType;

    private TrainingController trainingController;

    /// <summary>
    /// Each subscription made here has a matching UnSubscribe in OnDestroy, so handlers do not
    /// outlive this object. The FindObjectOfType lookups replace any inspector-assigned
    /// playerScript, pathLineDraw and cityPlacementScript with the scene instances.
    /// </summary>
    private void Awake() {
        EventManager.onUserArrive.Subscribe(OnUserArrived);
        EventManager.onUserSkipArrive.Subscribe(OnUserSkipArrived);

        EventManager.onExitModalOpen.Subscribe(OnExitModalOpen);
        EventManager.onExitModalClose.Subscribe(OnExitModalClose);

        gameCamera = FindObjectOfType<CameraController>();

        playerScript = FindObjectOfType<PlayerScript>();

        pathLineDraw = FindObjectOfType<PathLineDraw>();

        trainingController = FindObjectOfType<TrainingController>();

        cityPlacementScript = FindObjectOfType<CityPlacement>();
        skipButtonHeader.text = GameManagersScript.Localization.worldMap_skipButtonHeader;

        // Runs as a coroutine because the car check waits on a server round trip; the car timer UI
        // appears only once the answer is in.
        StartCoroutine(CheckCarAndCreateCarTimer());
    }

    /// <summary>
    /// Passes null for both the error handler and the retry list, so a failed response is only
    /// logged; callers read HasCar afterwards whether or not deserialization threw.
    /// </summary>
    private IEnumerator CheckCar() {
        yield return StartCoroutine(ServerInteractionScript.CheckCar());
        try {
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Car, null, null);
        }
        catch (ServerInteractionException e) {
            DgLog.Log("[Travel Manager] Error in CheckCar: " + e.Message );
        }
    }

    /// <summary>
    /// Creates the car timer only when the server reports a car; StartCarMove creates it later if
    /// it is still missing.
    /// </summary>
    private IEnumerator CheckCarAndCreateCarTimer() {
        yield return StartCoroutine(CheckCar());
        if (ServerInteractionScript.HasCar) {
            carTimeObject = Instantiate(carTimePrefab, uiCanvas.transform);
        }
    }

    /// <summary>
    /// Re-asks the server about the car before offering to drive, because the cached HasCar that
    /// made InitTravel choose this path may be out of date. With a car, an info modal's start
    /// button runs MoveToAnoterCity(Car); without one, the generic TravelModal opens instead.
    /// </summary>
    private IEnumerator CheckCarAndStartMove() {
        yield return StartCoroutine(CheckCar());
        if (ServerInteractionScript.HasCar) {
            var windowBuilder = new Dictionary<ModalWindowsParameters, object>();
            windowBuilder.Add(ModalWindowsParameters.Message, GameManagersScript.Localization.travelModal_startDrive);
            windowBuilder.Add(ModalWindowsParameters.TryButtonText, GameManagersScript.Localization.commonModal_start);
            // The lambda captures this component, so the move coroutine runs on this MonoBehaviour
            // and stops if it is destroyed.
            UnityAction tryAction = () => { StartCoroutine(MoveToAnoterCity(TransportType.Car)); };
            windowBuilder.Add(ModalWindowsParameters.TryAction, tryAction);

            ModalWindowsManager.CreateModalWindow(ModalWindowsType.InfoModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform, windowBuilder);
        }
        else {
            ModalWindowsManager.CreateModalWindow(ModalWindowsType.TravelModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform, null);
        }
    }


    private void OnDestroy() {
        EventManager.onUserArrive.UnSubscribe(OnUserArrived);
        EventManager.onUserSkipArrive.UnSubscribe(OnUserSkipArrived);

        EventManager.onExitModalOpen.UnSubscribe(OnExitModalOpen);
        EventManager.onExitModalClose.UnSubscribe(OnExitModalClose);
    }

    /// <summary>
    /// Skin index 0 is the enabled look and index 1 the disabled look, so enterButtonSkins needs at
    /// least two sprites. Disabling the EventTrigger blocks the button's pointer handling, not only
    /// its appearance.
    /// </summary>
    public void SetEnterButtonState(bool state) {
        if (state) {
            enterButtonImage.sprite = enterButtonSkins[0];
            enterButtonEventTrigger.enabled = true;
        }
        else {
            enterButtonImage.sprite = enterButtonSkins[1];
            enterButtonEventTrigger.enabled = false;
        }
    }

    /// <summary>
    /// Start runs after every Awake, so the references found in Awake are ready here.
    /// LoadPlayerProgress dereferences CurrentUser without the null check Update uses, so the user
    /// must already be loaded by this point.
    /// </summary>
    private void Start() {
        LoadPlayerProgress();
    }

    /// <summary>
    /// The null check covers frames before the user is loaded; position is recomputed from the
    /// clock only while the server state says the user is travelling.
    /// </summary>
    private void Update() {
        if (ServerInteractionScript.CurrentUser != null && ServerInteractionScript.CurrentUser.InMove) {
            CalculateCurrentPosition();
        }
    }

    /// <summary>
    /// Opens on the "ModalCanvas" object, whereas CallCloseGameModal uses uiCanvas and skips the
    /// duplicate check.
    /// </summary>
    public void CallExitModal() {
        if (!isExitModalWindow) {
            ModalWindowsManager.CreateModalWindow(ModalWindowsType.ExitModal, GameObject.FindGameObjectWithTag("ModalCanvas").transform, null);
        }
    }

    public void CallCloseGameModal() {
        ModalWindowsManager.CreateModalWindow(ModalWindowsType.ExitModal, uiCanvas.transform, null);
    }

    /// <summary>
    /// Restores the default sprite material on the previous city's nested sprite (child 1 of child
    /// 1) before switching, then snaps the player to the server's current city, records that city's
    /// object and starts its blink animation.
    /// </summary>
    private void SetPlayerPosToCity() {
        if (GameManagersScript.CurrentCityObj != null) {
            var spriteRenderer = GameManagersScript.CurrentCityObj.transform.GetChild(1)
                .transform.GetChild(1).gameObject.GetComponent<SpriteRenderer>();
            // Every call allocates a fresh Material instance for that renderer.
            spriteRenderer.material = new Material(Shader.Find("Sprites/Default"));
        }

        // Only x and y come from the city; the player's own z is kept so its depth in the scene
        // does not change.
        playerObj.position = new Vector3(ServerInteractionScript.CurrentCity.Coordinates.x,
            ServerInteractionScript.CurrentCity.Coordinates.y, playerObj.position.z);
        GameManagersScript.CurrentCityObj = FindCityObj();
        var animBack = GameManagersScript.CurrentCityObj.GetComponentInChildren<CitiesBackScript>();
        animBack.PlayBlinkAnimation(true);
    }

    /// <summary>
    /// Returns null when CityPlacement has no object for the current city.
    /// </summary>
    private GameObject FindCityObj() {
        var city = cityPlacementScript.FindCityObject(ServerInteractionScript.CurrentCity);
        if (city == null) {
            return null;
        }
        
        return city.gameObject;
    }

    private void OnExitModalOpen(GameObject gameobject) {
        isExitModalWindow = true;
    }

    private void OnExitModalClose(GameObject gameobject) {
        isExitModalWindow = false;
    }

    void PlayTutorStory() {
        trainingController.PlayStory(-1);
    }

    /// <summary>
    /// Restores the map from server state at startup. In a city the player snaps there and stays;
    /// mid-trip, the path line is set up between the two cities, and the marker's position is left
    /// to Update, which places it on the following frames.
    /// </summary>
    void LoadPlayerProgress() {
        if (ServerInteractionScript.CurrentUser.InCity) {
            SetPlayerPosToCity();
            playerScript.SetPlayerState(PlayerState.Stay);
        }
        else if (ServerInteractionScript.CurrentUser.InMove) {
            // Path endpoints use depth 40 when resuming a trip, whereas StartMove uses 50 for a
            // new one.
            var fromCityCoord = new Vector3(ServerInteractionScript.CurrentUserMove.FromCity.Coordinates.x,
                ServerInteractionScript.CurrentUserMove.FromCity.Coordinates.y, 40f);
            var toCityCoord = new Vector3(ServerInteractionScript.CurrentUserMove.ToCity.Coordinates.x,
                ServerInteractionScript.CurrentUserMove.ToCity.Coordinates.y, 40f);

            playerScript.SetPlayerState(PlayerState.Move);
            pathLineDraw.Init(fromCityCoord, toCityCoord);
            StartCoroutine(LateSetCamera());
        }

        //tutor
        if (GameManagersScript.EnableTutorial) {
            var trainingController = FindObjectOfType<TrainingController>();
        } else {
            //daily
            if (!ServerInteractionScript.CurrentUser.DailyBonus) {
                // The daily bonus modal appears only outside the tutorial and only while the
                // server's DailyBonus flag is false.
                ModalWindowsManager.CreateModalWindow(ModalWindowsType.DailyModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform, null);
            }
        }
    }

    /// <summary>
    /// Waits until the server state reports the user in motion before centering the camera; if
    /// InMove never turns true, the coroutine keeps polling each frame until this component stops
    /// it.
    /// </summary>
    public IEnumerator LateSetCamera() {
        yield return new WaitUntil(() => ServerInteractionScript.CurrentUser.InMove);
        gameCamera.SetCameraOnPlayer(false);
    }

    /// <summary>
    /// Fixed half-second delay used after a skipped trip instead of waiting on InMove.
    /// </summary>
    public IEnumerator LateSetCameraOverSec() {
        yield return new WaitForSeconds(0.5f);
        gameCamera.SetCameraOnPlayer(false);
    }

    /// <summary>
    /// Checks run in a fixed order. During the tutorial, once TutorialComplete[4] is set, the
    /// tutorial city is blocked. Before that, only the tutorial city is accepted, and choosing it
    /// while story 2 plays turns that story off. After the tutorial checks, a modal opens only when
    /// the user is not moving and no other modal is active.
    /// </summary>
    public void SelectCity(City city) {
        if (GameManagersScript.EnableTutorial && GameManagersScript.TutorialComplete[4] 
            && city.Abbreviation == GameManagersScript.PuzzlandTutorCityAbbr)
        {
            DgLog.Log("returning to Puzzland city is blocked in tutor step 5");
            
            var windowBuilder = new Dictionary<ModalWindowsParameters, object>();
            windowBuilder.Add(ModalWindowsParameters.Message, GameManagersScript.Localization.cannotMoveToPuzzland);
            ModalWindowsManager.CreateModalWindow(ModalWindowsType.InfoModal, uiCanvas.transform,
                windowBuilder);
            
            return;
        }
        
        SoundManagerScript.CreateSound(SoundEffect.Click_1);
        if (GameManagersScript.EnableTutorial) {
            if (GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().currentStory == 2
            && city.Abbreviation == GameManagersScript.PuzzlandTutorCityAbbr) {
                GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().OFF(false);
            }
            
            // Together with the first check this flips the rule: before TutorialComplete[4] only
            // the tutorial city responds, after it only other cities do; here the rejection is
            // silent, with no modal.
            if (city.Abbreviation != GameManagersScript.PuzzlandTutorCityAbbr
                && !GameManagersScript.TutorialComplete[4])
            {
                return;
            }
        }
         
        // isModalWindowActive keeps a second city modal from stacking on an open one.
        if (!ServerInteractionScript.CurrentUser.InMove && !ModalWindowsManager.isModalWindowActive) {
            // Kept until InitTravel copies it to GameManagersScript.NextCity, which the purchase
            // and move coroutines read.
            selectedCity = city;
            if (selectedCity.Abbreviation != ServerInteractionScript.CurrentCity.Abbreviation) {
                // Cities with CanMove false get the not-enough-stars message and no departure
                // modal.
                if (selectedCity.CanMove == true) {
                    var windowBuilder = new Dictionary<ModalWindowsParameters, object>();
                    windowBuilder.Add(ModalWindowsParameters.City, selectedCity);
                    windowBuilder.Add(ModalWindowsParameters.CityInfoModalType,
                        CityInfoModalWindowScript.CityInfoModalType.Departure);
                    ModalWindowsManager.CreateModalWindow(ModalWindowsType.CityInfoModal, uiCanvas.transform,
                        windowBuilder);
                }
                else {
                    var windowBuilder = new Dictionary<ModalWindowsParameters, object>();
                    windowBuilder.Add(ModalWindowsParameters.Message, GameManagersScript.Localization.info_notEnoughStars);
                    ModalWindowsManager.CreateModalWindow(ModalWindowsType.InfoModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform,
                        windowBuilder);
                        
                    return;
                }
            }
            else {
                // Clicking the city the user is already in opens the Visit modal for the server's
                // current city rather than the clicked object.
                var windowBuilder = new Dictionary<ModalWindowsParameters, object>();
                windowBuilder.Add(ModalWindowsParameters.City, ServerInteractionScript.CurrentCity);
                windowBuilder.Add(ModalWindowsParameters.CityInfoModalType, CityInfoModalWindowScript.CityInfoModalType.Visit);
                ModalWindowsManager.CreateModalWindow(ModalWindowsType.CityInfoModal, uiCanvas.transform,
                    windowBuilder);
                
                if (GameManagersScript.EnableTutorial) {
                    // Training story 2 waits until the city modal reports isInitiated, so the
                    // story does not start before the modal it refers to is ready.
                    this.StartCoroutine(WaitTraining(2, 0.1f));
                }
            }
        }
    }

    /// <summary>
    /// NextCity must be set before any coroutine below runs, since BuyTicket and StartMove read it.
    /// A cached car goes through a fresh server check; otherwise the transport choice modal opens.
    /// In the tutorial, story 1 is turned off, or, if the first five completion flags are all set,
    /// story 70 starts once the travel modal is initiated.
    /// </summary>
    public void InitTravel() {
        GameManagersScript.NextCity = selectedCity;
        if (ServerInteractionScript.HasCar) {
            StartCoroutine(CheckCarAndStartMove());
        }
        else {
            ModalWindowsManager.CreateModalWindow(ModalWindowsType.TravelModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform, null);
        }
        
        if (GameManagersScript.EnableTutorial) {
            if (GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().currentStory == 1) {
                GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().OFF(false);
            } else if (GameManagersScript.TutorialComplete[0] && GameManagersScript.TutorialComplete[1] && GameManagersScript.TutorialComplete[2] && GameManagersScript.TutorialComplete[3] && GameManagersScript.TutorialComplete[4]) {
                this.StartCoroutine(WaitTravelTraining(70));
            }
        }
    }

    /// <summary>
    /// Applies the same tutorial-city block as SelectCity, then opens the Visit modal only outside
    /// the tutorial and only while the server says the user is in a city.
    /// </summary>
    public void EnterCityButtonClick() {
        if (GameManagersScript.EnableTutorial && GameManagersScript.TutorialComplete[4]
            && ServerInteractionScript.CurrentCity.Abbreviation == GameManagersScript.PuzzlandTutorCityAbbr)
        {
            DgLog.Log("returning to Puzzland city is blocked in tutor step 5");

            var windowBuilder = new Dictionary<ModalWindowsParameters, object>();
            windowBuilder.Add(ModalWindowsParameters.Message, GameManagersScript.Localization.cannotMoveToPuzzland);
            ModalWindowsManager.CreateModalWindow(ModalWindowsType.InfoModal, uiCanvas.transform,
                windowBuilder);

            return;
        }

        if (!GameManagersScript.EnableTutorial && ServerInteractionScript.CurrentUser.InCity) {
            var windowBuilder = new Dictionary<ModalWindowsParameters, object>();
            windowBuilder.Add(ModalWindowsParameters.City, ServerInteractionScript.CurrentCity);
            windowBuilder.Add(ModalWindowsParameters.CityInfoModalType,
                CityInfoModalWindowScript.CityInfoModalType.Visit);
            ModalWindowsManager.CreateModalWindow(ModalWindowsType.CityInfoModal, uiCanvas.transform,
                windowBuilder);
        }
    }

    /// <summary>
    /// The four Wait coroutines below share one pattern: poll a condition each frame, set the
    /// training controller's currentStory, then run its PlayNextStory on this MonoBehaviour with
    /// the given delay. In this one the lambda calls FindObjectOfType on every poll until the city
    /// modal reports isInitiated.
    /// </summary>
    IEnumerator WaitTraining(int index, float ping = 0.1f) {
        yield return new WaitUntil(() => FindObjectOfType<CityInfoModalWindowScript>().isInitiated);
        GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().currentStory = index;
        StartCoroutine(GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().PlayNextStory(ping));
    }
    /// <summary>
    /// Same pattern, waiting on the travel modal's isInitiated flag.
    /// </summary>
    IEnumerator WaitTravelTraining(int index, float ping = 0.1f) {
        yield return new WaitUntil(() => FindObjectOfType<UITravelModalWindow>().isInitiated);
        GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().currentStory = index;
        StartCoroutine(GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().PlayNextStory(ping));
    }
    /// <summary>
    /// Same pattern, waiting on the transport modal's isInitiated flag.
    /// </summary>
    public IEnumerator WaitTransportTravelTraining(int index, float ping = 0.1f) {
        yield return new WaitUntil(() => FindObjectOfType<TransportModalWindowScript>().isInitiated);
        GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().currentStory = index;
        StartCoroutine(GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().PlayNextStory(ping));
    }
    /// <summary>
    /// Same pattern, waiting until the given object is active in the hierarchy.
    /// </summary>
    public IEnumerator WaitOnEnable(GameObject objectToWait, int index, float ping = 0.1f) {
        yield return new WaitUntil(() => objectToWait.activeInHierarchy );
        GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().currentStory = index;
        StartCoroutine(GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().PlayNextStory(ping));
    }
    
    /// <summary>
    /// Charges one gem per started minute. For 1 day 2 h 3 min 30 s: 3 + 2·60 + 1·1440 = 1563 whole
    /// minutes, plus ceil(30/60) = 1 for the partial minute, giving 1564. The first CeilToInt
    /// receives a whole number, so only the seconds term rounds.
    /// </summary>
    private int CalculateGemCost(TimeSpan timeLeft) {
        var moneyTarif = Mathf.CeilToInt(
            (float) (timeLeft.Minutes + timeLeft.Hours * 60 + timeLeft.Days * 1440)) +
                         Mathf.CeilToInt((float) timeLeft.Seconds / 60);
        return moneyTarif;
    }

    /// <summary>
    /// Elapsed time is now minus (server start plus TimeOffcet), which puts the server start time
    /// on the local clock. Example: a 10-minute trip with 2.5 minutes elapsed gives procent 0.25
    /// and 7:30 left, which costs 7 + ceil(30/60) = 8 gems.
    /// </summary>
    private void CalculateCurrentPosition() {
        var currentTime = DateTime.UtcNow.Subtract(ServerInteractionScript.CurrentUserMove.StartTime + ServerInteractionScript.TimeOffcet);
        var allTravelTime = ServerInteractionScript.CurrentUserMove.EndTime.Subtract(ServerInteractionScript.CurrentUserMove.StartTime);

        var timeLeft = allTravelTime.Subtract(currentTime);
        playerScript.travelTime.text = AdaptiveTimerString.GetFormarTimerString(timeLeft);

        if (GameManagersScript.EnableTutorial) {
            skipButtonGemText.text = "0";
        } else {
            skipCost = CalculateGemCost(timeLeft);
            skipButtonGemText.text = skipCost.ToString();
        }
        
        // Adding 1e-8 to the total keeps the division defined when start and end times are equal.
        var procent = (float) (currentTime.TotalSeconds / (allTravelTime.TotalSeconds + 1e-8f));

        pathLineDraw.DrawLine(procent);
        
        var fromCityCoord = new Vector2(ServerInteractionScript.CurrentUserMove.FromCity.Coordinates.x,
            ServerInteractionScript.CurrentUserMove.FromCity.Coordinates.y);
        var toCityCoord = new Vector2(ServerInteractionScript.CurrentUserMove.ToCity.Coordinates.x,
            ServerInteractionScript.CurrentUserMove.ToCity.Coordinates.y);

        // The fraction is not limited here; values past 1 after arrival time are handed to
        // ProcentVector with both city positions.
        currentPosition = ProcentVector(fromCityCoord, toCityCoord, procent);
        playerObj.position = new Vector3(currentPosition.x, currentPosition.y, playerObj.position.z);
    }

    /// <summary>
    /// Performs the same steps as CalculateCurrentPosition, line for line.
    /// </summary>
    private void CalculateCurrentSmoothPosition() {
        var currentTime = DateTime.UtcNow.Subtract(ServerInteractionScript.CurrentUserMove.StartTime + ServerInteractionScript.TimeOffcet);
        var allTravelTime = ServerInteractionScript.CurrentUserMove.EndTime.Subtract(ServerInteractionScript.CurrentUserMove.StartTime);

        var timeLeft = allTravelTime.Subtract(currentTime);
        playerScript.travelTime.text = AdaptiveTimerString.GetFormarTimerString(timeLeft);
        
        if (GameManagersScript.EnableTutorial) {
            skipButtonGemText.text = "0";
        } else {
            skipCost = CalculateGemCost(timeLeft);
            skipButtonGemText.text = skipCost.ToString();
        }

        var procent = (float)(currentTime.TotalSeconds / (allTravelTime.TotalSeconds + 1e-8f));

        pathLineDraw.DrawLine(procent);
        
        var fromCityCoord = new Vector2(ServerInteractionScript.CurrentUserMove.FromCity.Coordinates.x,
            ServerInteractionScript.CurrentUserMove.FromCity.Coordinates.y);
        var toCityCoord = new Vector2(ServerInteractionScript.CurrentUserMove.ToCity.Coordinates.x,
            ServerInteractionScript.CurrentUserMove.ToCity.Coordinates.y);

        currentPosition = ProcentVector(fromCityCoord, toCityCoord, procent);
        playerObj.position = new Vector3(currentPosition.x, currentPosition.y, playerObj.position.z);
    }

    /// <summary>
    /// Handler for onUserArrive; the work is a coroutine because the city list is reloaded from the
    /// server first.
    /// </summary>
    private void OnUserArrived() {
        StartCoroutine(IEOnUserArrived());
    }

    public void TryReloadCities() {
        StartCoroutine(IEReloadCity());
    } 

    /// <summary>
    /// The retry action TryReloadCities restarts this coroutine. CityPlacement rebuilds its cities
    /// only if deserialization did not throw; on a ServerInteractionException the old cities stay
    /// and the error is only logged.
    /// </summary>
    public IEnumerator IEReloadCity () {
        yield return StartCoroutine(ServerInteractionScript.LoadCities());
        List<UnityAction> actions = new List<UnityAction>();
        actions.Add(TryReloadCities);
        try {
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.City, GameManagersScript.ExitGame, actions);
            cityPlacementScript.ReloadCities();
        }
        catch (ServerInteractionException e) {
            DgLog.Log("[Travel Manager] Error in ReloadCity: " + e.Message );
        }
    }

    /// <summary>
    /// The city list is reloaded before the arrival modal opens, so the modal and
    /// SetPlayerPosToCity see fresh city data. The path line is then cleared, the player snapped to
    /// the arrival city in Stay state, and the camera reset.
    /// </summary>
    private IEnumerator IEOnUserArrived() {
        yield return StartCoroutine(IEReloadCity());

        var parameters = new Dictionary<ModalWindowsParameters, object>();
        parameters.Add(ModalWindowsParameters.City, ServerInteractionScript.CurrentCity);
        parameters.Add(ModalWindowsParameters.CityInfoModalType, CityInfoModalWindowScript.CityInfoModalType.Arrival);
        ModalWindowsManager.CreateModalWindow(ModalWindowsType.CityInfoModal, uiCanvas.transform, parameters);

        // Started only after CreateModalWindow, because PlayLastStory looks up the city modal
        // once, before it starts waiting on isInitiated.
        StartCoroutine(PlayLastStory());

        pathLineDraw.ClearLines();
        RealodCityAndSetPlayer();
        gameCamera.SetDefaulPosAndZoom();
    }

    private IEnumerator PlayLastStory() {
        var cityInfoModal = FindObjectOfType<CityInfoModalWindowScript>();
        yield return new WaitUntil(() => cityInfoModal.isInitiated);
        // Arrival during the tutorial anywhere except the tutorial city jumps training to story
        // 80.
        if (GameManagersScript.EnableTutorial 
            && ServerInteractionScript.CurrentCity.Abbreviation != GameManagersScript.PuzzlandTutorCityAbbr) 
        {
            var trainingController = FindObjectOfType<TrainingController>();
            trainingController.currentStory = 80;
            trainingController.PlayStory(-1);
        }
    }

    /// <summary>
    /// IEOnUserArrived first waits on the city reload before resetting the camera, while this 0.5 s
    /// re-centering runs in parallel, so which camera call lands last depends on how long the
    /// reload takes.
    /// </summary>
    private void OnUserSkipArrived() {
        StartCoroutine(IEOnUserArrived());
        StartCoroutine(LateSetCameraOverSec());
    }

    /// <summary>
    /// Linear interpolation from a toward b: a = (0,0), b = (10,4) and procent 0.25 give (2.5,1).
    /// The result then goes through Utils.ClampVector2 with both endpoints.
    /// </summary>
    public static Vector2 ProcentVector(Vector2 a, Vector2 b, float procent) {
        var vector = (a + (b - a) * procent);
        vector = Utils.ClampVector2(vector, a, b);
        return vector;
    }

    /// <summary>
    /// The transport type is stored before dispatch because the ticket and move coroutines read it
    /// from the field. Autostop and Car have their own flows; every other type is bought as a
    /// ticket.
    /// </summary>
    public IEnumerator MoveToAnoterCity(TransportType transportType) {
        currentTransportType = transportType;
        if (transportType == TransportType.Autostop) {
            yield return StartCoroutine(BuyAutostop());
        }
        else if (transportType == TransportType.Car) {
            yield return StartCoroutine(BuyCar());
        }
        else {
            yield return StartCoroutine(BuyTicket());
        }
    }

    /// <summary>
    /// The same retry list goes both to the deserializer and, for any non-server exception, to
    /// onError with code 0. StartMove is started rather than yielded, so this coroutine ends as
    /// soon as the move request is launched.
    /// </summary>
    private IEnumerator BuyAutostop() {
        yield return StartCoroutine(ServerInteractionScript.BuyAutostop());
        List<UnityAction> actions = new List<UnityAction>();
        actions.Add(TryBuyAutostop);
        actions.Add(TryStartMove);
        try {
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Purchase, GameManagersScript.ExitGame, actions);
            StartCoroutine(StartMove());
        }
        catch (ServerInteractionException e) {
            DgLog.Log("[Travel Manager] Error in BuyAutostop: " + e.Message );
        }
        catch (Exception e) {
            DgLog.Log("[Travel Manager] Error in BuyAutostop: " + e.Message );
            EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, actions);
        }
    }

    /// <summary>
    /// Buys a ticket for the stored transport type to NextCity. After a successful response, the
    /// purchase cost is reported as soft currency to both analytics systems before the move starts.
    /// </summary>
    private IEnumerator BuyTicket() {
        yield return StartCoroutine(ServerInteractionScript.BuyTicketItem(
            Transports.TransportDictionaryType[currentTransportType], GameManagersScript.NextCity.Abbreviation));
        List<UnityAction> actions = new List<UnityAction>();
        actions.Add(TryBuyTicket);
        actions.Add(TryStartMove);
        try {
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Purchase, GameManagersScript.ExitGame, actions);
            Analytics.SpentCurrency(CurrencyType.SoftCoin, ServerInteractionScript.LastPurchase.Cost);
            Analytics.ShopBought(Analytics.BoughtItem.ticket.ToString(), ServerInteractionScript.LastPurchase.Cost);
            AnalyticsV2.Currency(AnalyticsV2.CurrencyType.SoftCoin, ServerInteractionScript.LastPurchase.Cost);
            AnalyticsV2.Item(AnalyticsV2.ItemPurchasedEType.Ticket.ToString(), ServerInteractionScript.LastPurchase.Cost);
            StartCoroutine(StartMove());
        }
        catch (ServerInteractionException e) {
            DgLog.Log("[Travel Manager] Error in BuyVehicle: " + e.Message );
        }
        catch (Exception e) {
            DgLog.Log("[Travel Manager] Error in BuyVehicle: " + e.Message );
            EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, actions);
        }
    }

    /// <summary>
    /// Same request, deserialize and start-move pattern as BuyAutostop, with TryBuyTicket as its
    /// only retry action.
    /// </summary>
    private IEnumerator AutostopStep() {
        yield return StartCoroutine(ServerInteractionScript.AutostopStep());
        List<UnityAction> actions = new List<UnityAction>();
        actions.Add(TryBuyTicket);
        try {
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Purchase, GameManagersScript.ExitGame, actions);
            StartCoroutine(StartMove());
        }
        catch (ServerInteractionException e) {
            DgLog.Log("[Travel Manager] Error in BuyVehicle: " + e.Message );
        }
        catch (Exception e) {
            DgLog.Log("[Travel Manager] Error in BuyVehicle: " + e.Message );
            EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, actions);
        }
    }

    /// <summary>
    /// Asks the server about the car again. Without one the vehicle store opens and no move starts;
    /// with one the move starts. Both retry entries restart BuyCar.
    /// </summary>
    private IEnumerator BuyCar() {
        yield return StartCoroutine(ServerInteractionScript.CheckCar());
        List<UnityAction> actions = new List<UnityAction>();
        actions.Add(TryBuyCar);
        actions.Add(TryBuyCar);
        try {
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Car, GameManagersScript.ExitGame, actions);
            if (!ServerInteractionScript.HasCar) {
                ModalWindowsManager.CreateModalWindow(ModalWindowsType.VehicleStoreModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform, null);
            }
            else {
                StartCoroutine(StartMove());
            }
        }
        catch (ServerInteractionException e) {
            DgLog.Log("[Travel Manager] Error in BuyCar: " + e.Message);
        }
        catch (Exception e) {
            DgLog.Log("[Travel Manager] Error in BuyCar: " + e.Message);
            EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, actions);
        }
    }

    /// <summary>
    /// Makes sure the car timer UI exists, then starts the move with whatever transport type is
    /// already stored, since this method does not set it.
    /// </summary>
    public void StartCarMove(){
        if (carTimeObject == null) {
            carTimeObject = Instantiate(carTimePrefab, uiCanvas.transform);
        }
        StartCoroutine(StartMove());
    }

    /// <summary>
    /// Sends NextCity and the transport key to the server. Only after the UserMove response parses
    /// does it draw the path at depth 50, switch the player to Move and schedule side effects. Any
    /// exception leaves the player state unchanged.
    /// </summary>
    private IEnumerator StartMove() {
        yield return StartCoroutine(ServerInteractionScript.StartMove(GameManagersScript.NextCity.Abbreviation,
            Transports.TransportDictionaryType[currentTransportType]));
        List<UnityAction> actions = new List<UnityAction>();
        actions.Add(TryStartMove);
        try {
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.UserMove, GameManagersScript.ExitGame, actions);

            var fromCityCoord = new Vector3(ServerInteractionScript.CurrentCity.Coordinates.x,
                ServerInteractionScript.CurrentCity.Coordinates.y, 50f);
            var toCityCoord = new Vector3(GameManagersScript.NextCity.Coordinates.x, GameManagersScript.NextCity.Coordinates.y, 50f);

            pathLineDraw.Init(fromCityCoord, toCityCoord);
            playerScript.SetPlayerState(PlayerState.Move);
            
            // This is the whole trip length from server start to end, not time remaining, and it
            // becomes the notification delay.
            var timeLeft = ServerInteractionScript.CurrentUserMove.EndTime - ServerInteractionScript.CurrentUserMove.StartTime;
            
            // Only trips without a car clear the origin city's files and schedule the arrival
            // notification. Its delay is at least 5 s: a 3 s trip notifies after 5 s, a 20-minute
            // trip after 20 minutes.
            if (!ServerInteractionScript.HasCar) {
                FileManager.CleanCityFolder(ServerInteractionScript.CurrentUserMove.FromCity);
                UNotifications.Send(UNotifications.CityReady, timeLeft.TotalSeconds < 5? TimeSpan.FromSeconds(5) : timeLeft,
                    GameManagersScript.Localization.cityReadyTitle, GameManagersScript.Localization.cityReadyBody, 0);
            }
            
        
            // Same material reset as SetPlayerPosToCity, applied to the city being left.
            if (GameManagersScript.CurrentCityObj != null) {
                var spriteRenderer = GameManagersScript.CurrentCityObj.transform.GetChild(1).transform.GetChild(1).gameObject.GetComponent<SpriteRenderer>();
                spriteRenderer.material = new Material(Shader.Find("Sprites/Default"));
            }
            
            // Camera centering waits for InMove, which Update also uses to start moving the
            // marker.
            StartCoroutine(LateSetCamera());

            gameCamera.isCameraFollow = true;
        }
        catch (ServerInteractionException e) {
            DgLog.Log("[Travel Manager] Error in StartMove: " + e.Message );
        }
        catch (Exception e) {
            DgLog.Log("[Travel Manager] Error in StartMove: " + e.Message );
            EventManager.onError.Call(0, e.Message, GameManagersScript.ExitGame, actions);
        }
    }

    /// <summary>
    /// The skip button is hidden before the request so it cannot be pressed again during the round
    /// trip. On success skipCost is reported as hard currency and the pending arrival notification
    /// is cancelled.
    /// </summary>
    private IEnumerator SkipTravel() {
        playerObj.GetComponent<PlayerScript>().skipButton.gameObject.SetActive(false);
        yield return StartCoroutine(ServerInteractionScript.SkipTravel());
        List<UnityAction> actions = new List<UnityAction>();
        actions.Add(TrySkipTravel);
        try {
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.SkipMove, GameManagersScript.ExitGame, actions);
            Analytics.SpentCurrency(CurrencyType.HardCoin, skipCost);
            Analytics.ShopBought(Analytics.BoughtItem.skip_travel.ToString(), 1);
            AnalyticsV2.Currency(AnalyticsV2.CurrencyType.HardCoin, skipCost);
            AnalyticsV2.Item(AnalyticsV2.ItemPurchasedEType.SkipTravel.ToString(), 1);
            UNotifications.Cancel(UNotifications.CityReady);
        }
        catch (ServerInteractionException e) {
            DgLog.Log("[Travel Manager] Error in SkipTravel: " + e.Message );
        }
    }

    /// <summary>
    /// Snaps the player to the server's current city and sets the Stay state, in that order.
    /// </summary>
    private void RealodCityAndSetPlayer() {
        SetPlayerPosToCity();
        playerScript.SetPlayerState(PlayerState.Stay);
    }

    /// <summary>
    /// Places the first AutostopSteps points along the route at multiples of citiesDist divided by
    /// the trip length, and puts the destination in the last slot. With 2 steps and allDist
    /// 0.77524536: length 4, index 0 is the origin, index 1 the midpoint (percent 0.5), index 2 is
    /// left at default, index 3 is the destination. AutostopSteps.Value throws if the nullable is
    /// empty.
    /// </summary>
    private void CalculateAutostopCheckPoints() {
        var citiesDist = 0.38762268f;
        var fromCityCoord = ServerInteractionScript.CurrentUserMove.FromCity.Coordinates;
        var toCityCoord = ServerInteractionScript.CurrentUserMove.ToCity.Coordinates;
        var autostopSteps = ServerInteractionScript.CurrentUserMove.AutostopSteps.Value;
        var allDist = Vector2.Distance(fromCityCoord, toCityCoord);
        autostopCheckPoints = new Vector2[autostopSteps + 2];
        for (var i = 0; i < autostopSteps; i++) {
            var percent = (i * citiesDist) / allDist;
            autostopCheckPoints[i] = ProcentVector(fromCityCoord, toCityCoord, percent);
        }

        autostopCheckPoints[autostopCheckPoints.Length - 1] = toCityCoord;
    }

    /// <summary>
    /// In the tutorial, skipping is free and skips the gem check. Otherwise, with skipCost 8 and
    /// HardCoin 5, the not-enough-gems modal opens with a button to the hard currency store and the
    /// skip button stays visible; with enough gems the button is hidden and SkipTravel runs.
    /// </summary>
    public void TrySkipTravel() {
        if (GameManagersScript.EnableTutorial) {
            playerObj.GetComponent<PlayerScript>().skipButton.gameObject.SetActive(false);
            StartCoroutine(SkipTravel());
            return;
        }

        if (ServerInteractionScript.CurrentUser.HardCoin < skipCost) {
            UnityAction buyAction = () => {
                ServerInteractionScript.GetStoreModal(ResourceType.HardCoin);
            };
            
            var windowBuilder = new Dictionary<ModalWindowsParameters, object>();
            windowBuilder.Add(ModalWindowsParameters.Message, GameManagersScript.Localization.info_notEnoughGems);
            windowBuilder.Add(ModalWindowsParameters.TryButtonText,
                GameManagersScript.Localization.commonModal_buyFood);
            windowBuilder.Add(ModalWindowsParameters.TryAction, buyAction);
            ModalWindowsManager.CreateModalWindow(ModalWindowsType.InfoModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform,
                windowBuilder);
            
            playerObj.GetComponent<PlayerScript>().skipButton.gameObject.SetActive(true);
        }
        else {
            playerObj.GetComponent<PlayerScript>().skipButton.gameObject.SetActive(false);
            StartCoroutine (SkipTravel());
        }
    }

    /// <summary>
    /// Autostop time skips are paid for by watching a rewarded video rather than by gems.
    /// </summary>
    public void SkipAutostopTimeClick() {
        SeeSkipAutostopVideo();
    }

    public void SkipAutostopTimeCallback() {
        StartCoroutine(SkipAutostopTime());
    }

    /// <summary>
    /// The retry action restarts this coroutine. After the move check response parses, time left is
    /// EndTime minus (now minus TimeOffcet). The arrival notification is then rescheduled if more
    /// than 5 s remain (90 s left: notify in 90 s), otherwise cancelled.
    /// </summary>
    private IEnumerator SkipAutostopTime() {
        yield return StartCoroutine(ServerInteractionScript.SkipAutostopTime());
        List<UnityAction> actions = new List<UnityAction>();
        actions.Add(() => { StartCoroutine(SkipAutostopTime()); });
        try {
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.UserMoveCheck, GameManagersScript.ExitGame,
                actions);
            var timeLeft = ServerInteractionScript.CurrentUserMove.EndTime.Subtract(DateTime.UtcNow - ServerInteractionScript.TimeOffcet);
            if (timeLeft.TotalSeconds > 5) {
                UNotifications.Send(UNotifications.CityReady, timeLeft, GameManagersScript.Localization.cityReadyTitle, GameManagersScript.Localization.cityReadyBody, 0);
            } else {
                UNotifications.Cancel(UNotifications.CityReady);
            }
        }
        catch (ServerInteractionException e) {
            DgLog.Log("[Travel Manager] Error in SkipTravel: " + e.Message );
        }
    }

    /// <summary>
    /// True only while SmoothMoving is running its wait loop.
    /// </summary>
    private bool isSmoothMoveOfPlayerPonter;

    /// <summary>
    /// Splits the duration into equal waits: 2 s over 4 cycles waits 0.5 s four times. With zero
    /// cycles the loop never runs, so the flag is set and cleared in the same frame.
    /// </summary>
    private IEnumerator SmoothMoving(float duration, int coutOfCycles) {
        isSmoothMoveOfPlayerPonter = true;
        var durationOfOneIteration = duration / coutOfCycles;

        for (var i = 0; i < coutOfCycles; i++) {
            yield return new WaitForSeconds(durationOfOneIteration);
        }

        isSmoothMoveOfPlayerPonter = false;
    }

    /// <summary>
    /// The first callback and the third one both lead to SkipAutostopTimeCallback; the third does
    /// so only when Application.internetReachability reports some connection. The second callback
    /// does nothing.
    /// </summary>
    void SeeSkipAutostopVideo() {
        ADManager.TryShowRewardedVideo(this,
            SkipAutostopTimeCallback,
            () => { },
            () => {
                if (Application.internetReachability != NetworkReachability.NotReachable) {
                    SkipAutostopTimeCallback();
                }
            },
            Utils.Ref<bool>(false), 10);
    }

    /// <summary>
    /// The Try wrappers give the retry lists parameterless UnityAction targets that restart the
    /// matching coroutine on this component.
    /// </summary>
    private void TryBuyCar() {
        StartCoroutine(BuyCar());
    }

    private void TryAutostopStep() {
        StartCoroutine(AutostopStep());
    }

    private void TryBuyTicket() {
        StartCoroutine(BuyTicket());
    }

    private void TryBuyAutostop() {
        StartCoroutine(BuyAutostop());
    }

    private void TryStartMove() {
        StartCoroutine(StartMove());
    }
}
