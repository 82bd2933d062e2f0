/*
 * Stamps one medal for each ranking flag set in the current session result, in the order level top
 * 100, level top 1, city top 1. Each stamp waits out its animation before the next, and
 * isInitialized is set once all have played.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MedalScript : MonoBehaviour {

    /// <summary>
    /// Index 0 is the city top-1 medal, 1 the level top-1 medal and 2 the level top-100 medal, as
    /// chosen in PlayAllMedalAnimations.
    /// </summary>
    public Sprite[] medalSprites;
    public Image medalImage;
    public Animator animator;

    private enum MedalAnimations {
        Top_Medal_Ready,
        Top_Medal_Stamp,
        Top_Medal_Idle
    }

    public bool isInitialized = false;

	// Use this for initialization
	void Start () {
        StartCoroutine(PlayAllMedalAnimations());
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    private IEnumerator PlayAllMedalAnimations() {
        if (ServerInteractionScript.CurrentGameSession.Result.levelTop100) {
            yield return StartCoroutine(PlayAnimation(medalSprites[2]));
        }

        if (ServerInteractionScript.CurrentGameSession.Result.levelTop1) {
            yield return StartCoroutine(PlayAnimation(medalSprites[1]));
        }

        if (ServerInteractionScript.CurrentGameSession.Result.cityTop1) {
            yield return StartCoroutine(PlayAnimation(medalSprites[0]));
        }
        isInitialized = true;
    }

    private IEnumerator PlayAnimation(Sprite sprite) {
        medalImage.sprite = sprite;
        animator.Play(MedalAnimations.Top_Medal_Stamp.ToString());
        SoundManagerScript.CreateSound(SoundEffect.topPlayer);
        // The added 0.1 seconds keeps the next stamp from starting before this one visibly ends.
        float waitTime = AnimationUtils.GetAnimationTime(animator, MedalAnimations.Top_Medal_Stamp.ToString()) + 0.1f;
        yield return new WaitForSeconds(waitTime);
    }
    
}
