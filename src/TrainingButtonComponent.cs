/*
 * When the tutorial is on, a button with a nonzero index jumps the training controller to that
 * story and plays it.
 */
using UnityEngine;

public class TrainingButtonComponent : MonoBehaviour
{
    public int index;

    public void Activate()
    {
        if (GameManagersScript.EnableTutorial && index != 0)
        {
            GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().currentStory = index;
            GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().PlayStory(-1);
        }
    }
}
