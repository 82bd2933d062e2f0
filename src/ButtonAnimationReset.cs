using UnityEngine;

/// <summary>
/// Resets the button animator whenever the object is re-enabled.
/// </summary>
public class ButtonAnimationReset : MonoBehaviour
{
    void OnEnable()
    {
        // Without this a button hidden mid-press would reappear in its pressed pose.
        GetComponent<Animator>().Play("idle");
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
