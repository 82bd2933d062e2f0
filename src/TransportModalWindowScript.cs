using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ticket window opened from the travel window's "buy ticket": a bus, train or plane ticket to
/// GameManagersScript.NextCity, each with its price and travel time from the vehicles the travel
/// window loaded. Buying starts the move through TravelManagerScript; closing without a ticket
/// goes back to the travel window. Registers itself as an open modal and as a cancel action.
/// </summary>
public class TransportModalWindowScript : MonoBehaviour
{
    /// <summary>
    /// Set once the popup animation has finished; buy taps before then, and during the close
    /// animation, are ignored. The tutorial waits for it before pointing at the plane ticket.
    /// </summary>
    public bool isInitiated = false;

    public Text mainText;
    /// <summary>
    /// Price and travel time of each ticket, in the order Bus, Train, Plane.
    /// </summary>
    public Text[] priceTexts;
    public Text[] timeTexts;
    public Animator animator;

    private static TransportType[] tickets = { TransportType.Bus, TransportType.Train, TransportType.Plane };

    private TravelManagerScript travelManager;
    private bool isTicketBought = false;

    void Start()
    {
        EventManager.onModalWindowOpen.Call(gameObject);
        GameManagersScript.AddCancelAction(CloseWindow);
        mainText.text = GameManagersScript.Localization.transportModal_mainText;
        travelManager = FindObjectOfType<TravelManagerScript>();
        StartCoroutine(Init());
    }

    void OnDestroy()
    {
        EventManager.onModalWindowClose.Call(gameObject);
        GameManagersScript.RemoveCancelAction(CloseWindow);
    }

    IEnumerator Init()
    {
        for (int i = 0; i < tickets.Length; i++)
        {
            Vehicle vehicle = ServerInteractionScript.FindVehicle(Transports.TransportDictionaryType[tickets[i]]);
            if (vehicle != null)
            {
                priceTexts[i].text = vehicle.Price.ToString();
                timeTexts[i].text = AdaptiveTimerString.GetFormarTimerString(new TimeSpan(0, 0, vehicle.TimeInMove));
            }
        }

        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Popup"));
        isInitiated = true;
        DgLog.Log("[Modal Window] transport modal initiated");
    }

    public void BuyBusTicket()
    {
        BuyTicket(TransportType.Bus);
    }

    public void BuyTrainTicket()
    {
        BuyTicket(TransportType.Train);
    }

    public void BuyPlaneTicket()
    {
        BuyTicket(TransportType.Plane);
    }

    /// <summary>
    /// The move runs on the travel manager, because this window closes at once. In the tutorial
    /// the ticket closes the story that points at it (story 71, after which currentStory is 72).
    /// </summary>
    private void BuyTicket(TransportType transportType)
    {
        if (isInitiated && !GameManagersScript.BlockBuyTransport)
        {
            DgLog.Log("[Modal Window] Buy ticket: " + transportType);
            travelManager.StartCoroutine(travelManager.MoveToAnoterCity(transportType));

            if (GameManagersScript.EnableTutorial)
            {
                TrainingController trainingController = GameObject.Find("TrainingCanvas").GetComponent<TrainingController>();
                if (trainingController.currentStory == 72)
                {
                    trainingController.OFF(true);
                }
            }

            isTicketBought = true;
            CloseWindow();
        }
    }

    public void CloseWindow()
    {
        StartCoroutine(WaitAndClose());
    }

    /// <summary>
    /// Without a ticket the player goes back to the travel window, as from the vehicle store.
    /// </summary>
    IEnumerator WaitAndClose()
    {
        isInitiated = false;
        animator.Play("Modal Close");
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Close"));
        if (!isTicketBought)
        {
            ModalWindowsManager.CreateModalWindow(ModalWindowsType.TravelModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform);
        }
        Destroy(gameObject);
    }
}
