/*
 * Daily reward window. Start localizes the texts, hides the content behind the loading shadow and
 * runs Init, which requests the daily items from the server. After parsing, LoadDailyImages loads
 * the sprites and builds each slot with a background chosen by its position and prize state. The
 * claim button confirms the reward with the server and closes the window on success. Each request
 * passes CloseWindow as its close action and a retry action that re-runs the same request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyModalWindow:MonoBehaviour {

    public GameObject[] backGround;
    public GameObject[] itemContainers;
    /// <summary>
    /// Set at the first prize item; from then on the remaining small slots get gray backs.
    /// </summary>
    public bool isPrizeItem = false;

    List<Sprite> dailyImages;

    public Text header;
    public Text mainText;
    public Text megaPackText;
    public Text claimText;

    public Animator animator;

    public bool isInitiated = false;

    void Start () {
        EventManager.onModalWindowOpen.Call(this.gameObject);

        header.text = GameManagersScript.Localization.dailyModal_header;
        mainText.text = GameManagersScript.Localization.dailyModal_mainText;
        megaPackText.text = GameManagersScript.Localization.dailyModal_megaPackText;
        claimText.text = GameManagersScript.Localization.dailyModal_claimText;

        GetComponent<ModalWindowBlocker>().SetChildRenderer(false);
        GameManagersScript.ShowLoadingShadow();
        StartCoroutine(Init());
    }

    void OnDestroy() {
        EventManager.onModalWindowClose.Call(this.gameObject);
    }

    void TryGetDaily()
    {
        StartCoroutine(IEGetDaily());
    }

    IEnumerator IEGetDaily() {
        yield return StartCoroutine(ServerInteractionScript.GetDaily());

        var actions = new List<UnityEngine.Events.UnityAction>();
        // Retry restarts the whole request through TryGetDaily.
        actions.Add(TryGetDaily);

        try
        {
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.DailyItems, CloseWindow, actions);
            StartCoroutine(LoadDailyImages());
        }
        catch (ServerInteractionException ex)
        {
            DgLog.Log("Error in IEGetDaily: " + ex);
        }
    }

    IEnumerator LoadDailyImages() {
        yield return StartCoroutine(FileManager.LoadDailyImages());

        // Sprites and containers are matched to items by index, so item i uses dailyImages[i] and
        // itemContainers[i]; both must hold at least as many entries as DailyItems.
        dailyImages = FileManager.GetLoadedSprites();

        for (int i = 0; i < ServerInteractionScript.DailyItems.Length; i++) {
            DailyItemBackType type;
            // Slots 0–5 are small: before a prize they are blue, the first prize slot is yellow
            // and scaled up by 10%, and every later small slot is gray. Slots from 6 on are big,
            // yellow for a prize and gray otherwise. For example, prizes at 2 and 6 give blue 0–1,
            // yellow 2, gray 3–5 and big yellow 6.
            if (i < 6)
            {
                if (!isPrizeItem)
                {
                    if (ServerInteractionScript.DailyItems[i].Prize)
                    {
                        isPrizeItem = true;
                        itemContainers[i].transform.localScale *= 1.1f;
                        type = DailyItemBackType.Yellow;
                    } else
                    {
                        type = DailyItemBackType.Blue;
                    }
                } else
                {
                    type = DailyItemBackType.Gray;
                }
            }
            else
            {
                if (ServerInteractionScript.DailyItems[i].Prize)
                {
                    isPrizeItem = true;
                    type = DailyItemBackType.BigYellow;
                }
                else
                {
                    type = DailyItemBackType.BigGray;
                }
            }

            GetDailyItemBack(type, itemContainers[i].transform);
            // Slot labels count from 1, so slot 0 shows "1".
            itemContainers[i].GetComponent<DailyItemContainerScript>().Init(dailyImages[i], (i+1).ToString());
            // This runs on every pass, so the first built slot already reveals the window; with no
            // items, the shadow stays up and the content stays hidden.
            GameManagersScript.CloseLoadinghadow();
            GetComponent<ModalWindowBlocker>().SetChildRenderer(true);
        }
    }

    void TryConfirmDaily()
    {
        StartCoroutine(IEConfirmDaily());
    }

    IEnumerator IEConfirmDaily()
    {
        yield return StartCoroutine(ServerInteractionScript.ConfirmDaily());

        var actions = new List<UnityEngine.Events.UnityAction>();
        actions.Add(TryConfirmDaily);

        try
        {
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.DailyItem, CloseWindow, actions);
            // Only a successful parse closes the window; after a server error it stays open.
            CloseWindow();
        }
        catch (ServerInteractionException ex)
        {
            DgLog.Log("Error in IEConfirmDaily: " + ex);
        }
    }

    IEnumerator Init() {
        yield return StartCoroutine(IEGetDaily());
    }

    /// <summary>
    /// Maps a background type to its prefab in backGround (Blue 0, Gray 1, Yellow 2, BigGray 3,
    /// BigYellow 4). It clones the prefab under the slot and makes it the first sibling so it draws
    /// behind the slot's image and text.
    /// </summary>
    GameObject GetDailyItemBack(DailyItemBackType type, Transform parent) {
        GameObject returnValue;

        switch (type) {
            case (DailyItemBackType.Blue):
                returnValue = backGround[0];
                break;
            case (DailyItemBackType.Gray):
                returnValue = backGround[1];
                break;
            case (DailyItemBackType.Yellow):
                returnValue = backGround[2];
                break;
            case (DailyItemBackType.BigGray):
                returnValue = backGround[3];
                break;
            case (DailyItemBackType.BigYellow):
                returnValue = backGround[4];
                break;
            default:
                returnValue = null;
                break;
        }
        returnValue = Instantiate(returnValue, parent);
        returnValue.transform.SetAsFirstSibling();
        return returnValue;
    }

    public void CloseWindow() {
        StartCoroutine(WaitAndClose());
    }

    /// <summary>
    /// Plays the close clip and destroys the window after the clip's length; OnDestroy then reports
    /// the close.
    /// </summary>
    IEnumerator WaitAndClose() {
        isInitiated = false;
        animator.Play("Modal Close");
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Close"));
        Destroy(gameObject);
    }

    public void ClaimButtonClick()
    {
        DgLog.Log("claim click");
        StartCoroutine(ClaimAndClose());
    }

    IEnumerator ClaimAndClose()
    {
        yield return StartCoroutine(IEConfirmDaily());
    }

    void Update () {
	
	}
}
