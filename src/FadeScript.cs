/*
 * Fades a black sprite in or out by a fixed alpha step each frame, and survives scene loads so a
 * fade can span a scene change. Callers drive it by starting the returned coroutines.
 */
using UnityEngine;
using System.Collections;

public class FadeScript : MonoBehaviour
{
    public SpriteRenderer blackScreen;
    public float fadeSpeed;

    public void Awake()
    {
        DontDestroyOnLoad(this);
    }

    public IEnumerator FadeOn()
    {

        // fadeSpeed must be positive or this loop never ends. With 0.1 the screen goes from clear
        // to opaque in about ten frames, and the last step may push alpha past 1.
        while (blackScreen.color.a < 1)
        {
            blackScreen.color = new Color(blackScreen.color.r, blackScreen.color.g, blackScreen.color.b, blackScreen.color.a + fadeSpeed);
            yield return new WaitForEndOfFrame();
        }
    }

    public IEnumerator FadeOff(bool destroyInTheEnd)
    {
        while (blackScreen.color.a > 0)
        {
            blackScreen.color = new Color(blackScreen.color.r, blackScreen.color.g, blackScreen.color.b, blackScreen.color.a - fadeSpeed);
            yield return new WaitForEndOfFrame();
        }
        // Lets a fade-out that follows a scene load remove the surviving overlay once it is fully
        // transparent.
        if (destroyInTheEnd)
        {
            Destroy(gameObject);
        }
    }
}
