/*
 * Counts down a hint timer once StartTimer activates it, showing the whole seconds left. At zero
 * it plays the "active" animation, and after one second it rearms the timer to timeToHelp.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HelpButtonController : MonoBehaviour
{
    private Animator animator;
    private Text text;
    public float timeToHelp = 10;
    public float timer = 0;
    public bool active = false;

    // Use this for initialization
    void Start()
    {
        animator = GetComponent<Animator>();
        text = transform.GetChild(0).transform.GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        // Once timer reaches zero, the countdown stops here, so "active" plays once per cycle
        // until IERestart or RestartTimer refills it.
        if (active && timer > 0)
        {
            timer -= Time.deltaTime;
            // The cast truncates the value, so 9.7 seconds left displays as "Timer 9".
            text.text = "Timer " + (int)timer;
            if (timer <= 0)
            {
                animator.Play("active");
                StartCoroutine(IERestart());
            }
        }
    }

    public void RestartTimer()
    {
        // Refills the timer without setting active, so it has no effect until StartTimer has run.
        timer = timeToHelp;
    }

    public void StartTimer()
    {
        active = true;
        timer = timeToHelp;
    }

    private IEnumerator IERestart()
    {
        yield return new WaitForSeconds(1);
        // Skips the reset if the timer was already refilled during the one-second wait.
        if (timer <= 0)
            RestartTimer();
    }
}
