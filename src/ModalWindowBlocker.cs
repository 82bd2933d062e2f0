using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hides or shows all of a dialog's direct children together, for example while loading.
/// </summary>
public class ModalWindowBlocker : MonoBehaviour {

    private List<GameObject> elements = new List<GameObject>();

	// Use this for initialization
	void Awake () {
        // Only direct children that exist at Awake are collected; any added later are not toggled.
        foreach (Transform t in transform) {
            elements.Add(t.gameObject);
        }
	}

    public void SetChildRenderer(bool flag) {
        foreach (GameObject go in elements) {
            go.SetActive(flag);
        }
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
