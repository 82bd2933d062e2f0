/*
 * Button hook that unsubscribes itself on its first click and switches off the training controller
 * on TrainingCanvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrainingOFF : MonoBehaviour
{
    private bool use = false;

    public Button button;

    // Start is called before the first frame update
    void Start()
    {
        // Replaces any Inspector value with the Button on this object.
        button = GetComponent<Button>();
        button.onClick.AddListener(OFF);
    }

    public void OFF()
    {
        if (use)
        {
            return;
        }

        button.onClick.RemoveListener(OFF);

        TrainingController tc = GameObject.Find("TrainingCanvas").GetComponent<TrainingController>();

        tc.OFF(false);
    }
}
