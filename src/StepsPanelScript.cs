using UnityEngine;

/// <summary>
/// Plays the press animation on this panel; a ButtonClickAnimation must be on the same object.
/// </summary>
public class StepsPanelScript : MonoBehaviour
{
    private ButtonClickAnimation buttonClickAnimation;

    private void Awake()
    {
        buttonClickAnimation = GetComponent<ButtonClickAnimation>();
    }

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void PlayAnimation()
    {
        buttonClickAnimation.PressButtonAnimation(this.gameObject);
    }
}
