/*
 * Level info window that pages through the level's facts with left and right arrows. Init fills
 * the name, description and facts from a level, the current level by default, and shows the first
 * fact. The right arrow is enabled only when there is more than one fact, and the content appears
 * after the popup animation. currentFactId is the shared cursor: arrow clicks move it and update
 * both arrows' states and sprites. Closing during the tutorial on a classic level without rotation
 * starts tutorial story 85.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DidYouKnowModal : MonoBehaviour {
    public bool isInitiated = false;
    public Text nameText;
    public Text descriptionText;
    public Text factText;
    public Button LeftButton;
    private EventTrigger leftTrig;
    public Button RightButton;
    private EventTrigger rightTrig;

    public Image[] arrowImages;             //0-3 images from right side. From up to down
    public Sprite[] arrowSprites;

    public string[] factsTexts;
    int currentFactId = 0; // index from 0

    public Animator animator;
    GameObject loadingShadow;

    void Awake() {
        // The triggers are cached so that disabling an arrow also switches off its event handling,
        // not just the button.
        leftTrig = LeftButton.GetComponent<EventTrigger>();
        rightTrig = RightButton.GetComponent<EventTrigger>();
    }

    void Start() {
        EventManager.onModalWindowOpen.Call(this.gameObject);

        GameManagersScript.AddCancelAction(CloseWindow);

		// During the tutorial, while TutorialComplete[1] is false, the training overlay is
		// switched off for this window.
		if(GameManagersScript.EnableTutorial && (!(GameManagersScript.TutorialComplete[1]))){
        GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().OFF(false);
		}
    }

    public IEnumerator Init() {
        yield return StartCoroutine(Init(ServerInteractionScript.CurrentLevel));
    }

    public IEnumerator Init(Level level) {
        GetComponent<ModalWindowBlocker>().SetChildRenderer(false);
        loadingShadow = LoadingShadow.CreateLoadingShadow();

        nameText.text = level.Display;
        descriptionText.text = level.Description;
        factsTexts = level.Facts;
        RefreshFact();

        // Both arrows start disabled, so with one fact or none, paging stays off.
        SetLeftArrowState(false);
        SetRightArrowState(false);

        if (factsTexts.Length > 1) {
            SetRightArrowState(true);
        } else if (factsTexts.Length < 0) {
            factText.text = "no facts";
        }

        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Popup"));

        isInitiated = true;

        loadingShadow.GetComponent<LoadingShadow>().CloseLoadingShadow();
        GetComponent<ModalWindowBlocker>().SetChildRenderer(true);
    }

    void Update() {
    }

    void RefreshFact() {
        // An out-of-range index or a null entry shows the placeholder; for example, an empty facts
        // array gives "no facts".
        if (currentFactId < factsTexts.Length && factsTexts[currentFactId] != null) {
            factText.text = factsTexts[currentFactId];
        } else {
            factText.text = "no facts";
        }
    }

    public void CloseWindow() {
        StartCoroutine(WaitAndClose());
    }

    IEnumerator WaitAndClose() {
        isInitiated = false;
        animator.Play("Modal Close");
        if (GameManagersScript.EnableTutorial && ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC_WITHOUT_ROTATE)
        {
            // Unblocks story 85, makes it current and plays it after 0.1 s, while the close
            // animation runs.
            GameManagersScript.blockTrainingStory[85] = false;
			FindObjectOfType<TrainingController>().currentStory = 85;
			StartCoroutine(FindObjectOfType<TrainingController>().PlayNextStory(0.1f));
        }
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Close"));
        Destroy(gameObject);
    }

    public void CloseButtonClick() {
        CloseWindow();
    }

    public void LeftButtonClick() {
        // Reaching index 0 disables the left arrow, and the right arrow comes back whenever there
        // are at least two facts. For example, with 3 facts at index 1, a left click moves to 0:
        // left turns off, right turns on.
        currentFactId--;
        if (currentFactId == 0) {
            SetLeftArrowState(false);
        }
        if (factsTexts.Length > 1) {
            SetRightArrowState(true);
        }
        RefreshFact();
    }

    public void RightButtonClick() {
        // Reaching the last index (Length - 1) disables the right arrow. For example, with 3
        // facts, a click from 1 goes to 2: right turns off, left turns on.
        currentFactId++;
        if (currentFactId == factsTexts.Length - 1) {
            SetRightArrowState(false);
        }
        if (factsTexts.Length > 1) {
            SetLeftArrowState(true);
        }
        RefreshFact();
    }

    /// <summary>
    /// arrowImages 0 and 1 belong to the right arrow. arrowSprites 0–1 give the active look and 2–3
    /// the disabled look.
    /// </summary>
    public void SetRightArrowState(bool state) {
        RightButton.interactable = state;
        rightTrig.enabled = state;
        if (state) {
            arrowImages[0].sprite = arrowSprites[0];
            arrowImages[1].sprite = arrowSprites[1];
        } else {
            arrowImages[0].sprite = arrowSprites[2];
            arrowImages[1].sprite = arrowSprites[3];
        }
    }

    /// <summary>
    /// Applies the same sprite pairs as the right arrow to arrowImages 2 and 3.
    /// </summary>
    public void SetLeftArrowState(bool state) {
        LeftButton.interactable = state;
        leftTrig.enabled = state;
        if (state) {
            arrowImages[2].sprite = arrowSprites[0];
            arrowImages[3].sprite = arrowSprites[1];
        } else {
            arrowImages[2].sprite = arrowSprites[2];
            arrowImages[3].sprite = arrowSprites[3];
        }
    }

    void OnDestroy()
    {
        EventManager.onModalWindowClose.Call(this.gameObject);
        GameManagersScript.RemoveCancelAction(CloseWindow);
    }
}
