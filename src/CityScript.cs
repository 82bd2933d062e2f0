/*
 * Sets up one city marker from a City entity. It places the object at the entity's coordinates,
 * shows how many stars are still needed, picks one of four marker types from the entity's flags,
 * and instantiates the matching background prefab under itself. For a blue city it also animates a
 * progress fill, and cities within three stars of opening blink.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static WorldMapManager;

/// <summary>
/// Управляет городом на WorldMap
/// </summary>
public class CityScript : MonoBehaviour
{
    public City CityEntity { get; set; }
    public TravelManagerScript travelManager;
    public GameObject[] citiesBack;
    public GameObject starTextContainer;
    public CitiesBackScript cityBack;

    public CityBackType cityType;
    public Text starText;
    public Image indicator;

    /// <summary>
    /// Stars still needed; it is stored only when the user has progress data and is otherwise left
    /// unchanged.
    /// </summary>
    public int currentStartsToShow;

    // Анимация
    Animator animator;
    public Canvas canvas;

    void Start()
    {
        travelManager = FindObjectOfType<TravelManagerScript>();
    }

    void Update()
    {

    }

    public void InitCity(City city)
    {
        CityEntity = city;
        // The canvas is taken from the first child of the first child; CityPlacement sets its
        // sorting order.
        canvas = (transform.GetChild(0).transform.GetChild(0).GetComponent<Canvas>());

        int currentStarsToShow;
        if (ServerInteractionScript.CurrentUser.Progress == null)
        {
            // Without progress data, the full star requirement is shown.
            currentStarsToShow = city.NeedStars;
        }
        else
        {
            this.currentStartsToShow = city.NeedStars - ServerInteractionScript.CurrentUser.Progress.stars.Value;
            currentStarsToShow = this.currentStartsToShow;
        }

        // Three or fewer stars, including zero or a negative surplus, starts the blinking state.
        if (currentStarsToShow <= 3)
        {
            StarsAnimation(true);
        }
        else
        {
            StarsAnimation(false);
        }

        starText.text = currentStarsToShow.ToString();

        // Movable and visited gives Blue, or BlueChecked when all levels are done; not movable
        // gives Red; movable but not visited gives Gray.
        if (CityEntity.CanMove == true && CityEntity.Was == true)
        {
            if (CityEntity.MaxLevelCount == CityEntity.UserLevelCount)
                cityType = CityBackType.BlueChecked;
            else
                cityType = CityBackType.Blue;
        }
        else if (CityEntity.CanMove != true)
        {
            cityType = CityBackType.Red;
        }
        else
        {
            cityType = CityBackType.Gray;
        }

        SetBackground(cityType);

        transform.position = new Vector3(
            CityEntity.Coordinates.x,
            CityEntity.Coordinates.y,
            transform.position.z);

        name = city.Name;
    }

    private void SetBackground(CityBackType cityType)
    {
        GameObject backPrefab;
        // citiesBack must hold the four prefabs in the order Gray, Red, Blue, BlueChecked.
        switch (cityType)
        {
            case CityBackType.Gray:
                starTextContainer.SetActive(false);
                backPrefab = citiesBack[0];
                break;
            case CityBackType.Red:
                // Only red markers show the star count.
                starTextContainer.SetActive(true);
                backPrefab = citiesBack[1];
                break;
            case CityBackType.Blue:
                starTextContainer.SetActive(false);
                backPrefab = citiesBack[2];
                break;
            case CityBackType.BlueChecked:
                starTextContainer.SetActive(false);
                backPrefab = citiesBack[3];
                break;
            default:
                backPrefab = null;
                break;
        }
        // Any enum value outside the four cases leaves backPrefab null, so Instantiate fails.
        cityBack = Instantiate(backPrefab, transform).GetComponent<CitiesBackScript>();

        if (cityType == CityBackType.Blue)
        {
            // The lookup path depends on the blue prefab's instance name and hierarchy.
            indicator = transform.Find("CItyBackBlue(Clone)/IndicatorLabel/Indicator").GetComponent<Image>();
            StartCoroutine(FillAnimation(2f));
        }
    }

    IEnumerator FillAnimation(float duration)
    {
        // Fills to the completed share of levels over about 30 fixed steps per second; the last
        // step reaches all of it.
        var procent = (float)CityEntity.UserLevelCount / (float)CityEntity.MaxLevelCount;
        var length = 30 * duration;
        for (var i = 0; i < length; i++)
        {
            yield return new WaitForFixedUpdate();
            // With a duration of 2 there are 60 steps; at 3 of 4 levels the fill is (i+1)*0.75/60,
            // ending at 0.75.
            indicator.fillAmount = ((i + 1) * procent / length);
        }
    }

    public void StarsAnimation(bool isBlinking)
    {
        // The Animator is fetched on every call, and its states are played by name.
        animator = GetComponent<Animator>();
        if (isBlinking)
        {
            animator.Play("City_Blinking");
        }
        else
        {
            animator.Play("City Idle");
        }
    }
}
