/*
 * Shows a video on the main camera and reveals the exit button after waitForExit seconds. It
 * destroys itself once the clip's length has passed or the button is pressed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoPlayerController : MonoBehaviour
{
    GameObject buttonExit;
    [SerializeField]
    float waitForExit = 5f;

	void Start ()
    {
        GetComponent<Canvas>().worldCamera = Camera.main;
        transform.Find("VideoPlayer").GetComponent<VideoPlayer>().targetCamera = Camera.main;
        buttonExit = transform.Find("VideoPlayer/ButtonExit").gameObject;
        buttonExit.SetActive(false);
        StartCoroutine(ViewButtonExit());
        // A clip must be assigned. With a 3-second clip and the default 5-second wait, the object
        // is gone before the button appears.
        StartCoroutine(VideoEnd(transform.Find("VideoPlayer").gameObject.GetComponent<VideoPlayer>().clip.length));
    }

    public void ButtonExitPress()
    {
        Destroy(gameObject);
    }

    IEnumerator ViewButtonExit()
    {
        yield return new WaitForSeconds(waitForExit);
        buttonExit.SetActive(true);
    }

    IEnumerator VideoEnd(double time)
    {
        yield return new WaitForSeconds((float)time);
        ButtonExitPress();
    }
}
