/*
 * Drives a star gauge by scrubbing a paused "StarsAnim" clip to a fraction of its length that
 * follows the current step count. Awake subscribes UpdatePointerPosition to the step event, and
 * OnDestroy removes it. Init, and later Restart, read the starting step count and split the range
 * above the level's MinSteps into star bands. GetPointerValue maps the step into one of three
 * equal thirds of the clip, one per band.
 */
using UnityEngine;
using UnityEngine.Events;

public class StarsPanelScript : MonoBehaviour
{
    public Animation anim;
    public AnimationClip animState;

    public float value = 0f;
    private string animStateName = "StarsAnim";

    private MouseInputController mic;

    private int maxSteps;

    private float stepsDiapason;

    /// <summary>
    /// Share of the clip given to each band; the three bands together reach 0.99 of the clip.
    /// </summary>
    private float startAnimationProcentDiapason = 0.33f;
    
    private int stars3diapason;
    private int stars2diapason;
    private int stars1diapason;

    public void Awake()
    {
        mic = FindObjectOfType<MouseInputController>();
        anim = GetComponent<Animation>();
        EventManager.onStep.Subscribe(UpdatePointerPosition);
    }

    private void Start()
    {
        anim.Play(animStateName);
        // Speed 0 keeps the clip frozen, so only the time set in code moves the gauge.
        anim[animStateName].speed = 0f;
    }

    public void Init()
    {
        animState = anim.GetClip(animStateName);
        // animState is read here and in UpdatePointerPosition, so Init must run before the first
        // step event.
        anim[animStateName].time = value * animState.length;
        maxSteps = mic.stepstart;

        SetStarsDiapasons();
    }

    private void Update()
    {
    }

    private void SetStarsDiapasons()
    {
        if (GameManagersScript.EnableTutorial && ServerInteractionScript.CurrentLevel.Type == LevelType.SWITCH)
        {
            // In the tutorial on a SWITCH level, the step limit is fixed at 25 instead of
            // stepstart.
            maxSteps = 25;
        }

        stepsDiapason = maxSteps - ServerInteractionScript.CurrentLevel.MinSteps;

        // Example: maxSteps 30 and MinSteps 12 give a range of 18, so stars3diapason is 3 and
        // stars2diapason is 6.
        stars3diapason = Mathf.RoundToInt(stepsDiapason * 0.16666667f);
        stars2diapason = Mathf.RoundToInt(stepsDiapason * 0.33333334f);
    }

    private void UpdatePointerPosition()
    {
        value = GetPointerValue();
        anim[animStateName].time = value * animState.length;
    }

    private float GetPointerValue()
    {
        float result;
        
        // With the numbers above, step 15 gives 0.33, step 18 gives 0.33 + 0.33·3/6 = 0.495 and
        // step 30 gives 0.99.
        if (mic.step <= ServerInteractionScript.CurrentLevel.MinSteps + stars3diapason)
        {
            result = startAnimationProcentDiapason * ((float)mic.step / (ServerInteractionScript.CurrentLevel.MinSteps + stars3diapason));
        }
        else if (mic.step <= ServerInteractionScript.CurrentLevel.MinSteps + stars3diapason + stars2diapason)
        {
            result = startAnimationProcentDiapason + startAnimationProcentDiapason * (((float)mic.step - ServerInteractionScript.CurrentLevel.MinSteps - stars3diapason) / stars2diapason);
        }
        else
        {
            result = startAnimationProcentDiapason + startAnimationProcentDiapason + startAnimationProcentDiapason * (((float)mic.step - ServerInteractionScript.CurrentLevel.MinSteps - stars2diapason - stars3diapason) / (maxSteps - ServerInteractionScript.CurrentLevel.MinSteps - stars2diapason - stars3diapason));
        }
        
        return result;
    }

    public void Restart()
    {
        // Re-reads stepstart, so a change to it since Init is picked up before the pointer moves.
        maxSteps = mic.stepstart;
        
        SetStarsDiapasons();
        UpdatePointerPosition();
    }
    
    private void OnDestroy()
    {
        EventManager.onStep.UnSubscribe(UpdatePointerPosition);
    }
}
