/*
 * Builds and keeps the stacked list of new-city popup entries. LoadNewCitiesPopup waits for the
 * stored list to load, adds its cities to the caller's list, creates one entry per city and saves.
 * Each entry closes itself and calls RemoveCity, which restacks the rest, reveals the next hidden
 * entry and saves again. The saved file holds the cities of the entries in cityPopupObjects, so a
 * city without an entry there is dropped on the next save.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewCityPopup : MonoBehaviour
{
    List<NewCityContainerScript> cityPopupObjects;
    public GameObject newCityPrefab;
    /// <summary>
    /// Vertical spacing between entries. Entry i sits at y = 100 + i * yStep, so the first four are
    /// at 100, 10, -80 and -170.
    /// </summary>
    float yStep = -90f;
    NewOpenCityEntity newOpenCityEntity = new NewOpenCityEntity();

    // Use this for initialization
    void Start ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    //запрос данных и создание меню
    public IEnumerator LoadNewCitiesPopup(List<City> cities)
    {
        //file get method
        yield return StartCoroutine(FileManager.LoadNewOpenCityList());
        newOpenCityEntity.Deserialize(FileManager.textFileBuffer);


        //write to cities
        if (newOpenCityEntity.newOpenCities != null)
        {
            foreach (JsonCityAbstract jsonCityAbstract in newOpenCityEntity.newOpenCities)
            {
                // The caller's list is changed in place, and stored cities are appended after the
                // ones it already held.
                cities.Add(new City(jsonCityAbstract));
            }
        }

        InstantiatePopupCityObject(cities);
        //save
        SaveNewOpenCities();
    }

    public void SaveNewOpenCities()
    {
        // cityPopupObjects is created in InstantiatePopupCityObject, so this must not run before
        // that.
        List<City> citiesToSave = new List<City>();

        foreach (NewCityContainerScript container in cityPopupObjects)
        {
            citiesToSave.Add(container.relatedCity);
        }

        //json
        newOpenCityEntity.LoadCities(citiesToSave.ToArray());
        FileManager.SaveNewOpenCityListFile(newOpenCityEntity);

    }

    public void InstantiatePopupCityObject(List<City> cities)
    {
        cityPopupObjects = new List<NewCityContainerScript>();
        for (int i = 0; i < cities.Count; i++)
        {
            NewCityContainerScript newCity = Instantiate(newCityPrefab, transform).GetComponent<NewCityContainerScript>();
            newCity.transform.localPosition = new Vector2(newCity.transform.localPosition.x, 100 + i * yStep);
            newCity.Init(cities[i]);
            // Every entry starts hidden. Only the first three are shown and animated here, and the
            // rest wait for RemoveCity to move them up.
            newCity.gameObject.SetActive(false);

            cityPopupObjects.Add(newCity);

            if (i < 3 && !cityPopupObjects[i].gameObject.activeInHierarchy)
            {
                cityPopupObjects[i].gameObject.SetActive(true);
                StartCoroutine(cityPopupObjects[i].PlayOpenAnimation());
            }
        }

    }

    public void RemoveCity(City city)
    {
        //removing
        for (int i = 0; i < cityPopupObjects.Count; i++)
        {
            // Matches by abbreviation and removes only the first match. The entry destroys its own
            // object, so nothing is destroyed here.
            if (cityPopupObjects[i].relatedCity.Abbreviation == city.Abbreviation)
            {
                cityPopupObjects.RemoveAt(i);
                break;
            }
        }
        //recalculating
        RecalculateYPositions();
        //savng
        SaveNewOpenCities();
    }

    void RecalculateYPositions()
    {
        for (int i = 0; i < cityPopupObjects.Count; i++)
        {
            //Setting Local Position
            cityPopupObjects[i].transform.localPosition = new Vector2(cityPopupObjects[i].transform.localPosition.x, 100 + i * yStep);

            if (i < 3 && !cityPopupObjects[i].gameObject.activeInHierarchy)
            {
                cityPopupObjects[i].gameObject.SetActive(true);
                StartCoroutine(cityPopupObjects[i].PlayOpenAnimation());
            }
        }
    }

}
