/*
 * Drives the album's lower panel: it shows the current city's name on start and loads the world
 * map scene when the planet is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class LowelAlbumPanelScript : MonoBehaviour {

    public Text cityNameText;

	// Use this for initialization
	void Start () {
        UpdateCityNameText(ServerInteractionScript.CurrentCity.Name);
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void PlanetClick()
    {
        StartCoroutine(SceneManagerScript.LoadScene(Scenes.WorldMap));
    }

    public void HelpClick()
    {
    }

    public void UpdateCityNameText(string text)
    {
        cityNameText.text = text;
    }
}
