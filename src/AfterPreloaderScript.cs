/*
 * Fade-out overlay shown after preloading: a caller runs the coroutine, which plays the fadeout
 * clip, waits for the clip's length, then destroys the object.
 */
using Facebook.Unity;
using System.Collections;
using UnityEngine;

public class AfterPreloaderScript : MonoBehaviour {
    Animator animator;

    private enum Animations {
        fadeout,
        idle_on,
        idle_off
    };

    void Awake()
    {
        animator = gameObject.GetComponent<Animator>();
        // Binds the canvas to the scene's main camera when the object wakes.
        gameObject.GetComponent<Canvas>().worldCamera = Camera.main;

    }

    public IEnumerator PlayAfterPreloadingScreenAnimation() {
        animator.Play(Animations.fadeout.ToString());
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, Animations.fadeout.ToString()));
        Destroy(gameObject);
    }
}
