/*
 * Clicking a city object during training unblocks game control and removes this component, so it
 * acts only once.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrainingActivateObject : MonoBehaviour {

    private void OnMouseDown()
    {
        if(gameObject.GetComponent<CityScript>() != null)
        {
            GameManagersScript.BlockControl = false;
            Destroy(GetComponent<TrainingActivateObject>());
        }
    }
}
