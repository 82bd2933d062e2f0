/*
 * Shows the running length of the current game session, recomputed every frame from a start time
 * plus a server time offset. It only updates while the current user is in a game, and it plays the
 * clock animation during the last second of each minute.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSessionTimerScript : MonoBehaviour
{
    public Text timerText;
    Animator clock;
    System.DateTime startTime;

    // Use this for initialization
    void Start()
    {
        timerText.GetComponent<Text>();
        clock = GameObject.Find("UICanvas/Timer/Timer/Clock_Base").GetComponent<Animator>();

    }

    // Update is called once per frame
    void Update()
    {
        UpdateTimerText();
    }

    public void SetStartTime(System.DateTime time)
    {
        startTime = time;
    }

    private void UpdateTimerText()
    {
        if (ServerInteractionScript.CurrentUser.InGame)
        {
            // Elapsed time is now minus (start + offset). With a start of 10:00:00, an offset of 5
            // s and a current time of 10:01:10, the result is 65 s.
            System.TimeSpan gameSessionTime = System.DateTime.UtcNow.Subtract(startTime + ServerInteractionScript.TimeOffcet);
            timerText.text = AdaptiveTimerString.GetFormarTimerString(gameSessionTime);
            // Seconds stays at 59 for a whole second, so Play is called on every frame during that
            // second.
            if (gameSessionTime.Seconds == 59)
            {
                //Play animation
                clock.Play("clock");

            }

        }
    }
}
