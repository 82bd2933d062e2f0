/*
 * Modal that offers a gem bonus for sharing a top-in-city or top-in-level result. Start announces
 * the window, hides its children and turns BonusGiftManager off. A caller then runs Init, which
 * fills the texts for the chosen type and fetches the bonus info before ContinueInit shows the gem
 * count and reveals the window. Facebook sharing passes GetSharePrize as a callback, which
 * confirms the bonus with the server and closes the window. WaitAndClose turns BonusGiftManager
 * back on before destroying the object, and OnDestroy announces the close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShareModal : MonoBehaviour
{
    public enum ShareModalType
    {
        TopInCity,
        TopInLevel
    }

    public ShareModalType type;

    public Text header;
    public Text mainText;
    public Text buttonText;
    public Text gemText;
    public Image medal1;
    public Image medal2;
    public Image medal3;

    public Animator animator;

    public bool isInitiated = false;

    private void Start()
    {
        // Paired with the onModalWindowClose call in OnDestroy.
        EventManager.onModalWindowOpen.Call(gameObject);
        GetComponent<ModalWindowBlocker>().SetChildRenderer(false);
        // Turned back on in WaitAndClose just before the object is destroyed.
        selrorex.BonusGiftManager.Active = false;
    }

    /// <summary>
    /// Run as a coroutine by whoever opens the window; it finishes only after the bonus info
    /// request and its parsing have run.
    /// </summary>
    public IEnumerator Init(ShareModalType modalType)
    {
        type = modalType;

        switch (type)
        {
            case ShareModalType.TopInCity:
                header.text = GameManagersScript.Localization.shareModal_InCity_header;
                mainText.text = GameManagersScript.Localization.shareModal_InCity_bodyText;
                break;
            case ShareModalType.TopInLevel:
                header.text = GameManagersScript.Localization.shareModal_InLevel_header;
                mainText.text = GameManagersScript.Localization.shareModal_InLevel_bodyText;
                // Removes the third medal's Image component. The two remaining medals move to x =
                // -60 and x = 60, keeping their y, so they sit symmetric around the centre.
                Destroy(medal3);
                RectTransform medal1Rect = medal1.GetComponent<RectTransform>();
                RectTransform medal2Rect = medal2.GetComponent<RectTransform>();
                medal1Rect.anchoredPosition = new Vector2(-60f, medal1Rect.anchoredPosition.y);
                medal2Rect.anchoredPosition = new Vector2(60f, medal2Rect.anchoredPosition.y);
                break;
        }

        buttonText.text = GameManagersScript.Localization.shareModal_button;

        yield return StartCoroutine(GetShareBonusInfo());
    }

    private IEnumerator GetShareBonusInfo()
    {
        yield return StartCoroutine(ServerInteractionScript.GetShareBonus());
        // When the request reports an error, nothing more happens and the children stay hidden.
        if (!ServerInteractionScript.IsError)
        {
            try
            {
                // The retry action re-runs the whole bonus info request, not just the parsing.
                ServerInteractionScript.DeserializeServerResponse(ServerResponceType.ShareBonusInfo, GameManagersScript.ExitGame, new List<UnityAction>() { () => StartCoroutine(GetShareBonusInfo()) });
                StartCoroutine(ContinueInit());
            }
            catch (ServerInteractionException e)
            {
                DgLog.Log("[Modal Window] Error in GetShareBonusInfo: " + e.Message);
                yield break;
            }
        }
    }

    private IEnumerator ContinueInit()
    {
        // Only the first share item is shown; a Value of 5 gives "+ 5".
        gemText.text = "+ " + ServerInteractionScript.ShareItems[0].Value.ToString();
        GetComponent<ModalWindowBlocker>().SetChildRenderer(true);
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Popup"));
        isInitiated = true;
    }

    public void CloseWindow()
    {
        StartCoroutine(WaitAndClose());
    }

    private IEnumerator WaitAndClose()
    {
        animator.Play("Modal Close");
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Close"));
        selrorex.BonusGiftManager.Active = true;
        Destroy(gameObject);
    }

    public void ShareClick()
    {
        switch (type)
        {
            case ShareModalType.TopInCity:
                // This path starts the share coroutine without a prize callback, so no bonus is
                // confirmed from here.
                StartCoroutine(selrorex.Share.OtherBestInCity());
                break;
            case ShareModalType.TopInLevel:
                StartCoroutine(selrorex.Share.OtherBestInLevel());
                break;
        }
    }

    public void FacebookShareClick()
    {
        switch (type)
        {
            case ShareModalType.TopInCity:
                // GetSharePrize is passed as the callback for the share call to run.
                selrorex.Share.FacebookBestInCity(GetSharePrize);
                break;
            case ShareModalType.TopInLevel:
                selrorex.Share.FacebookBestInLavel(GetSharePrize);
                break;
        }
    }

    public void GetSharePrize()
    {
        StartCoroutine(IEGetSharePrize());
    }

    private IEnumerator IEGetSharePrize()
    {
        // Success ends with CloseWindow; on an error or a parse exception the window stays open.
        yield return ServerInteractionScript.ConfirmShareBonus();
        if (!ServerInteractionScript.IsError)
        {
            try
            {
                ServerInteractionScript.DeserializeServerResponse(ServerResponceType.ShareBonus, GameManagersScript.ExitGame, new List<UnityAction>() { () => StartCoroutine(IEGetSharePrize()) });

                CloseWindow();
            }
            catch (ServerInteractionException e)
            {
                DgLog.Log("[Modal Window] Error in GetShareBonusInfo: " + e.Message);
                yield break;
            }
        }
    }

    private void OnDestroy()
    {
        EventManager.onModalWindowClose.Call(gameObject);
    }

    private void Update()
    {
    }
}
