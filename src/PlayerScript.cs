/*
 * Shows the player marker on the map and the travel UI that goes with its state. SetPlayerState
 * replaces the icon object and switches the travel time, skip button, enter button and transport
 * animation on or off. For the Move state it calls IdentifyTransportIcon, which reads the current
 * server move to pick the icon and the skip button type. SetPlayerIcon then creates the chosen
 * prefab, and PlayWaveAnimation uses the animator found for the standing icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerScript : MonoBehaviour
{
    /// <summary>
    /// Indexed by icon type in the order Stay, Bus, Train, Plane, Car, Autostop, so it needs at
    /// least six entries.
    /// </summary>
    public GameObject[] playerIcons;
    public bool isMoving = false;

    public Text travelTime;
    public GameObject travelTimeContainer;

    public Transform playerObject;
    public Animator animator;
    PlayerState currentState;
    public SkipButtonScript skipButton;
    public TransportAnimationController transportAnimationController;
    public GameObject playerIconObject;
    TravelManagerScript travelManager;
    private void Awake()
    {
        skipButton = FindObjectOfType<SkipButtonScript>();
        travelManager = FindObjectOfType<TravelManagerScript>();
    }
    // Use this for initialization
    void Start ()
    {

    }

    // Update is called once per frame
    void Update ()
    {
		
	}

    public void SetPlayerState(PlayerState playerState)
    {
        currentState = playerState;
        // The previous icon is removed on every state change, since SetPlayerIcon always adds a
        // new one.
        Destroy(playerIconObject);
        // States other than Stay and Move pass through the switch with this default icon and leave
        // the travel UI as it was.
        PlayerIcon icon = PlayerIcon.Stay;

        switch (playerState)
        {
            case PlayerState.Stay:
                icon = PlayerIcon.Stay;
                travelTimeContainer.SetActive(false);
                skipButton.gameObject.SetActive(false);
                travelManager.SetEnterButtonState(true);
                transportAnimationController.gameObject.SetActive(false);
                break;
            case PlayerState.Move:
                // Also shows or hides the skip button and sets the vehicle on the transport
                // animation.
                IdentifyTransportIcon(out icon);
                travelTimeContainer.SetActive(true);
                travelManager.SetEnterButtonState(false);
                transportAnimationController.gameObject.SetActive(true);
                break;
        }
        SetPlayerIcon(icon);
        
    }

    public void IdentifyTransportIcon(out PlayerIcon transportIcon)
    {
        // With no current move the icon falls back to Stay and the skip button is hidden.
        // SetTransport is not called, so the transport animation keeps its last vehicle.
        if (ServerInteractionScript.CurrentUserMove != null)
        {
            transportAnimationController.SetTransport(ServerInteractionScript.CurrentUserMove.VehicleType.VehicleType);

            //выбор иконки в зависимости от транспорта
            switch (ServerInteractionScript.CurrentUserMove.VehicleType.VehicleType)
            {
                case TransportType.Bus:
                    transportIcon = PlayerIcon.Bus;
                    // Bus, train and plane share the Transport skip type, car has no skip button,
                    // and autostop uses its own skip type.
                    skipButton.gameObject.SetActive(true);
                    skipButton.Init(SkipButtonScript.SkipButtonType.Transport);
                    break;
                case TransportType.Train:
                    transportIcon = PlayerIcon.Train;
                    skipButton.gameObject.SetActive(true);
                    skipButton.Init(SkipButtonScript.SkipButtonType.Transport);
                    break;
                case TransportType.Plane:
                    transportIcon = PlayerIcon.Plane;
                    skipButton.gameObject.SetActive(true);
                    skipButton.Init(SkipButtonScript.SkipButtonType.Transport);
                    break;
                case TransportType.Car:
                    transportIcon = PlayerIcon.Car;
                    skipButton.gameObject.SetActive(false);
                    break;
                case TransportType.Autostop:
                    transportIcon = PlayerIcon.Autostop;
                    skipButton.gameObject.SetActive(true);
                    skipButton.Init(SkipButtonScript.SkipButtonType.Autostop);
                    break;
                default:
                    transportIcon = PlayerIcon.Stay;
                    skipButton.gameObject.SetActive(false);
                    break;
            }
        }
        else
        {
            DgLog.Log("UserMove is null, set default PlayerIcon");
            transportIcon = PlayerIcon.Stay;
            skipButton.gameObject.SetActive(false);
            return;
        }
    }
    public void SetPlayerIcon(PlayerIcon playerIconType)
    {
        GameObject newPlayerObject;

        switch (playerIconType)
        {
            case PlayerIcon.Stay:
                newPlayerObject = playerIcons[0];
                break;
            case PlayerIcon.Bus:
                newPlayerObject = playerIcons[1];
                break;
            case PlayerIcon.Train:
                newPlayerObject = playerIcons[2];
                break;
            case PlayerIcon.Plane:
                newPlayerObject = playerIcons[3];
                break;
            case PlayerIcon.Car:
                newPlayerObject = playerIcons[4];
                break;
            case PlayerIcon.Autostop:
                newPlayerObject = playerIcons[5];
                break;
            default:
                newPlayerObject = playerIcons[0];
                break;
        }

        // The icon is parented under playerObject, so it follows the marker's transform.
        playerIconObject = Instantiate(newPlayerObject, playerObject);

        if (playerIconType == PlayerIcon.Stay)
        {
            // The animator is refreshed by tag lookup only for the standing icon. For vehicle
            // icons the earlier reference is kept.
            animator = GameObject.FindGameObjectWithTag("PlayerAnimation").GetComponent<Animator>();
        }

    }

    public void PlayWaveAnimation()
    {
        // Waving is played only outside the Move state, on whichever animator was last assigned.
        if (currentState != PlayerState.Move)
            animator.Play("player_waving");
    }
}
