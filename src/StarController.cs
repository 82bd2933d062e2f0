/*
 * Plays a star's pop animation and one of three sounds chosen by index. PlayStarAnimation is a
 * coroutine: it draws the star over its siblings, starts the "star" state, plays the sound, then
 * waits for that clip's length so a yielding caller resumes after it.
 */
using UnityEngine;
using System.Collections;

public class StarController : MonoBehaviour
{
    enum StarsAnimation
    {
        star_idle,
        star,
        star_full
    }

    Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }
    public IEnumerator PlayStarAnimation(int index)
    {
        transform.SetAsLastSibling();
        //BeginAnimation
        animator.Play(StarsAnimation.star.ToString());
        PlaySound(index);
        //Wait for animation to end.
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, StarsAnimation.star.ToString()));

    }

    public void PlaySound(int index)
    {
        // An index other than 0, 1 or 2 plays no sound.
        if (index == 0)
        {
            SoundManagerScript.CreateSound(SoundEffect.star1);
        }
        else if (index == 1)
        {
            SoundManagerScript.CreateSound(SoundEffect.star2);
        }
        else if (index == 2)
        {
            SoundManagerScript.CreateSound(SoundEffect.star3);
        }
    }
}
