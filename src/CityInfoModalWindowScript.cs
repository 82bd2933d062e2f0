/*
 * Modal window for a city, shown on arrival, visit or departure. A caller runs Init, which sets
 * the localized header and button text by type. GetCityInfo then fetches full city data from the
 * server, and on success ContinueInit fills the texts, loads the country flag and the best user's
 * avatar, closes the loading shadow and reveals the content. isInitiated turns true only after the
 * popup animation, and Visit checks it. Start registers the window as open and CloseWindow as the
 * cancel action, and OnDestroy undoes both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CityInfoModalWindowScript : MonoBehaviour {

    public CityInfoModalType type;

    public Text header;
    public Text visitText;
    public Text nameText;
    public Text countryNameText;
    public Text descriptionText;
    public Text levelCountText;
    public Text starCountText;
    public Image avatarImage;
    public Text topUserName;
    public Image flag;
    public Animator animator;

    public bool isInitiated = false;
    /// <summary>
    /// Loading overlay created in Start and closed at the end of ContinueInit, so Start has to have
    /// run before ContinueInit gets there.
    /// </summary>
    GameObject loadingShadow;

    City relatedCity;

    public enum CityInfoModalType {
        Arrival,
        Visit,
        Departure
    }

    void Start () {
        EventManager.onModalWindowOpen.Call(this.gameObject);
        GameManagersScript.AddCancelAction(CloseWindow);
        // Content stays hidden while server data loads; ContinueInit turns it back on.
        GetComponent<ModalWindowBlocker>().SetChildRenderer(false);

        loadingShadow = LoadingShadow.CreateLoadingShadow();
    }

    IEnumerator ContinueInit() {
        nameText.text = relatedCity.Name;
        countryNameText.text = relatedCity.RelatedCountry.Name;
        descriptionText.text = relatedCity.Description;
        // Progress is shown as done/max; for example, 3 of 10 levels gives "3/10".
        levelCountText.text = string.Format("{0}/{1}", relatedCity.UserLevelCount, relatedCity.MaxLevelCount);
        starCountText.text = string.Format("{0}/{1}", relatedCity.UserStarsCount, relatedCity.MaxStarsCount);

        // The flag is read from FileManager.ImageSprite right after the load, and the avatar load
        // below reuses that same property.
        yield return StartCoroutine(FileManager.LoadFlag(relatedCity.RelatedCountry));
        flag.sprite = FileManager.ImageSprite;

        // Without a best user the avatar keeps its current sprite, and the name shows a fixed
        // placeholder.
        if (relatedCity.RelatedBestUser != null)
        {
            topUserName.text = relatedCity.RelatedBestUser.name;
            yield return StartCoroutine(FileManager.LoadTopUserAvatar(relatedCity));
            avatarImage.sprite = FileManager.ImageSprite;
        }
        else
        {
            topUserName.text = "NoUser";
        }

        loadingShadow.GetComponent<LoadingShadow>().CloseLoadingShadow();
        GetComponent<ModalWindowBlocker>().SetChildRenderer(true);
        // isInitiated is set only after the popup clip's length, so Visit presses during the
        // animation are ignored.
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Popup"));
        isInitiated = true;
        DgLog.Log("[Modal Window] window initiated");
    }

    public IEnumerator Init(CityInfoModalType modalType, City city) {
        type = modalType;
        relatedCity = city;

        // The type also decides what Visit does later: Departure starts travel, and the other two
        // open the album.
        if (type == CityInfoModalType.Arrival) {
            header.text = GameManagersScript.Localization.arrivalModal_header;
            visitText.text = GameManagersScript.Localization.arrivalModal_visit;
        }
        else if (type == CityInfoModalType.Visit) {
            header.text = GameManagersScript.Localization.visitModal_header;
            visitText.text = GameManagersScript.Localization.visitModal_visit;
        }
        else if (type == CityInfoModalType.Departure) {
            header.text = GameManagersScript.Localization.departureModal_header;
            visitText.text = GameManagersScript.Localization.departureModal_visit;
        }

        yield return StartCoroutine(GetCityInfo());
    }
    

    IEnumerator GetCityInfo() {
        // Waits for the request, then parses the stored response. The retry action restarts this
        // whole coroutine, and CloseWindow is passed as the close action.
        yield return ServerInteractionScript.GetCityInfo(relatedCity);

        var actions = new List<UnityEngine.Events.UnityAction>();
        actions.Add(() => { StartCoroutine(GetCityInfo()); });

        try
        {
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.CityInfo, CloseWindow, actions);
            // The parsed city replaces the one passed to Init, so ContinueInit shows the server's
            // full data.
            relatedCity = ServerInteractionScript.FullInfoCity;
            StartCoroutine(ContinueInit());
        }
        catch (ServerInteractionException ex)
        {
            DgLog.Log("[Modal Window] Error in IEGetCityInfo: " + ex.Message);
        }
        catch (System.Exception e)
        {
            DgLog.Log("[Modal Window] Error in IEGetCityInfo: " + e.Message);
            EventManager.onError.Call(0, e.Message, CloseWindow, actions);
        }
    }

    void Update () {

	}

    /// <summary>
    /// A click on the shade closes the window, except while the tutorial runs.
    /// </summary>
    public void ShadowClick() {
        if (!GameManagersScript.EnableTutorial)
        {
            CloseWindow();
        }
    }

    public void CloseWindow()
    {
        StartCoroutine(WaitAndClose());
    }

    /// <summary>
    /// isInitiated is cleared first so Visit ignores presses during the close animation.
    /// </summary>
    IEnumerator WaitAndClose() {
        isInitiated = false;
        animator.Play("Modal Close");
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Close"));
        Destroy(gameObject);
    }

    public void Visit() {
        if (isInitiated) {
            // Arrival and Visit open the album, clearing the tutorial masks first when the
            // tutorial is on; Departure starts travel and closes the window.
            if (type != CityInfoModalType.Departure) {
                if (GameManagersScript.EnableTutorial)
                {
                    TrainingController tc = FindObjectOfType<TrainingController>();
                    tc.DeleteAllMask(true); 
                }

                StartCoroutine(CheckTutorialEndingAndLoadAlbum());
            } else {
                FindObjectOfType<TravelManagerScript>().InitTravel();
                CloseWindow();
            }
        }
    }

    IEnumerator CheckTutorialEndingAndLoadAlbum() {
        // Reaching any city other than the tutorial city ends the tutorial. All control blocks are
        // lifted and completion is sent to the server before the album scene loads.
        if (GameManagersScript.EnableTutorial && ServerInteractionScript.CurrentCity.Abbreviation != GameManagersScript.PuzzlandTutorCityAbbr)
        {
            DgLog.Log("Tutorial END!");
            GameManagersScript.EnableTutorial = false;
            GameManagersScript.BlockCameraControl = false;
            GameManagersScript.BlockControl = false;
            GameManagersScript.BlockWorldTap = false;
            GameManagersScript.BlockAlbumControl = false;
            GameManagersScript.BlockButtonMap = false;
            GameManagersScript.BlockButtonMenu = false;
            GameManagersScript.FirstWinModal = false;
            GameManagersScript.BlockBuyTickets=false;
            GameManagersScript.BlockBuyTransport=false;
            yield return StartCoroutine(ServerInteractionScript.TutorialComplete());
        }
        yield return StartCoroutine(SceneManagerScript.LoadScene(Scenes.Album));
    }

    /// <summary>
    /// Pairs with Start: reports the close and removes the cancel action registered there.
    /// </summary>
    void OnDestroy() {
        EventManager.onModalWindowClose.Call(this.gameObject);
        GameManagersScript.RemoveCancelAction(CloseWindow);
    }
}
