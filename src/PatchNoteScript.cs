/*
 * Shows the patch notes once per app version in an info modal on the canvas tagged MainUICanvas.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Show patch notes for release version
/// </summary>
public class PatchNoteScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
        if (!GameManagersScript.EnableTutorial && GameManagersScript.Settings.lastSeenPatchNote != Application.version)
        {
            // The version is recorded and the settings update event raised before the modal opens.
            // During the tutorial nothing is recorded, so the notes still appear on a later run.
            GameManagersScript.Settings.lastSeenPatchNote = Application.version;
            EventManager.onSettingsUpdate.Call();

            var param = new Dictionary<ModalWindowsParameters, object>();
            param.Add(ModalWindowsParameters.Message, PatchNoteText.PatchNoteTextString);
            param.Add(ModalWindowsParameters.Header, string.Format("{0}: {1}", GameManagersScript.Localization.info_PatchNoteHeader, Application.version));
            ModalWindowsManager.CreateModalWindow(ModalWindowsType.InfoModal, GameObject.FindGameObjectWithTag("MainUICanvas").transform, param);
        }
	}
	
}
