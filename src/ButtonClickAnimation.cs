/*
 * Click handler that switches the sender's AnimationController to press and plays the click sound.
 */
using UnityEngine;

public class ButtonClickAnimation : MonoBehaviour
{
    public void PressButtonAnimation(GameObject sender)
    {
        sender.GetComponent<AnimationController>().ChangeStatus(AnimationList.press);
        SoundManagerScript.CreateSound(SoundEffect.Click_1);
    }
}
