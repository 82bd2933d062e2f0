/*
 * Stores one GameObject reference, set by SetContent and cleared by DropContent.
 */
using UnityEngine;

public class InvisibleCellOptions : MonoBehaviour {
	public GameObject content;

	public void SetContent (GameObject obj) {
		content = obj;
	}

	public void DropContent () {
		content = null;
	}

}
