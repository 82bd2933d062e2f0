/*
 * Drives one entry of the new-city popup list. Init binds a City and shows its name, and
 * PlayOpenAnimation plays the open clip before it allows closing. The close coroutine plays the
 * close clip and, when the tutorial is off, points the camera at the city's coordinates and makes
 * the city blink. It then has NewCityPopup drop the entry before it destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewCityContainerScript : MonoBehaviour
{
    public CameraController gameCamera;
    public CityPlacement cityPlacement;
    public Text cityName;
    public City relatedCity;
    public Animator animator;

    /// <summary>
    /// True only from the end of the open animation until closing starts, so clicks outside that
    /// window are ignored.
    /// </summary>
    public bool isInitiated = false;

    void Awake()
    {
        gameCamera = FindObjectOfType<CameraController>();
        cityPlacement = FindObjectOfType<CityPlacement>();
    }

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    void OnEnable()
    {

    }

    public void Init(City city)
    {
        relatedCity = city;
        cityName.text = city.Name;
    }

    public IEnumerator PlayOpenAnimation()
    {
        DgLog.Log("<color=red>[Popup]</color> NewCityContainerScript anim play");
        animator.Play("Modal Popup");
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Popup"));
        isInitiated = true;
    }

    public void ClosePopupContainer()
    {
        if(isInitiated)
            StartCoroutine(PopupCityClick());
    }

    //click behavior
    IEnumerator PopupCityClick()
    {
        // Cleared first so that a second click during the close animation starts no second
        // coroutine.
        isInitiated = false;

        animator.Play("Modal Close");
        if (!GameManagersScript.EnableTutorial)
        {
            gameCamera.SetCameraOnPoint(new Vector2(relatedCity.Coordinates.x, relatedCity.Coordinates.y), 3.7f);
            CityScript cityObject = cityPlacement.FindCityObject(relatedCity);
            if (cityObject != null)
            {
                cityObject.cityBack.StartCoroutine(cityObject.cityBack.PlayBlinkAnimationForWhile(5));
            }
        }

        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Close"));
        FindObjectOfType<NewCityPopup>().RemoveCity(relatedCity);
        Destroy(gameObject);
    }
}
