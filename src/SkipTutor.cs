/*
 * With tutorials on, starts one SaveTutorialProgress coroutine for each incomplete stage among the
 * first five, so up to five can run at once.
 */
using UnityEngine;

public class SkipTutor : MonoBehaviour
{
    public void SlipTutor()
    {
        if (GameManagersScript.EnableTutorial)
        {
            for (int i = 0; i < 5; i++)
            {
                if (!GameManagersScript.TutorialComplete[i])
                {
                    StartCoroutine(ServerInteractionScript.SaveTutorialProgress());
                }
            }
        }
    }
}
