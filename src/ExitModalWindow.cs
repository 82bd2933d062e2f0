/*
 * Shows a confirm-exit dialog with localized texts, announcing itself through the generic and
 * exit-specific modal events. CloseWindow is also registered as the cancel action. Both buttons
 * end in the same animated close, and OnDestroy undoes the registration and raises the matching
 * close events.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ExitModalWindow : MonoBehaviour
{
    public Text header;
    public Text mainText;
    public Text stayText;
    public Text leaveText;

    public Animator animator;

    void Start()
    {
        EventManager.onModalWindowOpen.Call(gameObject);
        EventManager.onExitModalOpen.Call(gameObject);

        header.text = GameManagersScript.Localization.exitModal_header;
        mainText.text = GameManagersScript.Localization.exitModal_leaveGame;
        stayText.text = GameManagersScript.Localization.exitModal_stayText;
        leaveText.text = GameManagersScript.Localization.exitModal_leaveText;
        // Registration here pairs with the removal in OnDestroy, so the cancel action only exists
        // while the dialog is alive.
        GameManagersScript.AddCancelAction(CloseWindow);
    }

    void OnDestroy()
    {
        GameManagersScript.RemoveCancelAction(CloseWindow);
        EventManager.onModalWindowClose.Call(gameObject);
        EventManager.onExitModalClose.Call(gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void LeaveClick()
    {
        Application.Quit();
        // The window is still animated out and destroyed after the quit request, so the close
        // events in OnDestroy fire whether or not the application actually exits.
        CloseWindow();
    }

    public void StayClick()
    {
        CloseWindow();
    }

    public void CloseWindow()
    {
        StartCoroutine(WaitAndClose());
    }

    /// <summary>
    /// Waits the length of the "Modal Close" clip before destroying, so the animation finishes
    /// before the object and its cancel action disappear.
    /// </summary>
    private IEnumerator WaitAndClose()
    {
        animator.Play("Modal Close");
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Close"));
        Destroy(gameObject);
    }
}
