/*
 * Drives a smiley face's Animator from the current user's energy, which counts as Happy when above
 * zero and Sad otherwise. Start subscribes to the life-value event, plays the matching idle clip
 * and records the energy. Each event plays a transition clip chosen from the old and new state,
 * but only when the energy has changed. A click replays the current state's surprise clip and a
 * click sound. Clips are played by enum member name, so Animator state names must match those
 * names.
 */
using UnityEngine;

public class SmileAnimController : MonoBehaviour
{
    //Declare your enum of animations;

    public enum SmileAnimations
    {
        idle_smile, 
        idle_sad,
        sad_surprise_smile,
        smile_surprise_sad,
        sad_surprise_sad,
        smile_surprise_smile,
    }

    enum SmileState
    {
        Happy,
        Sad
    }

    int oldLifeVal;
    Animator animator;
    [SerializeField] SmileState currentState;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

	void Start () 
    {
        EventManager.onLifeValueChange.Subscribe(OnLifeValChange);
        SetIdle();
        // Recorded after SetIdle, so the first event compares against the starting energy.
        oldLifeVal = ServerInteractionScript.CurrentUser.Energy;
    }

    void Update () 
    {
	
	}

    void SetIdle()
    {
        if(ServerInteractionScript.CurrentUser.Energy > 0)  
        {
            PlayAnimation(SmileAnimations.idle_smile);
            currentState = SmileState.Happy;
        }
        else 
        {
            PlayAnimation(SmileAnimations.idle_sad);
            currentState = SmileState.Sad;
        }
    }

    void OnLifeValChange()
    {
        // Example: energy going from 3 to 0 while Happy plays smile_surprise_sad and sets Sad.
        if(oldLifeVal != ServerInteractionScript.CurrentUser.Energy)
        {
            SmileState newState;

            if(ServerInteractionScript.CurrentUser.Energy > 0)    
            {
                newState = SmileState.Happy;
                if(newState == currentState)
                {
                    PlayAnimation(SmileAnimations.smile_surprise_smile);
                }
                else 
                {
                    PlayAnimation(SmileAnimations.sad_surprise_smile);
                }
            }
            else 
            {
                newState = SmileState.Sad;
                if(newState == currentState)
                {
                    PlayAnimation(SmileAnimations.sad_surprise_sad);
                }
                else 
                {
                    PlayAnimation(SmileAnimations.smile_surprise_sad);
                }
            }

            currentState = newState;
        }
        oldLifeVal = ServerInteractionScript.CurrentUser.Energy;
    }

    public void OnClick()
    {
        if(currentState == SmileState.Happy)
        {
            PlayAnimation(SmileAnimations.smile_surprise_smile);
        }
        else 
        {
           PlayAnimation(SmileAnimations.sad_surprise_sad);
        }

        SoundManagerScript.CreateSound(SoundEffect.Click_2);
    }

    public void PlayAnimation (SmileAnimations animationState)
    {
        //Play your desired SmileAnimation;
        animator.Play(animationState.ToString());
    }
    void OnDestroy()
    {
        // Removes the handler so the event stops calling into a destroyed object.
        EventManager.onLifeValueChange.UnSubscribe(OnLifeValChange);
    }
}
