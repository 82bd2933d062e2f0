/*
 * Drives the promo button's Animator from the shared GameManagersScript.PromoDown flag. The button
 * idles until the flag turns true and then drops. A click while it is down resets the timer, plays
 * the return animation and starts waiting again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Скрипт, отвечающий за анимацию кнопки промо
/// </summary>
public class PromoButtonScript : MonoBehaviour
{
    private enum PromoButtonStatus
    {
        Up,
        Down
    }

    public enum PromoButtonAnimation
    {
        promo_idle,
        promo_rope,
        promo_rope_idle_down,
        Promo_rope_back
    }

    public Animator animator;
    public Text header;

    // Use this for initialization
    void Start()
    {
        // Replaces any Animator assigned in the inspector with the one on this object.
        animator = GetComponent<Animator>();
        SetStatusAnimation();
        header.text = GameManagersScript.Localization.promoButton_Promo;
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Анимация кнопки промо
    /// </summary>
    private void SetStatusAnimation()
    {
        if (GameManagersScript.PromoDown) {
            PlayAnimation(PromoButtonAnimation.promo_rope_idle_down);
        } else {
            PlayAnimation(PromoButtonAnimation.promo_idle);
            StartCoroutine(WaitToDownSignal());
        }
    }

    /// <summary>
    /// Клик по кнопке промо
    /// </summary>
    public void OnClick()
    {
        if (GameManagersScript.PromoDown) {
            GameManagersScript.ResetPromoDownTimer();
            PlayAnimation(PromoButtonAnimation.Promo_rope_back);
            SoundManagerScript.CreateSound(SoundEffect.Click_1);
            StartCoroutine(WaitToDownSignal());
        }

        // Runs on every click, whether or not the button was down.
        ADManager.TryShowInterstitial(this, () => { }, () => { }, Utils.Ref(false), 10);
    }

    /// <summary>
    /// Ожидание выпадения патрона(жети указанное время)
    /// </summary>
    /// <returns></returns>
    private IEnumerator WaitToDownSignal()
    {
        // WaitUntil checks the flag once per frame.
        yield return new WaitUntil(() => GameManagersScript.PromoDown);
        PlayAnimation(PromoButtonAnimation.promo_rope);
    }

    private void PlayAnimation(PromoButtonAnimation state)
    {
        // The enum member name is used as the Animator state name, so each name must match a state
        // exactly, including the capital letter in Promo_rope_back.
        animator.Play(state.ToString());
    }

    public void PlayPressAnimation()
    {
    }

}
