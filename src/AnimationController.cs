/*
 * Plays Animator states named after AnimationList values, either at once or after a delay through
 * a coroutine, and keeps the current status and speed for callers to read. Start caches the
 * Animator that the play and speed methods use.
 */
using UnityEngine;
using System.Collections;
public class AnimationController : MonoBehaviour
{
    [SerializeField]
    private AnimationList status;
    public AnimationList defaultIdle;
    private Animator animator;
    private float speed = 1;
    void Start()
    {
        animator = GetComponent<Animator>();
    }
    public void ChangeStatus(AnimationList value)
    {
        status = value;
        AnimationPlay();
    }
    public void ChangeStatusAfterTime(AnimationList value, float ping) {
        StartCoroutine(IEChangeStatus(value, ping));
	}
    IEnumerator IEChangeStatus(AnimationList value, float ping) {
        // ping is the delay in seconds before ChangeStatus runs.
        yield return new WaitForSeconds(ping);
        ChangeStatus(value);
    }
    public void ChangeAnimationSpeed(float speed)
    {
        this.speed = speed;
        animator.speed = speed;
    }
    void AnimationPlay() {
        try
        {
            // The enum value's name is used as the state name; any exception here is logged rather
            // than thrown.
            animator.Play(status.ToString());
        }
        catch
        {
            DgLog.Log("Error! У объекта <" + gameObject.name + "> нету анимации " + status.ToString() + "!");
        }
    }
    public AnimationList GetStatus()
    {
        return status;
    }
    public float GetSpeed()
    {
        return speed;
    }
    public void SetIdie() {
        // Goes through ChangeStatus, so defaultIdle is also played.
        ChangeStatus(defaultIdle);
    }
}
