/*
 * A three-frame rating modal. The first frame asks whether to rate, the second shows selectable
 * stars, and the third takes written feedback. The star selection is handled only once: the third
 * star or higher opens the store page and closes the modal, and a lower one moves to the feedback
 * frame. Opening and destroying the modal are announced through EventManager, which the user
 * tracker records.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GoogleVote : MonoBehaviour
{
    [Space]
    [SerializeField] private Sprite ColorStar;
    [SerializeField] private Sprite nonColorStar;
    [Space]
    [SerializeField] private GameObject FirstFrame;
    [SerializeField] private GameObject SecondFrame;
    [SerializeField] private GameObject ThirdFrame;
    [SerializeField] private InputField IF;
    [Space]
    [SerializeField] private List<GameObject> stars;
    /// <summary>
    /// Locks the stars after the first selection, so hovering and later clicks no longer change
    /// anything.
    /// </summary>
    [SerializeField] private bool isPressed;
    private string url = "market://details?id=com.lanrerio.puzzland";
    [Space]
    public string message;
    [Space]
    public Text firstFrameHeader;
    public Text yesButtonText;
    public Text noButtonText;
    public Text secondFrameHeader;
    public Text thirdFrameHeader;
    public Text sendButtonText;
    [Space]
    public Animator animator1;
    public Animator animator2;
    public Animator animator3;

    private bool needShowToast = false;

    void Start()
    {
        EventManager.onModalWindowOpen.Call(gameObject);
        firstFrameHeader.text = GameManagersScript.Localization.rate_doYouWantToRateApp;
        secondFrameHeader.text = GameManagersScript.Localization.rate_rateApp;
        thirdFrameHeader.text = GameManagersScript.Localization.rate_leaveReview;
        yesButtonText.text = GameManagersScript.Localization.commonModal_yes;
        noButtonText.text = GameManagersScript.Localization.commonModal_no;
        sendButtonText.text = GameManagersScript.Localization.rate_sendButton;
    }

    private void OpenUrl()
    {
        // Set before leaving the app, so the thanks toast appears when focus returns from the
        // store.
        needShowToast = true;
        Application.OpenURL(url);
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus && needShowToast)
        {
            // Reset first, so later focus changes do not show the toast again.
            needShowToast = false;
            AndroidNativeFunctions.ShowToast(GameManagersScript.Localization.googleVoteThanks);
        }
    }

    public void EditorPointEnter(int index)
    {
        if (isPressed)
        {
            return;
        }

        // Colors every star up to and including index. For example, index 2 colors stars 0–2 and
        // clears the rest.
        for (int i = 0; i < stars.Count; i++)
        {
            if (i <= index)
                stars[i].GetComponent<Image>().sprite = ColorStar;
            else
                stars[i].GetComponent<Image>().sprite = nonColorStar;
        }
    }

    public void EditorPointExit()
    {
        if (isPressed)
        {
            return;
        }

        for (int i = 0; i < stars.Count; i++)
        {
            stars[i].GetComponent<Image>().sprite = nonColorStar;
        }
    }

    public void Selection(int index)
    {
        if (isPressed)
        {
            return;
        }
        isPressed = true;
        // Index is zero-based, so 2 means the third star.
        if (index >= 2)
        {
            OpenUrl();
            // Plays the second frame's close animation, then destroys the whole modal.
            CloseWindow(2);
        }
        else
        {
            StartCoroutine(IEOpenThirdWindow());
        }
        DgLog.Log("Google Vote - select star x" + index.ToString());
    }

    public void OpenSecondFrame()
    {
        StartCoroutine(IEOpenSecondWindow());
    }

    private IEnumerator IEOpenSecondWindow()
    {
        // Waits for the first frame's close animation to finish before swapping frames, so the
        // second frame does not appear over it.
        animator1.Play("Modal Close");
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator1, "Modal Close"));
        FirstFrame.gameObject.SetActive(false);
        SecondFrame.gameObject.SetActive(true);
    }

    /// <summary>
    /// Plays the second frame's close animation, then swaps from the second frame to the third.
    /// </summary>
    private IEnumerator IEOpenThirdWindow()
    {
        animator2.Play("Modal Close");
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator2, "Modal Close"));
        SecondFrame.gameObject.SetActive(false);
        ThirdFrame.gameObject.SetActive(true);
    }

    public void CloseFrame()
    {
        
    }
    public void SendFeedback()
    {
        // The toast appears right away, before the review is sent and even when the text is empty.
        AndroidNativeFunctions.ShowToast(GameManagersScript.Localization.googleVoteThanks);
        StartCoroutine(IESendFeedback());
    }

    public void CloseWindow(int id)
    {
        StartCoroutine(IECloseWindow(id));
    }

    IEnumerator IESendFeedback()
    {
        message = IF.text;
        // Empty feedback skips the server call and only closes the third frame.
        if (!string.IsNullOrEmpty(message))
        {
            yield return StartCoroutine(SendMessageOnServer(message));
            DgLog.Log("[Rate modal] Message send");
        }
        yield return IECloseWindow(3);
    }

    IEnumerator SendMessageOnServer(string message)
    {
        yield return StartCoroutine(ServerInteractionScript.SendReview(message));
        try
        {
            // Only a ServerInteractionException is caught and logged. Any other exception ends the
            // coroutine, so the modal would not close.
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.Review);
        }
        catch (ServerInteractionException ex)
        {
            DgLog.Log("<color=blue>[Server]</color> Error in SendMessageOnServer: " + ex.Message);
        }
    }

    public IEnumerator IECloseWindow(int id)
    {
        // Any id other than 1–3 skips the animation and destroys the modal at once.
        switch (id)
        {
            case 1:
                animator1.Play("Modal Close");
                yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator1, "Modal Close"));
                break;
            case 2:
                animator2.Play("Modal Close");
                yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator2, "Modal Close"));
                break;
            case 3:
                animator3.Play("Modal Close");
                yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator3, "Modal Close"));
                break;
        }
        Destroy(this.gameObject);
    }

    private void OnDestroy()
    {
        // Matches the open event sent in Start, so every shown modal reports a close when it is
        // destroyed.
        EventManager.onModalWindowClose.Call(gameObject);
    }
}
