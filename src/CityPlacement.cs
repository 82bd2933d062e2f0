/*
 * Builds one city object per entry in ServerInteractionScript.AllCities, keeps them in citiesList,
 * and records their City entities in GameManagersScript.oldCitiesInfo in server order. After
 * spawning, it gives the camera the first city's scale as the default size for distance scaling
 * and orders cities by height, so lower ones draw on top. ReloadCities destroys and rebuilds the
 * whole set the same way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class CityPlacement : MonoBehaviour
{
    private NewCityPopup newCityPopup;

    public GameObject cityPrefab;

    public List<CityScript> citiesList = new List<CityScript>();
    public List<City> newOpenCity = new List<City>();

    private void Awake()
    {
        newCityPopup = FindObjectOfType<NewCityPopup>();
    }

    void Start()
    {
        PlaceCityPositions();
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void PlaceCityPositions()
    {
        for (var i = 0; i < ServerInteractionScript.AllCities.Length; i++)
        {
            var newCity = Instantiate(cityPrefab);
            newCity.GetComponent<CityScript>().InitCity(ServerInteractionScript.AllCities[i]);
            citiesList.Add(newCity.GetComponent<CityScript>());
        }

        // In both branches the new-cities popup starts with an empty list; the branches differ
        // only in whether oldCitiesInfo is cleared or created.
        if (GameManagersScript.oldCitiesInfo != null)
        {
            DgLog.Log($"<color=red>[Popup]</color> oldCitiesInfo init");
            StartCoroutine(newCityPopup.LoadNewCitiesPopup(new List<City>()));
            GameManagersScript.oldCitiesInfo.Clear();
        }
        else
        {
            DgLog.Log($"<color=red>[Popup]</color> oldCitiesInfo create");
            StartCoroutine(newCityPopup.LoadNewCitiesPopup(new List<City>()));
            GameManagersScript.oldCitiesInfo = new List<City>();
        }

        // Filled before sorting, so the entries follow AllCities order.
        for (var i = 0; i < ServerInteractionScript.AllCities.Length; i++)
        {
            GameManagersScript.oldCitiesInfo.Add(citiesList[i].CityEntity);
        }

        if (citiesList.Count > 0)
        {
            // Read once from the first spawned city, so every city shares that scale as its
            // unscaled size.
            FindObjectOfType<CameraController>().cityDefaultScale = citiesList[0].transform.localScale;
        }

        SortCitiesAndSetSubling();
    }

    public void ReloadCities()
    {
        newOpenCity.Clear();

        // видалити старі міста
        for (var i = 0; i < citiesList.Count; i++)
        {
            // Destroy takes effect after the current frame's update, so the old objects still
            // exist while the new ones are spawned.
            Destroy(citiesList[i].gameObject);
        }

        // Спавн нових міст
        citiesList.Clear();
        GameManagersScript.oldCitiesInfo.Clear();
        for (var i = 0; i < ServerInteractionScript.AllCities.Length; i++)
        {
            var newCity = Instantiate(cityPrefab);
            newCity.GetComponent<CityScript>().InitCity(ServerInteractionScript.AllCities[i]);
            citiesList.Add(newCity.GetComponent<CityScript>());
            GameManagersScript.oldCitiesInfo.Add(citiesList[i].CityEntity);
        }

        SortCitiesAndSetSubling();
    }

    /// <summary>
    /// Сортирует города и устанавливает сортинг
    /// </summary>
    private void SortCitiesAndSetSubling()
    {
        SortCityList(citiesList);

        for (int i = 0; i < citiesList.Count; i++)
        {
            citiesList[i].transform.SetAsLastSibling();
            // Cities sit 3 sorting values apart; because the sort puts the highest Y first, the
            // lowest city gets the largest value and draws in front. For example, three cities get
            // 0, 3 and 6.
            citiesList[i].canvas.sortingOrder = (i * 3);
            citiesList[i].cityBack.SetSortingLayer(i * 3);
        }
    }


    public CityScript FindCityObject(City cityToFind)
    {
        foreach (var city in citiesList)
        {
            // Matches by Abbreviation only; the first match wins, and null means no city matched.
            if (city.CityEntity.Abbreviation == cityToFind.Abbreviation)
            {
                return city;
            }
        }

        return null;
    }

    /// <summary>
    /// Сортирует указанный список городов по высоте(Y)
    /// </summary>
    private void SortCityList(List<CityScript> listToSort)
    {
        // Bubble sort, descending by Y: any pair whose lower index sits lower on the map is
        // swapped.
        for (int i = 0; i < listToSort.Count; i++)
        {
            for (int j = 0; j < listToSort.Count - i - 1; j++)
            {
                if (listToSort[j].transform.position.y < listToSort[j + 1].transform.position.y)
                {
                    var tempCity = listToSort[j];
                    listToSort[j] = listToSort[j + 1];
                    listToSort[j + 1] = tempCity;
                }
            }
        }
    }

    private List<City> GetNewCitiesList()
    {
        var newCityList = new List<City>();
        for (var i = 0; i < citiesList.Count; i++)
        {
            // A city counts as new when the user's stars meet its requirement and the entry at the
            // same index in oldCitiesInfo still had stars left to show.
            if (citiesList[i].CityEntity.NeedStars - ServerInteractionScript.CurrentUser.Progress.stars.Value <= 0 &&
                GameManagersScript.oldCitiesInfo[i].CurrentStartsToShow > 0)
            {
                newCityList.Add(citiesList[i].CityEntity);
            }
        }

        return newCityList;
    }
}
