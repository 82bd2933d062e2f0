/*
 * Info or error popup. Awake sets the localized header and button texts by modalType. A caller
 * then runs Init with a message and optional overrides for button texts, colors, visibility and
 * the close or retry actions. Start and OnDestroy register and unregister the window as open and
 * its CloseWindow as the cancel action. Error windows play an error sound once Init finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ErrorModalScript : MonoBehaviour {

    public ErrorModalType modalType;
    public Text headerText;
    public Text tryButtonText;
    public Text closeText;
    public Text errorTextBox;
    public Button closeButton;
    public Button crossCloseButton;
    public Button tryAgainButton;
    public Image closeButtonImage;
    public Image tryAgainButtonImage;
    public Animator animator;

    void Awake() {
        // The try-again text is localized only for Info windows; Error windows keep the prefab's
        // text unless Init passes one.
        if (modalType == ErrorModalType.Info) {
            headerText.text = GameManagersScript.Localization.infoModal_header;
            tryButtonText.text = GameManagersScript.Localization.commonModal_tryAgain;
        } else if (modalType == ErrorModalType.Error) {
            headerText.text = GameManagersScript.Localization.errorModal_header;
        }
        closeText.text = GameManagersScript.Localization.commonModal_close;
    }

    void Start () {
        EventManager.onModalWindowOpen.Call(this.gameObject);

        GameManagersScript.AddCancelAction(CloseWindow);
    }

    void Update () {

    }

    public void Init(
        string message,
        string newTryButtonText = null,
        UnityEngine.Events.UnityAction closeAction = null,
        UnityEngine.Events.UnityAction tryAgainAction = null,
        string header = null,
        string closeButtonText = null,
        ButtonColorType closeButtonColor = ButtonColorType.Blue,
        ButtonColorType tryButtonColor = ButtonColorType.Yellow,
        bool? showTryButton = false,
        bool? showCloseButton = true
    ) {
        // Content stays hidden while Init sets it up and is shown again at the end.
        GetComponent<ModalWindowBlocker>().SetChildRenderer(false);

        errorTextBox.text = message;
        if (!string.IsNullOrEmpty(newTryButtonText)) {
            tryButtonText.text = newTryButtonText;
        }
        // A given close action replaces CloseWindow on both close buttons, so those buttons no
        // longer close the window unless the action does.
        if (closeAction != null)
        {
            closeButton.onClick.AddListener(closeAction);
            crossCloseButton.onClick.AddListener(closeAction);
        }
        else
        {
            closeButton.onClick.AddListener(CloseWindow);
            crossCloseButton.onClick.AddListener(CloseWindow);
        }
        if (!string.IsNullOrEmpty(header)) {
            headerText.text = header;
        }
        if (!string.IsNullOrEmpty(closeButtonText)) {
            closeText.text = closeButtonText;
        }

        RectTransform tryRect = tryAgainButton.gameObject.GetComponent<RectTransform>();
        RectTransform closeRect = closeButton.gameObject.GetComponent<RectTransform>();

        // Button sprites come from the shared ModalWindowsManager by color; the defaults are a
        // blue close button and a yellow try button.
        closeButtonImage.sprite = ModalWindowsManager.instance.GetButtonSprite(closeButtonColor);
        tryAgainButtonImage.sprite = ModalWindowsManager.instance.GetButtonSprite(tryButtonColor);

        // A retry action forces the try button to show, whatever showTryButton says; without one,
        // the try button just closes the window.
        if (tryAgainAction != null)
        {
            tryAgainButton.onClick.AddListener(tryAgainAction);
            showTryButton = true;
        } else
        {
            tryAgainButton.onClick.AddListener(CloseWindow);
            
        }

        // Null visibility values fall back to a hidden try button and a shown close button.
        if (showTryButton == null)
        {
            showTryButton = false;
        }

        if (showCloseButton == null)
        {
            showCloseButton = true;
        }

        // Hiding one button moves the other to local x 0. For example, Init with only a message
        // hides the try button and moves the close button to x 0.
        if (!showTryButton ?? true)
        {
            tryAgainButton.gameObject.SetActive(false);
            closeRect.localPosition = new Vector2(0, closeRect.localPosition.y);
        }

        if (!showCloseButton ?? true)
        {
            closeButton.gameObject.SetActive(false);
            tryRect.localPosition = new Vector2(0, tryRect.localPosition.y);
        }

        GetComponent<ModalWindowBlocker>().SetChildRenderer(true);

        if (modalType == ErrorModalType.Error)
        {
            SoundManagerScript.CreateSound(SoundEffect.error);
        }
    }

    public void CloseWindow() {
        StartCoroutine(WaitAndClose());
    }

    /// <summary>
    /// Destroys the window after the close clip; OnDestroy then unregisters it.
    /// </summary>
    IEnumerator WaitAndClose() {
        animator.Play("Modal Close");
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Close"));
        Destroy(gameObject);
    }

    void OnDestroy() {
        EventManager.onModalWindowClose.Call(this.gameObject);
        GameManagersScript.RemoveCancelAction(CloseWindow);
    }
}
