/*
 * Sets up a level on the client and keeps it in step with the server. On Start it finds the scene
 * components and configures the input controller and the cell generator from the current level's
 * type and the tutorial flag. If the user is not yet in a game, it waits for the generator's
 * StartGame flag and then opens a server session; otherwise it resumes the timer from the stored
 * session start. Restart requests a new session and, once the response parses, resets every piece
 * through RestartInit. Shared state lives in the static ServerInteractionScript properties
 * CurrentUser, CurrentLevel and CurrentGameSession.
 */
using UnityEngine.EventSystems;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class GameSessionInitiator : MonoBehaviour {
	/// <summary>
	/// Input controller whose step budget, targets and mode flags this class writes during Init,
	/// SelectTypeAndDifficulty and RestartInit.
	/// </summary>
	private MouseInputController mic;
	private CellGeneration      cellGeneration;
	private StarsPanelScript    starsPanel;

	public GameObject background   = null;
	public Text       lowerPanelText;

	public Sprite[] puzzleTypeImages;
	public Image    puzzleImageType;

	/// <summary>
	/// Step budget picked in tutorial mode; it is read only inside Init.
	/// </summary>
	private int tutorialSteps;

	private GameSessionTimerScript timer;
	/// <summary>
	/// Visibility mode switcher, switched on again in RestartInit for the puzzle modes.
	/// </summary>
	private CellVisibleMode CVM;

	private void Start () {
		StartCoroutine (StartInit ());
	}

	/// <summary>
	/// The three lookups must come before Init, because Init ends with starsPanel.Init. Init runs
	/// in both branches, so the board and UI are built whether the session is new or resumed.
	/// </summary>
	public IEnumerator StartInit () {
		CVM  = FindObjectOfType<CellVisibleMode> ();
		timer = FindObjectOfType<GameSessionTimerScript> ();
		starsPanel = FindObjectOfType<StarsPanelScript> ();
		Init();
		if (!ServerInteractionScript.CurrentUser.InGame) {
			cellGeneration = GameObject.Find ("Background").GetComponent<CellGeneration>();
			// WaitUntil checks the predicate once per frame and resumes only after the generator
			// sets StartGame.
			yield return new WaitUntil (() => cellGeneration.StartGame);
			yield return StartCoroutine(IEStartGameSession());
		}
		else {
			timer.SetStartTime (ServerInteractionScript.CurrentGameSession.StartTime);
			starsPanel.Init ();
		}
	}

	/// <summary>
	/// mic.stepstart must be set before mic.StartInit so that the controller starts from the right
	/// budget.
	/// </summary>
	private void Init () {
		lowerPanelText.text = ServerInteractionScript.CurrentLevel.Display;

		background = GameObject.Find ("Background");

		mic = FindObjectOfType<MouseInputController> ();
		if (!GameManagersScript.EnableTutorial) {
			mic.stepstart = ServerInteractionScript.CurrentLevel.MaxSteps;
		}
		else {
			// In the tutorial, SWITCH gets a fixed 25 steps and the other listed types use
			// MaxSteps. A type not listed keeps the current tutorialSteps value, which is 0 unless
			// it was set earlier.
			switch (ServerInteractionScript.CurrentLevel.Type) {
				case LevelType.ROTATE:
					tutorialSteps = ServerInteractionScript.CurrentLevel.MaxSteps;
				break;

				case LevelType.SWITCH:
					tutorialSteps = 25;
				break;

				case LevelType.SLIDE:
					tutorialSteps = ServerInteractionScript.CurrentLevel.MaxSteps;
				break;

				case LevelType.CLASSIC_WITHOUT_ROTATE:
					tutorialSteps = ServerInteractionScript.CurrentLevel.MaxSteps;
				break;

				case LevelType.CLASSIC:
					tutorialSteps = ServerInteractionScript.CurrentLevel.MaxSteps;
				break;
			}
			mic.stepstart = tutorialSteps;
		}
		mic.StartInit ();

		// These start at 0. Only SWITCH and SLIDE overwrite shift, so every other type passes 0 as
		// the third argument, and an unlisted type passes 0 for all three.
		int X     = 0;
		int Y     = 0;
		int shift = 0;
		SelectTypeAndDifficulty (ref X, ref Y, ref shift);

		// Initialization has to follow SelectTypeAndDifficulty, which sets the generator's mode
		// flags first.
		background.GetComponent<CellGeneration>().Initialization (X, Y, shift);
		starsPanel.Init ();
	}

	public void Restart () {
		StartCoroutine (IERestartGameSession ());
	}

	/// <summary>
	/// Deducts ContinueCost from the local HardCoin balance, then raises onUserLoad so that
	/// listeners pick up the changed user.
	/// </summary>
	public void ContinueTuturialGame () {
		mic.Continue ();
		ServerInteractionScript.CurrentUser.HardCoin -= ServerInteractionScript.CurrentLevel.ContinueCost;
		EventManager.onUserLoad.Call ();
	}


	/// <summary>
	/// Rebuilds the board from the state saved at load (loadPos, loadRot, loadRotationInt) without
	/// generating pieces again. It returns at once while the generator has not started, because the
	/// pieces do not exist yet.
	/// </summary>
	public void RestartInit () {
		CellGeneration CGeneration = FindObjectOfType<CellGeneration> ();
		if (CGeneration.StartGame == false)
			return;

		mic.target        = null;
		mic.rTarget       = null;
		mic.sTarget       = null;
		mic.rTarget       = null;
		mic.pTarget       = null;

		mic.step = mic.stepstart;

		CGeneration.CellPanel.transform.position = CGeneration.CellPanelOriginPosition;
		CGeneration.CellPanel.transform.position = new Vector3(CGeneration.CellPanel.transform.position.x, 0.0f, CGeneration.CellPanel.transform.position.z);

		CGeneration.CellPanelList.Clear();

		// Resets the counter so the second loop numbers panel pieces 3, 4, 5 and so on.
		FindObjectOfType<MouseInputController>().lastSortingOrder = 2;
		// Each piece is reactivated and its transform restored. savePosition and rotation in
		// CellOptions are then matched to that restored transform.
		for (int i = 0; i < CGeneration.cellPack.Count; i++) {
			CGeneration.cellPack[i].gameObject.SetActive(true);
			CGeneration.cellPack [i].transform.position      = CGeneration.cellPack [i].GetComponent<CellOptions>().loadPos;
			CGeneration.cellPack [i].transform.localEulerAngles = CGeneration.cellPack [i].GetComponent<CellOptions>().loadRot;
			CGeneration.cellPack [i].GetComponent<CellOptions>().savePosition = CGeneration.cellPack [i].GetComponent<CellOptions>().loadPos;
			CGeneration.cellPack [i].GetComponent<CellOptions>().rotation     = CGeneration.cellPack[i].GetComponent<CellOptions>().loadRotationInt;

			if (ServerInteractionScript.CurrentLevel.Type == LevelType.SWITCH)
				CGeneration.cellPack[i].GetComponent<CellOptions>().blockInput = false;
		}

		// In either puzzle mode, each piece goes back under the panel, loses its friend links and
		// regains input and its collider. The Contains check adds each piece to CellPanelList only
		// once.
		for (int i = 0; i < CGeneration.cellPack.Count; i++) {
			if (mic.bPuzzleMode == true || mic.bPuzzleModeAndRotation == true) {
				if (CGeneration.cellPack [i].transform.parent != CGeneration.CellPanel.transform) {
					CGeneration.cellPack [i].transform.SetParent (CGeneration.CellPanel.transform);
				}

				CGeneration.cellPack [i].GetComponent<CellOptions> ().friendCells.Clear ();
				CGeneration.cellPack [i].GetComponent<CellOptions> ().friendCells = new List<GameObject>();

				CGeneration.cellPack [i].GetComponent<CellOptions> ().syncingFriendsPack.Clear ();

				CGeneration.cellPack [i].GetComponent<CellOptions> ().blockInput  = false;
				CGeneration.cellPack [i].GetComponent<BoxCollider> ().enabled     = true;

				if (CGeneration.CellPanelList.Contains (CGeneration.cellPack [i]) == false) {
					CGeneration.CellPanelList.Add (CGeneration.cellPack [i]);

					// The += increments the controller's shared counter and passes the new value,
					// so the first piece gets sorting order 3.
					CGeneration.cellPack [i].GetComponent<CellOptions>().SetSortingOrder(FindObjectOfType<MouseInputController>().lastSortingOrder += 1);
				}
			}
		}

		// The border list is rebuilt from each piece's IsBorder flag rather than kept.
		CGeneration.CellPanelListBorder.Clear();

		if (mic.bPuzzleMode == true || mic.bPuzzleModeAndRotation == true) {
			for (int i = 0; i < CGeneration.cellPack.Count; i++) {
				if (CGeneration.cellPack [i].GetComponent<CellOptions> ().IsBorder == true) {
					CGeneration.CellPanelListBorder.Add (CGeneration.cellPack [i]);
				}
				// Unparenting first makes localScale the world scale. Setting transform.parent
				// keeps the world transform, so the scale survives reparenting and the position is
				// then set back to loadPos.
				CGeneration.cellPack [i].transform.parent   = null;
				CGeneration.cellPack [i].transform.localScale = new Vector3 (CGeneration.globalCellSizeY, CGeneration.globalCellSizeY, 1.0f);
				CGeneration.cellPack [i].transform.GetComponent<CellOptions>().SetRotation ((int)CGeneration.cellPack [i].GetComponent<CellOptions> ().loadRot.z);

				CGeneration.cellPack [i].transform.parent   = CGeneration.CellPanel.transform;
				CGeneration.cellPack [i].transform.position = CGeneration.cellPack [i].GetComponent<CellOptions>().loadPos;
			}

			CVM.gameObject.SetActive (true);
			CVM.currentMode = true;
			CVM.ChangeMode (true);
		}

		// SLIDE levels hide the blackObject's renderer on restart.
		if (ServerInteractionScript.CurrentLevel.Type == LevelType.SLIDE)
			CGeneration.blackObject.GetComponent<SpriteRenderer>().enabled = false;

		// The tutorial pre-places half the panel pieces, plus 5 more on CLASSIC (never more than
		// the panel holds), at their solved spot with rotation 0 and the collider off. A random
		// index may hit a piece that was already removed, so the count is taken after each removal.
		if (GameManagersScript.EnableTutorial && CGeneration.bPuzzleMode == true) {
			int HelpTutorialCellCount = CGeneration.CellPanelList.Count / 2;
			if (ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC)
				HelpTutorialCellCount = Mathf.Min(HelpTutorialCellCount + 5, CGeneration.CellPanelList.Count);
			for (int i = 0; i < HelpTutorialCellCount; i++) {
				int index = UnityEngine.Random.Range (0, CGeneration.CellPanelList.Count);
				CGeneration.CellPanelList [index].transform.parent   = null;
				CGeneration.CellPanelList [index].transform.position = CGeneration.CellPanelList [index].GetComponent<CellOptions>().StatusOriginPosition;
				CGeneration.CellPanelList [index].GetComponent<CellOptions> ().SetRotation (0);
				CGeneration.CellPanelList [index].GetComponent<BoxCollider> ().enabled = false;
				CGeneration.CellPanelList [index].GetComponent<CellOptions> ().isHelpTutorPuzzle = true;

				// Pre-placed pieces also leave the border list, so only pieces still on the panel
				// stay in it.
				CGeneration.CellPanelListBorder.Remove(CGeneration.CellPanelList [index]);

				CGeneration.CellPanelList.Remove (CGeneration.CellPanelList [index]);
			}

			CellVisibleMode CVM = FindObjectOfType<CellVisibleMode> ();
			if (CVM != null) {
				CVM.ChangeMode (false);
				CVM.ChangeMode (false);
			}
		}

		HideInterface HI = FindObjectOfType<HideInterface> ();
		if (HI != null)
			HI.SetZoomStatus (false);
		
		// After the board is reset: zoom off if a HideInterface exists, camera up, then the
		// controller restarts and the stars panel runs Restart before Init.
		FindObjectOfType<CoreCamera>().MoveCameraUp();

		mic.Restart ();

		starsPanel.Restart ();
		starsPanel.Init ();
	}

	/// <summary>
	/// Each case picks the type icon from puzzleTypeImages, where index 0 to 4 follows the case
	/// order. It sets the controller's mode flags (CLASSIC turns on both puzzle flags) and the
	/// generator's randomisation flags, and reads the grid size from the level's Ratio.
	/// </summary>
	public void SelectTypeAndDifficulty (ref int X, ref int Y, ref int shift) {
		switch (ServerInteractionScript.CurrentLevel.Type) {
			case LevelType.ROTATE:
			puzzleImageType.sprite = puzzleTypeImages[0];
			puzzleImageType.SetNativeSize ();
			mic.bChangeRotationMode   = true;
			mic.bSwitchMode   = false;
			mic.bBlackCellMode = false;
			mic.bPuzzleMode    = false;
			mic.bPuzzleModeAndRotation = false;
			background.GetComponent<CellGeneration>().CellRandomRotation = true;
			background.GetComponent<CellGeneration>().CellRandomBlackPosition = false;
			background.GetComponent<CellGeneration>().bPuzzleMode   = false;
			background.GetComponent<CellGeneration>().NeedRandomSwype = false;
			if (GameManagersScript.EnableTutorial) {
				// A tutorial ROTATE level always uses a 7 by 4 grid, whatever its Ratio says.
				X = 7;
				Y = 4;
			}
			else {
				// The float to int cast truncates, so a ratio component of 6.9 gives 6.
				X = (int)ServerInteractionScript.CurrentLevel.Ratio.Value.x;
				Y = (int)ServerInteractionScript.CurrentLevel.Ratio.Value.y;
			}
			break;

			case LevelType.SWITCH:
			puzzleImageType.sprite = puzzleTypeImages[1];
			puzzleImageType.SetNativeSize ();
			mic.bChangeRotationMode   = false;
			mic.bSwitchMode   = true;
			mic.bBlackCellMode = false;
			mic.bPuzzleMode    = false;
			mic.bPuzzleModeAndRotation = false;
			background.GetComponent<CellGeneration>().CellRandomRotation = false;
			background.GetComponent<CellGeneration>().CellRandomBlackPosition = false;
			background.GetComponent<CellGeneration>().bPuzzleMode   = false;
			background.GetComponent<CellGeneration>().NeedRandomSwype = true;
			X = (int)ServerInteractionScript.CurrentLevel.Ratio.Value.x;
			Y = (int)ServerInteractionScript.CurrentLevel.Ratio.Value.y;

			// For SWITCH and SLIDE, the level's MinSteps becomes the shift argument passed to
			// Initialization.
			shift = ServerInteractionScript.CurrentLevel.MinSteps;

			break;

			case LevelType.SLIDE:
			puzzleImageType.sprite = puzzleTypeImages[2];
			puzzleImageType.SetNativeSize ();
			mic.bChangeRotationMode   = false;
			mic.bSwitchMode   = false;
			mic.bBlackCellMode = true;
			mic.bPuzzleMode    = false;
			mic.bPuzzleModeAndRotation = false;
			background.GetComponent<CellGeneration>().CellRandomRotation = false;
			background.GetComponent<CellGeneration>().CellRandomBlackPosition = true;
			background.GetComponent<CellGeneration>().bPuzzleMode   = false;
			background.GetComponent<CellGeneration>().NeedRandomSwype = true;
			X = (int)ServerInteractionScript.CurrentLevel.Ratio.Value.x;
			Y = (int)ServerInteractionScript.CurrentLevel.Ratio.Value.y;

			shift = ServerInteractionScript.CurrentLevel.MinSteps;
			break;

			case LevelType.CLASSIC_WITHOUT_ROTATE:
			puzzleImageType.sprite = puzzleTypeImages[3];
			puzzleImageType.SetNativeSize ();
			mic.bChangeRotationMode   = false;
			mic.bSwitchMode   = false;
			mic.bBlackCellMode = false;
			mic.bPuzzleMode    = true;
			mic.bPuzzleModeAndRotation = false;
			background.GetComponent<CellGeneration>().CellRandomRotation = false;
			background.GetComponent<CellGeneration>().CellRandomBlackPosition = false;
			background.GetComponent<CellGeneration>().bPuzzleMode   = true;
			background.GetComponent<CellGeneration>().NeedRandomSwype = false;
			X = (int)ServerInteractionScript.CurrentLevel.Ratio.Value.x;
			Y = (int)ServerInteractionScript.CurrentLevel.Ratio.Value.y;
			break;

			case LevelType.CLASSIC:
			puzzleImageType.sprite = puzzleTypeImages[4];
			puzzleImageType.SetNativeSize ();
			mic.bChangeRotationMode   = false;
			mic.bSwitchMode   = false;
			mic.bBlackCellMode = false;
			mic.bPuzzleMode    = true;
			mic.bPuzzleModeAndRotation = true;
			CellGeneration CG = background.GetComponent<CellGeneration>();
			CG.CellRandomRotation = false;
			CG.CellRandomBlackPosition = false;
			CG.bPuzzleMode   = true;
			CG.NeedRandomSwype = false;
			// Only CLASSIC sets NeedRandomRotationPuzzle. The other cases leave that flag as it
			// is.
			CG.NeedRandomRotationPuzzle = true;
			X = (int)ServerInteractionScript.CurrentLevel.Ratio.Value.x;
			Y = (int)ServerInteractionScript.CurrentLevel.Ratio.Value.y;
			break;
		}
	}

	#region Session

	/// <summary>
	/// Waits for the server request to finish, then parses the response. On success it sets the
	/// timer, loads ads, starts background image loading and starts rating loading without waiting
	/// for it. A ServerInteractionException is logged and not rethrown; other exceptions propagate.
	/// </summary>
	private IEnumerator IEStartGameSession () {
		if (!ServerInteractionScript.CurrentUser.InGame) {
			yield return StartCoroutine (ServerInteractionScript.StartGameSession ());
			var actions = new List <UnityAction>();
			// The action handed to the deserializer starts this same request again.
			actions.Add (TryStartGameSession);
			try {
				ServerInteractionScript.DeserializeServerResponse (ServerResponceType.GameSession, GameManagersScript.ExitGame, actions);
				timer.SetStartTime (ServerInteractionScript.CurrentGameSession.StartTime);
				ADManager.LoadBothSafe ();

				FileManager.StartBackgroundImageLoading ();

				StartCoroutine (ServerInteractionScript.LoadRating ());
			}
			catch (ServerInteractionException ex) {
				DgLog.Log ("[Game initiator] Error in StartGameSession: " + ex.Message);
			}
		}
		else {
			DgLog.LogWarning ("User is in the game already");
		}
	}

	/// <summary>
	/// Begins a new start attempt as a separate coroutine.
	/// </summary>
	private void TryStartGameSession () {
		StartCoroutine(IEStartGameSession());
	}

	/// <summary>
	/// Works like IEStartGameSession but skips the InGame check. RestartInit runs only after the
	/// response parses, and Restart is handed over as the action.
	/// </summary>
	private IEnumerator IERestartGameSession () {
		yield return StartCoroutine(ServerInteractionScript.StartGameSession());
		var actions = new List <UnityAction>();
		actions.Add(Restart);
		try {
			ServerInteractionScript.DeserializeServerResponse(ServerResponceType.GameSession, GameManagersScript.ExitGame, actions);
			timer.SetStartTime (ServerInteractionScript.CurrentGameSession.StartTime);
			ADManager.LoadBothSafe ();

			RestartInit();
		}
		catch (ServerInteractionException ex) {
			DgLog.Log ("[Game initiator] Error in IERestartGameSession (IEStartGameSession): " + ex.Message);
		}
	}

	private IEnumerator IESaveGameSession () {
		// Sends the current step count and position data. The lambda given to SaveGame starts this
		// save coroutine again.
		yield return StartCoroutine (ServerInteractionScript.SaveGame (mic.step, mic.currentPositionData, GameManagersScript.ExitGame, () => StartCoroutine (IESaveGameSession ())));
		// The response is parsed only when the request reported no error.
		if (!ServerInteractionScript.IsError) {
			var actions = new List <UnityAction> ();
			actions.Add (SaveGameSession);
			try {
				ServerInteractionScript.DeserializeServerResponse (ServerResponceType.GameSession, GameManagersScript.ExitGame, actions);
			}
			catch (ServerInteractionException ex) {
				DgLog.Log ("[Game initiator] Error in IESaveGameSession: " + ex.Message);
			}
			catch (Exception ex) {
				DgLog.Log ("[Game initiator]  Error in IESaveGameSession: " + ex.Message);
				// For unexpected exceptions, onError also receives the actions list, so its
				// handler gets SaveGameSession.
				EventManager.onError.Call (0, ex.Message, GameManagersScript.ExitGame, actions);
			}
		}
	}

	/// <summary>
	/// Public entry point; the save runs as a coroutine on this component.
	/// </summary>
	public void SaveGameSession () {
		StartCoroutine (IESaveGameSession ());
	}

	#endregion
}
