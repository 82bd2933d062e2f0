/*
 * Handles side-menu buttons: opening the settings popup under this object's root transform,
 * loading the album or world map scene as coroutines on this component, or raising the
 * lose-game-session event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class UISideMenuController : MonoBehaviour
{
    public GameObject            settingsModalWindowPrefab;
    public bool                  blockBackgroundActivity = false;

    // Use this for initialization
    void Start ()
    {

	}
	
	// Update is called once per frame
	void Update ()
    {
	}


    public void CreateSettingsModalWindow()
    {
        // This is set when the settings open; nothing here clears it.
        blockBackgroundActivity = true;
        Instantiate(settingsModalWindowPrefab, transform.root);
    }

    public void LoadAlbum()
    {
        StartCoroutine(SceneManagerScript.LoadScene(Scenes.Album));
    }

    public void LoseGameSessionAndLoadAlbum()
    {
        EventManager.onLoseGameSession.Call();
    }

    public void LoadWorldMap()
    {
        StartCoroutine(SceneManagerScript.LoadScene(Scenes.WorldMap));
    }

}
