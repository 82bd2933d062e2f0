/*
 * Controls the album scene. On Start it ends the tutorial if the player is outside the tutorial
 * city, and it shows any share modal that was queued. AskLeavingAlbum shows a yes/no modal, and
 * its yes action loads the world map. LoadPuzzLandLevel checks the user's energy before it stores
 * the chosen level and loads the game level scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

public class AlbumManagerScript : MonoBehaviour
{
    public AlbumManagerScript()
    { }


	private void Start()
	{
        // The tutorial counts as finished once the current city differs from the tutorial city.
        // Every block flag is then cleared so all controls work again, and the server is notified
        // in a coroutine.
        if (GameManagersScript.EnableTutorial && ServerInteractionScript.CurrentCity.Abbreviation != GameManagersScript.PuzzlandTutorCityAbbr)
        {
            DgLog.Log("Tutorial END!");
            GameManagersScript.EnableTutorial = false;
            GameManagersScript.BlockCameraControl = false;
            GameManagersScript.BlockControl = false;
            GameManagersScript.BlockWorldTap = false;
            GameManagersScript.BlockAlbumControl = false;
            GameManagersScript.BlockButtonMap = false;
            GameManagersScript.BlockButtonMenu = false;
            GameManagersScript.FirstWinModal = false;
            GameManagersScript.BlockBuyTickets = false;
            GameManagersScript.BlockBuyTransport = false;
            StartCoroutine( ServerInteractionScript.TutorialComplete() );
        }

        if ( GameManagersScript.isShareModalToShow )
        {
            // The flag is reset before the modal is created, so each queued share request opens
            // the modal only once.
            GameManagersScript.isShareModalToShow = false;
            var parameters = new Dictionary<ModalWindowsParameters, object>();
              parameters.Add( ModalWindowsParameters.ShareModalType, GameManagersScript.shareModalType );
              ModalWindowsManager.CreateModalWindow( ModalWindowsType.ShareModal, GameObject.FindGameObjectWithTag( "ModalCanvas" ).transform, parameters );
        }
    }

    private void Update()
	{}

	public void AskLeavingAlbum()
	{
		// When the map button is blocked, no confirmation appears, but the tutorial masks below
		// are still removed.
		if ( !GameManagersScript.BlockButtonMap )
        {
            // The modal's yes button runs LoadWorldMapScene.
            UnityAction action = new UnityAction( LoadWorldMapScene );
            Dictionary< ModalWindowsParameters, object > modalParameters = new Dictionary< ModalWindowsParameters, object >();
            modalParameters.Add( ModalWindowsParameters.Message, GameManagersScript.Localization.exitModal_leaveAlbum );
            modalParameters.Add( ModalWindowsParameters.TryButtonText, GameManagersScript.Localization.commonModal_yes );
            modalParameters.Add( ModalWindowsParameters.TryAction, action );
            modalParameters.Add( ModalWindowsParameters.TryButtonColor, ButtonColorType.Blue );
            modalParameters.Add( ModalWindowsParameters.CloseButtonColor, ButtonColorType.Yellow );
            modalParameters.Add( ModalWindowsParameters.CloseButtonText, GameManagersScript.Localization.commonModal_no);
            modalParameters.Add( ModalWindowsParameters.Header, GameManagersScript.Localization.exitModal_header );
            ModalWindowsManager.CreateModalWindow( ModalWindowsType.InfoModal, GameObject.FindGameObjectWithTag( "MainUICanvas" ).transform, modalParameters );
        }

        if (GameManagersScript.EnableTutorial)
        {
            // This runs whether or not the confirmation modal was shown.
            TrainingController controller = FindObjectOfType<TrainingController>();
            controller.DeleteAllMask(true);
        }
    }

    public void LoadWorldMapScene()
    {
        StartCoroutine( SceneManagerScript.LoadScene( Scenes.WorldMap ) );
    }

    public IEnumerator LoadPuzzLandLevel(int id, Level level)
    {
        // Only an energy of exactly zero shows the tired modal, and then no level is stored and no
        // scene is loaded.
        if ( ServerInteractionScript.CurrentUser.Energy == 0 )
        {
            ModalWindowsManager.CreateModalWindow( ModalWindowsType.TiredModal, GameObject.FindGameObjectWithTag( "MainUICanvas" ).transform, null );
        }
        else
        {
            // The level is stored in the shared static before the scene load begins.
            ServerInteractionScript.CurrentLevel = level;

            yield return StartCoroutine( SceneManagerScript.LoadScene( Scenes.GameLevel ) );
        }
    }
}
