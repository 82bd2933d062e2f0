/*
 * Plays a looping 90-frame planet sprite sequence on an Image, starting at a frame offset. Start
 * loads all frames once, then IEChange swaps the sprite every ping seconds while active is true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlanetAnimationController : MonoBehaviour {
  public List<Sprite> collection;

  private Image planetImage;

  public int firstClip;

  private bool active;

	public int speed = 1;
	public float ping = 0.03f;
    // Use this for initialization
    void Start()
    {

         planetImage = GetComponent<Image>();
         collection = new List<Sprite>();
        for (int i = 1; i <= 90; i++)
        {
            // The resource name is 00 plus (i + firstClip) % 91 in two digits. For example,
            // firstClip 10 gives 0011 up to 0090, followed by 0000 up to 0009.
            var sprite = Resources.Load<Sprite>(string.Format("Images/Planet/00{0:00}", (i + firstClip) % 91));
            collection.Add(sprite);
        }

        active = true;
         StartCoroutine(IEChange(0));
    }

    IEnumerator IEChange(int count)
    {
		yield return new WaitForSeconds(ping);
	    if (active)
	    {
		    planetImage.sprite = collection[count];

		    count += speed;
		    // Wraps to 0 instead of taking a remainder: with speed 4, a count of 88 becomes 92 and
		    // is then reset to 0.
		    if (count >= 90)
		    {
			    count = 0;
		    }
	    }

	    // Each tick starts a new coroutine, so the chain keeps running while paused and resumes on
	    // the same frame.
	    StartCoroutine(IEChange(count));

    }

    public void StopAnimation()
    {
        active = false;
    }

    public void PlayAnimation()
    {
        active = true;
    }
}
