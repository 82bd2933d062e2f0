/*
 * Runs the travel-choice popup for the next city. Start fills in the localized texts and begins a
 * chain of coroutines: Init shows a loading shadow and requests vehicle travel times, IEGetVehicle
 * parses the reply, and ContinueInit loads the country flag, reveals the contents and sets
 * isInitiated after the popup animation. The ticket, autostop and drive handlers do nothing until
 * isInitiated is true, and autostop first asks for a rewarded video through an info window.
 * Closing clears isInitiated, plays the close animation and destroys the object, and OnDestroy
 * undoes the registrations made in Start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class UITravelModalWindow : MonoBehaviour
{
    private TravelManagerScript travelManager;

    public Text cityHeader;
    public Text mainText;
    public Text buyTicket;
    public Text autostop;
    public Text drive;
    public Image flag;
    public Animator animator;
    /// <summary>
    /// Gates the action buttons; it is true only between the end of ContinueInit and the start of
    /// WaitAndClose.
    /// </summary>
    public bool isInitiated = false;
    public GameObject loadingShadow;
    public Button buttonClose;
    private bool _loadingOfRewardedVideoAborted = false;

	// Use this for initialization
	void Start () {
        EventManager.onModalWindowOpen.Call(gameObject);
        GameManagersScript.AddCancelAction(CloseWindow);
        mainText.text = GameManagersScript.Localization.travelModal_mainText;
        buyTicket.text = GameManagersScript.Localization.travelModal_buyTicket;
        autostop.text = GameManagersScript.Localization.travelModal_autostop;
        drive.text = GameManagersScript.Localization.travelModal_drive;
        travelManager = FindObjectOfType<TravelManagerScript>();
        StartCoroutine(Init());
        // Only the Button component is disabled here; ShadowClick separately ignores closing
        // during the tutorial.
        if(GameManagersScript.EnableTutorial == true)
            buttonClose.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
    }

    IEnumerator Init()
    {
        GetComponent<ModalWindowBlocker>().SetChildRenderer(false);
        // The created shadow is kept so ContinueInit can close this same instance.
        loadingShadow = LoadingShadow.CreateLoadingShadow();
        cityHeader.text = GameManagersScript.NextCity.Name;
        yield return StartCoroutine(IEGetVehicle());
    }

    IEnumerator ContinueInit()
    {
        yield return FileManager.LoadFlag(GameManagersScript.NextCity.RelatedCountry);
        flag.sprite = FileManager.ImageSprite;
        loadingShadow.GetComponent<LoadingShadow>().CloseLoadingShadow();
        GetComponent<ModalWindowBlocker>().SetChildRenderer(true);
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Popup"));
        isInitiated = true;
        DgLog.Log("TravelModalInited");
    }

    public void CloseWindow()
    {
        StartCoroutine(WaitAndClose());
    }

    IEnumerator WaitAndClose()
    {
        // This is cleared first so button clicks during the close animation are ignored.
        isInitiated = false;
        animator.Play("Modal Close");
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Close"));
        Destroy(gameObject);
    }

    public void BuyTickets()
    {
        // Unlike Autostop and Drive, ticket purchase is still allowed during the tutorial unless
        // BlockBuyTickets is set.
        if (isInitiated == true && GameManagersScript.BlockBuyTickets == false)
        {
            ModalWindowsManager.CreateModalWindow(ModalWindowsType.TransportModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform);
            DgLog.Log("BuyTickets");
            if (GameManagersScript.EnableTutorial == true)
            {
                var currentStory = GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().currentStory;
                // At tutorial story 71, buying tickets also calls OFF(true) on the training
                // controller.
                if (currentStory == 71)
                {
                    GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().OFF(true);
                }
            }

            CloseWindow();
        }

    }

    public void Autostop()
    {
        if (isInitiated == true && GameManagersScript.EnableTutorial == false)
        {
            Vehicle autostopVehicle = ServerInteractionScript.FindVehicle(Transports.TransportDictionaryType[TransportType.Autostop]);
            // TimeInMove is used as seconds, so 5400 gives a span of 1:30:00 for the timer text.
            System.TimeSpan ts = new System.TimeSpan(0, 0, autostopVehicle.TimeInMove);
            // The info window's try action starts the rewarded video, and its close action only
            // closes the loading shadow.
            ModalWindowsManager.CreateModalWindow(
                ModalWindowsType.InfoModal,
                GameObject.FindGameObjectWithTag("MainUICanvas").transform,
                new System.Collections.Generic.Dictionary<ModalWindowsParameters, object>()
                {
                        { ModalWindowsParameters.Header, GameManagersScript.Localization.info_AutostopHeader },
                        { ModalWindowsParameters.Message, string.Format("{0} - {1}", GameManagersScript.Localization.info_Autostop, AdaptiveTimerString.GetFormarTimerString(ts)) },
                        { ModalWindowsParameters.TryButtonText, GameManagersScript.Localization.commonModal_start },
                        { ModalWindowsParameters.TryAction, (UnityAction)SeeFirstAutostopVideo },
                        { ModalWindowsParameters.CloseAction, (UnityAction)BrakeAutostop }
                });
        }
    }

    void SeeFirstAutostopVideo()
    {
        // The first callback continues the trip and the second cancels it. The third decides by
        // network reachability, cancelling when there is no connection and continuing otherwise.
        ADManager.TryShowRewardedVideo(this,
            AutostopContinue,
            BrakeAutostop,
            () =>
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                    BrakeAutostop();
                else
                    AutostopContinue();
            }, Utils.Ref(false), 10);
    }

    public void ShadowClick()
    {
        if (GameManagersScript.EnableTutorial == false)
        {
            CloseWindow();
        }
    }

    void AutostopContinue()
    {
        GameManagersScript.CloseLoadinghadow();
        // The move coroutine runs on this component, and the window starts closing right after it
        // begins.
        StartCoroutine(travelManager.MoveToAnoterCity(TransportType.Autostop));
        CloseWindow();
    }

    void BrakeAutostop()
    {
        GameManagersScript.CloseLoadinghadow();
    }

    public void Drive()
    {
        if (isInitiated == true && GameManagersScript.EnableTutorial == false)
        {
            StartCoroutine(travelManager.MoveToAnoterCity(TransportType.Car));
            DgLog.Log("[Modal Window] Drive Click");
            CloseWindow();
        }
    }

    IEnumerator IEGetVehicle()
    {
        yield return StartCoroutine(ServerInteractionScript.GetVehicleTimeInMove(GameManagersScript.NextCity.Abbreviation));
        // The retry action re-runs this whole coroutine, which makes a fresh request.
        System.Collections.Generic.List<UnityAction> actions = new System.Collections.Generic.List<UnityAction>()
       {
            () =>{ StartCoroutine(IEGetVehicle()); }
       };
        try
        {
            // The response is handled with CloseWindow and the retry list. ContinueInit starts
            // only if no ServerInteractionException is thrown; otherwise the error is logged and
            // isInitiated stays false, so the buttons do nothing.
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Vehicle, CloseWindow, actions);
            StartCoroutine(ContinueInit());
        }
        catch (ServerInteractionException e)
        {
            DgLog.Log("[Modal Window] Error in IEGetVehicle: " + e);
        }
    }

    private void OnDestroy()
    {
        // Mirrors Start by announcing the close and removing the cancel action.
        EventManager.onModalWindowClose.Call(this.gameObject);
        GameManagersScript.RemoveCancelAction(CloseWindow);
    }
}
