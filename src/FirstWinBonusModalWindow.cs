/*
 * Runs the first-win bonus roulette. StartInit hides the window behind the loading shadow and
 * requests the bonus items. On success, Init loads seven sprites into the slots and shows the
 * window. After the popup animation, isInitiated opens the catch button. The first press spins a
 * highlight around the seven slots until it stops on the server's prize. The second press confirms
 * the prize with the server, plays the close animation and runs the caller's callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FirstWinBonusModalWindow : MonoBehaviour
{
    public Animator animator;
    public GameObject[] backGroundArray;
    public Transform itemContainer;
    public GameObject itemConrainerPrefab;
    public List<Sprite> itemImages;
    public List<FirstBonusItemScript> itemContainers;
    public float maxX;
    public Text header;
    public Text mainText;
    public Text claimText;

    /// <summary>
    /// Supplied by StartInit and invoked in WaitAndClose just before destruction.
    /// </summary>
    private UnityEngine.Events.UnityAction afterCloseWindowCallback;
    private bool isPrizeItem = false;
    public bool isInitiated = false;
    private bool catchButtonBloked = false;
    /// <summary>
    /// Number of full laps the highlight makes before its final partial lap to the prize.
    /// </summary>
    private int countOfCycles = 2;
    private float oneFrameDuration = 0.05f;
    /// <summary>
    /// Extra delay added per step, so the spin slows down as it goes.
    /// </summary>
    private float animationSlowKoef = 0.02f;
    private bool catchButtonFlag = true;

    void Start()
    {
        EventManager.onModalWindowOpen.Call(gameObject);

        header.text = GameManagersScript.Localization.firstWinBonusModal_header;
        mainText.text = GameManagersScript.Localization.firstWinBonusModal_mainText;
        claimText.text = GameManagersScript.Localization.firstWinBonusModal_catchText;
    }

    public void StartInit(UnityAction callback)
    {
        afterCloseWindowCallback = callback;
        // Children stay hidden until Init has filled the slots, so empty slots are never shown.
        GetComponent<ModalWindowBlocker>().SetChildRenderer(false);
        GameManagersScript.ShowLoadingShadow();
        StartCoroutine(IEGetFirstWinBonus());
    }

    private void TryGetFirstWinBonus()
    {
        StartCoroutine(IEGetFirstWinBonus());
    }

    private IEnumerator IEGetFirstWinBonus()
    {
        // The request finishes before its response is deserialized below.
        yield return StartCoroutine(ServerInteractionScript.GetFirstWinBonus());

        try
        {
            var errorActions = new List<UnityAction>();
            errorActions.Add(TryGetFirstWinBonus);
            // The deserializer receives a retry action and ExitGame. If it throws
            // ServerInteractionException, the exception is only logged and Init is skipped, so the
            // window stays hidden.
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.FirstWinBonusItems, GameManagersScript.ExitGame, errorActions);
            StartCoroutine(Init());
        }
        catch (ServerInteractionException e)
        {
            Debug.Log("Error in IEGetFirstWinBonus: " + e);
        }
    }

    private IEnumerator Init()
    {
        yield return StartCoroutine(FileManager.LoadWinBonusImages());
        itemImages = FileManager.GetLoadedSprites();
        // Exactly seven slots are filled, so both itemContainers and the loaded sprites must hold
        // at least seven entries.
        for (int i = 0; i < 7; i++)
        {
            itemContainers[i].Init(itemImages[i]);
        }

        GameManagersScript.CloseLoadinghadow();
        GetComponent<ModalWindowBlocker>().SetChildRenderer(true);
        // isInitiated turns true only after the popup animation, so presses during the pop-in are
        // ignored.
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Popup"));
        isInitiated = true;
    }


    /// <summary>
    /// Maps the background type to a fixed index in backGroundArray: Blue 0, Gray 1, Yellow 2,
    /// GrayArrow 3, YellowArrow 4. It then places a copy under parent as the first sibling, so the
    /// copy renders behind the other children.
    /// </summary>
    private GameObject GetBackObject(FirstBonusItemBackgroundType backType, Transform parent)
    {
        GameObject result;
        switch (backType)
        {
            case FirstBonusItemBackgroundType.Blue:
                result = backGroundArray[0];
                break;
            case FirstBonusItemBackgroundType.Gray:
                result = backGroundArray[1];
                break;
            case FirstBonusItemBackgroundType.Yellow:
                result = backGroundArray[2];
                break;
            case FirstBonusItemBackgroundType.GrayArrow:
                result = backGroundArray[3];
                break;
            case FirstBonusItemBackgroundType.YellowArrow:
                result = backGroundArray[4];
                break;
            default:
                result = null;
                break;
        }
        result = Instantiate(result, parent);
        result.transform.SetAsFirstSibling();
        return result;
    }





    /// <summary>
    /// The first press spins the roulette; after the spin the same button confirms the prize.
    /// catchButtonBloked drops presses while the spin runs, and for good once the confirm is sent.
    /// </summary>
    public void CatchButtonClick()
    {
        if (isInitiated && !catchButtonBloked)
        {
            if (catchButtonFlag)
                StartCoroutine(ButtonPressed());
            else
            {
                catchButtonBloked = true;
                StartCoroutine(IEConfirmBonusAndClose());
            }
        }
    }

    private IEnumerator ButtonPressed()
    {
        /*variables lock button*/
        catchButtonBloked = true;
        /*start item animation*/
        yield return StartCoroutine(PlayItemAnimation(countOfCycles, oneFrameDuration));
        /*switch text*/
        claimText.text = GameManagersScript.Localization.dailyModal_claimText;
        /*variables unlock button*/
        catchButtonFlag = false;
        // Unblocking after catchButtonFlag is cleared makes the next press take the confirm
        // branch.
        catchButtonBloked = false;
    }

    private IEnumerator IEWait(float seconds)
    {
        yield return new WaitForSeconds(seconds);
    }

    private IEnumerator IEConfirmBonusAndClose()
    {
        yield return StartCoroutine(ServerInteractionScript.ConfirmFirstWinBonus());

        try
        {
            var errorActions = new List<UnityAction>();
            errorActions.Add(TryConfirmBonusAndClose);
            // catchButtonBloked stays true here, so a failed confirm can only be re-sent through
            // the retry action passed to the deserializer.
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.FirstWinBonusItem, GameManagersScript.ExitGame, errorActions);

            CloseWindow();
        }
        catch (ServerInteractionException e)
        {
            Debug.Log("Error in IEConfirmBonusAndClose: " + e);
        }
    }

    private IEnumerator PlayItemAnimation(int countOfCycles, float oneItemAnimationDuration)
    {
        // Two laps of seven plus one step per index up to the prize. With prize index 3 this is 14
        // + 3 + 1 = 18 steps, and the last step i = 17 lights slot 17 % 7 = 3. If no item is a
        // prize, the -1 gives 14 steps, ending on slot 6.
        int allCountOfCycles = 7 * countOfCycles + GetPrizeItemId() + 1;
        for (int i = 0; i < allCountOfCycles; i++)
        {
            if (i > 0)
            {
                // Un-highlights the previous slot and sends it to the back, so only the current
                // slot is lit and drawn on top.
                itemContainers[(i - 1) % 7].HighlightItem(false);
                itemContainers[(i - 1) % 7].transform.SetAsFirstSibling();
            }
            itemContainers[(i) % 7].HighlightItem(true);
            itemContainers[(i) % 7].transform.SetAsLastSibling();
            // The delay grows linearly. Step 0 waits 0.05 s and step 17 waits 0.05 + 0.02 × 17 =
            // 0.39 s.
            yield return new WaitForSeconds(oneItemAnimationDuration + animationSlowKoef * i);
            SoundManagerScript.CreateSound(SoundEffect.bonus);
        }
    }

    private int GetPrizeItemId()
    {
        for (int i = 0; i < ServerInteractionScript.FirstBonusItems.Length; i++)
        {
            if (ServerInteractionScript.FirstBonusItems[i].Prize)
            {
                return i;
            }
        }
        Debug.Log("[FirstWin Modal] Error in GetPrizeItemId: There is no prize item");
        return -1;
    }

    private void TryConfirmBonusAndClose()
    {
        StartCoroutine(IEConfirmBonusAndClose());
    }

    public void CloseWindow()
    {
        StartCoroutine(WaitAndClose());
    }

    private IEnumerator WaitAndClose()
    {
        animator.Play("Modal Close");
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Close"));
        // The callback runs before Destroy, while this object still exists.
        if (afterCloseWindowCallback != null)
        {
            afterCloseWindowCallback();
        }

        Destroy(gameObject);
    }


    void OnDestroy()
    {
        // Pairs with the open event raised in Start.
        EventManager.onModalWindowClose.Call(gameObject);
    }
}
