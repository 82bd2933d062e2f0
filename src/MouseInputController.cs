/*
 * Turns mouse and single-touch input into moves on a picture-puzzle board, and keeps the step
 * budget and the win and loss state. Each frame Update checks the global gates (no modal window,
 * game started, not ended, steps left) and runs the handler for each enabled mode: tap to rotate,
 * swap with a neighbour, slide into the black cell, or drag jigsaw pieces between a side panel and
 * the board. The handlers share the raycast result, the firstHit slots and the grabbed-object
 * fields. They lock cells through CellOptions.blockInput and their colliders while IEMove
 * coroutines animate them, then call ChangeStep and CheckGameOwer. The shuffle routines end in
 * PingStart, which sets CG.StartGame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Public fields are visible to the inspector and to other scripts. The private ones carry gesture
/// state from one frame to the next, because a press, the drag after it and the release arrive in
/// separate Update calls.
/// </summary>
public class MouseInputController : MonoBehaviour
{
    /// <summary>
    /// Direction of the first drag on a piece held in the side panel. SelectPuzzleOrPanel only
    /// returns left, down, up or none. The switch in UsePuzzleMode treats left as pulling the piece
    /// out of the panel, and down or up as scrolling the panel.
    /// </summary>
    private enum SelectRotation { left, right, down, up, none }
    /// <summary>
    /// Shared raycast result. The drag branches overwrite it every frame, so at release
    /// UsePuzzleMode still finds the last dragged point in it and saves that as previousClick
    /// before it casts again.
    /// </summary>
    public RaycastHit hit;

    /// <summary>
    /// Each mode keeps its own grabbed object: target for the swap modes, rTarget for rotation,
    /// sTarget for the black-cell slide and pTarget for the jigsaw. pTarget can also be
    /// CG.CellPanel itself while the panel is scrolled. In the jigsaw, slide and switch handlers a
    /// non-null value means a gesture is running, and a new press is ignored until it ends.
    /// </summary>
    public GameObject target;
    public GameObject rTarget;
    public GameObject sTarget;
    public GameObject pTarget;
    public GameObject LowerPanel;
    /// <summary>
    /// In puzzle mode isMove means the pointer is scrolling the side panel, and movingCell means a
    /// piece is being carried. With pTarget set and both false, a panel piece is held but its drag
    /// direction is still undecided. UseSwitchMode reuses isMove as its own "cell lifted" flag.
    /// </summary>
    public bool isMove;
    public bool movingCell;
    /// <summary>
    /// Height the side panel should reach this frame while it is scrolled. It comes from the
    /// pointer's vertical travel and is then clamped, so that the panel's top never drops below the
    /// background's top edge and its bottom never rises above the bottom edge.
    /// </summary>
    private float panelTargetY;
    /// <summary>
    /// Scroll direction of the panel: true while the pointer moves up, false while it moves down.
    /// The inertia block at the end of UsePuzzleMode keeps following it after release.
    /// </summary>
    private bool slipRotation;
    /// <summary>
    /// Panel scroll speed in world units per frame. During a scroll it holds the last frame's
    /// vertical pointer travel, or 0 when the panel has three or fewer pieces. After release the
    /// panel keeps moving by this amount and it loses 0.1 each frame. So 0.35 moves the panel 0.35,
    /// 0.25, 0.15 and 0.05, then turns negative and stops.
    /// </summary>
    public float slip;
    /// <summary>
    /// Side panel found by name in StartInit. Its x is the anchor stored in firstHit[4] for scroll
    /// tracking, and OriginPositionCP keeps its starting position.
    /// </summary>
    private GameObject CellPanel;
    private Vector3 OriginPositionCP;

    /// <summary>
    /// Empty slot of the black-cell mode. Update fills it from CG.blackObject the first time that
    /// mode runs with it unset.
    /// </summary>
    public GameObject blackCell;
    /// <summary>
    /// Only element 0 is read. It is the layer filter of every OverlapSphere used for neighbour and
    /// stacking queries.
    /// </summary>
    public LayerMask[] layerMask;
    public GameObject Background;
    public CellGeneration CG;
    /// <summary>
    /// Side of the grabbed cell where the black cell lies, as returned by
    /// IdentifyBlackCellPosition: "x+", "x-", "y+", "y-", or the string "null" when the black cell
    /// is not next to it. UseSwype's drag code moves the cell only along that axis.
    /// </summary>
    private string rotationStr;

    private float range;
    private float minX;
    private float maxX;
    private float minY;
    private float maxY;

    private float X;
    private float Y;

    /// <summary>
    /// Becomes true once the pointer leaves a 0.2-unit dead zone around the press point. Until then
    /// a carried piece does not follow the pointer, so a small tap does not nudge it.
    /// </summary>
    private bool magnitMove;

    /// <summary>
    /// Moves used so far, measured against the budget stepstart. Input stops, and the loss check
    /// starts, on the frame step equals stepstart.
    /// </summary>
    public int step;
    public bool isWin;
    public bool isDefeat;

    /// <summary>
    /// Cell that took part in the last shuffle swap. BlackSwapFast, IESwap and RandomSwap skip it,
    /// so the next swap does not undo the one before.
    /// </summary>
    public GameObject previousObject;
    /// <summary>
    /// lineActive marks that the pick-up work for the carried piece (transparency, sound, size
    /// capture, unparenting) has already run. It is reset at the end of PutPuzzle.
    /// </summary>
    private bool lineBlock;
    private bool lineActive;

    private GameObject TextScore;
    private Text scoreComponentText;

    /// <summary>
    /// Distances from pTarget's centre to the right, left, top and bottom of its group's bounding
    /// box, each padded by half a cell. They keep the whole group inside the background. Example:
    /// cell width 2, the piece at x 0 and a friend at x 2 give limitRangeMaxX 3 and limitRangeMinX
    /// 1.
    /// </summary>
    public float limitRangeMaxX;
    public float limitRangeMinX;
    public float limitRangeMaxY;
    public float limitRangeMinY;

    /// <summary>
    /// Start fills TrainingCanvas and TC from the same object, so both refer to the
    /// TrainingController on "TrainingCanvas".
    /// </summary>
    private TrainingController TrainingCanvas;
    private TrainingController TC;

    /// <summary>
    /// changeSize turns on the scale animation while a piece is carried. firstChangeSize lets the
    /// piece grow back to originSize over the panel only after it has shrunk once or when it came
    /// from the board.
    /// </summary>
    private bool changeSize;
    private bool firstChangeSize;

    private CellVisibleMode CVM;

    /// <summary>
    /// Set while the one-second wait before Lose is running, so Update does not start a second
    /// wait.
    /// </summary>
    private bool bWaitForlose;

    /// <summary>
    /// True while a NewSwitch exchange is animating. IEMove clears it when a move arrives.
    /// swypeTarget is the neighbour in that exchange; Start sets it to a fresh empty GameObject,
    /// not null.
    /// </summary>
    private bool swypeisMove;
    private GameObject swypeTarget;
    private float slideDeltaTap;

    /// <summary>
    /// Set after the first swap attempt of a press, so keeping the pointer on the same cell does
    /// not try again. It is cleared on release or on multi-touch, and set again by IEMove when an
    /// animation ends.
    /// </summary>
    public bool blockMultySwype;

    /// <summary>
    /// Shared anchors, by slot: 0 is the switch or rotation press point; 1 the switch grab offset;
    /// 2 the slide press point; 3 the jigsaw press point, the slide grab offset or the switch press
    /// point, depending on mode; 4 the panel scroll anchor; 5 the jigsaw press point for the dead
    /// zone and tap test; 6 pTarget's position at press.
    /// </summary>
    private Vector3[] firstHit = new Vector3[7];

    private CoreCamera coreCamera;
    private StepsPanelScript stepsPanelScript;
    /// <summary>
    /// Becomes true once a carried piece has moved more than 0.1 from the press point. This rules
    /// out the tap-to-rotate in PutPuzzle.
    /// </summary>
    private bool currentCellMoved;
    /// <summary>
    /// Set by CheckColliderZ when it gives a piece near its solved place sorting order 1. The next
    /// sorting-order bump on release is then skipped once, and the flag is cleared.
    /// </summary>
    private bool blockChangeSortingOrder;

    /// <summary>
    /// Update reads the first four flags every frame. More than one can be true, and the enabled
    /// handlers run in the order rotation, switch, black cell, puzzle. bPuzzleModeAndRotation runs
    /// no handler of its own; it changes puzzle behaviour in PutPuzzle, ChangeStep, CheckGameOwer
    /// and PingStart.
    /// </summary>
    public bool bChangeRotationMode;
    public bool bSwitchMode;
    public bool bBlackCellMode;
    public bool bPuzzleMode;
    public bool bPuzzleModeAndRotation;

    /// <summary>
    /// Sorting order given to a carried piece and its friends, so they draw above every resting
    /// piece.
    /// </summary>
    private const int MAX_SORTING_ORDER = 30000;

    /// <summary>
    /// Offset from the press point to the piece's centre. It is added back to the pointer while
    /// carrying, so the piece keeps its grab point instead of jumping to centre on the cursor.
    /// </summary>
    private Vector3 clickOnPuzzle = new Vector3();

    /// <summary>
    /// Step budget. Continue raises it by the level's ContinueSteps.
    /// </summary>
    public int stepstart = 300;

    /// <summary>
    /// Counter raised on each drop, so the latest dropped piece draws above earlier ones.
    /// </summary>
    public int lastSortingOrder = 1;

    /// <summary>
    /// While true, UsePuzzleMode ignores all input, including the panel inertia.
    /// </summary>
    public bool blockPuzzle;

    /// <summary>
    /// Tutorial gates. TutorialPuzzleActive requires the next drop to land exactly on the piece's
    /// solved place. TutorialBlockPuzzle becomes true once it does. TutorialBlockPuzzleController
    /// stops panel pieces from switching to panel scrolling.
    /// </summary>
    public bool TutorialPuzzleActive;
    public bool TutorialBlockPuzzleController;
    public bool TutorialBlockPuzzle;

    /// <summary>
    /// Grid-snapped drop position that PutPuzzle computes from the clamped drop point.
    /// </summary>
    private Vector3 resultPosition = new Vector3();

    public string currentPositionData = "some;data;to;save;";

    private bool soundUp;

    /// <summary>
    /// originSize is the scale a carried piece grows back to over the panel, and the scale
    /// RemovePositionPTarget restores. originPosition and originRotation are captured at pick-up.
    /// </summary>
    private Vector3 originSize = new Vector3();
    private Vector3 originPosition = new Vector3();
    private Vector3 originRotation = new Vector3();

    /// <summary>
    /// Name of the direction of the last neighbour swap, written by SwitchFindTarget.
    /// </summary>
    private string swypeRotation = "null";

    /// <summary>
    /// With the tutorial on, this stays false until the first downward swap. Until then
    /// SwitchFindTarget refuses swaps in the other three directions.
    /// </summary>
    private bool TutorialBlockFirstSwitch;

    /// <summary>
    /// Set when the first tutorial swap turns the training hint off. NewSwitch or
    /// SwypeRealizationUp then clears target, so the player has to press again.
    /// </summary>
    private bool dropTargetforSwypeTutor;

    /// <summary>
    /// Index of the next pair in Tutorialindex1 and Tutorialindex2 for TutorialIEFastSwap. It is
    /// not reset here, so the scripted sequence runs once per instance.
    /// </summary>
    private int Tutorialindex;

    /// <summary>
    /// True until the first tutorial swap has turned the training hint off.
    /// </summary>
    private bool BlockNewSwitchTutorial = true;

    /// <summary>
    /// Filled by SaveGame.
    /// </summary>
    private List<Vector3> currentCellPositions = new List<Vector3>();

    private bool waitTutorHelpMove;

    /// <summary>
    /// Runs before Start, so the step counter animation is cached before the first Update.
    /// </summary>
    private void Awake()
    {
        stepsPanelScript = FindObjectOfType<StepsPanelScript>();
    }

    /// <summary>
    /// Appends the current world position of every cell in CG.cellPack. The list is not cleared
    /// here, so each call adds another full set.
    /// </summary>
    public void SaveGame()
    {
        for(int i = 0; i < CG.cellPack.Count; i++)
        {
            currentCellPositions.Add(CG.cellPack[i].transform.position);
        }
    }

    /// <summary>
    /// Restores the step count from the running session when the user is already in a game, and
    /// starts at zero otherwise. It also caches the side panel; UsePuzzleMode reads CellPanel, so
    /// this has to run before any puzzle input.
    /// </summary>
    public void StartInit()
    {
        step = ServerInteractionScript.CurrentUser.InGame
            ? ServerInteractionScript.CurrentGameSession.Steps : 0;
        CellPanel = GameObject.Find("CellPanel");
        OriginPositionCP = CellPanel.transform.position;
    }

    /// <summary>
    /// Copies the loaded image's texture into the board generator. A failure is only logged, and
    /// the coroutine ends after one frame.
    /// </summary>
    IEnumerator SetGameMode(int id)
    {
        try
        {
            Background.GetComponent<CellGeneration>().sourceTex = GameManagersScript.image.texture;
        }
        catch
        {
            DgLog.Log("Ошибка загрузки картинки!");
        }
        yield return null;
    }

    /// <summary>
    /// Looks up scene objects by name and by type. If a lookup throws, the lines after it in the
    /// try block do not run and the error is only logged. The later fields then stay unset, and the
    /// Update handlers depend on them.
    /// </summary>
    void Start()
    {
        try
        {
            coreCamera = FindObjectOfType<CoreCamera>();

            TC = GameObject.Find("TrainingCanvas").GetComponent<TrainingController>();

            TextScore = GameObject.Find("UICanvas/Steps/StepsText");
            scoreComponentText = TextScore.GetComponent<Text>();

            Background = GameObject.Find("Background");
            TrainingCanvas = GameObject.Find("TrainingCanvas").GetComponent<TrainingController>();

            swypeTarget = new GameObject();

            CG = Background.GetComponent<CellGeneration>();
            LowerPanel = GameObject.Find("UICanvas/LowerPanel");

            CVM = FindObjectOfType<CellVisibleMode>();

            // The training canvas is switched off 0.1 seconds after start, through
            // StartTutorialOFF.
            StartCoroutine(StartTutorialOFF());
        }
        catch
        {
            DgLog.Log("Error!");
        }
    }

    IEnumerator StartTutorialOFF()
    {
        yield return new WaitForSeconds(0.1f);
        TrainingCanvas.OFF(false);
    }

    /// <summary>
    /// Sets the flag that stops input in Update, then raises the win event for listeners outside
    /// this class.
    /// </summary>
    public void Win()
    {
        isWin = true;
        EventManager.onWinGameSession.Call();
    }

    /// <summary>
    /// Sets the flag that stops input and the loss check in Update, then raises the loss event.
    /// </summary>
    public void Lose()
    {
        isDefeat = true;
        EventManager.onLoseGameSession.Call();
    }

    /// <summary>
    /// Lets play go on after a loss by clearing isDefeat and raising the budget. step is left as it
    /// is, so the count shown is exactly the added steps. Example: budget 300 used up and
    /// ContinueSteps 20 give stepstart 320 with step 300, so 20 remain.
    /// </summary>
    public void Continue()
    {
        isDefeat = false;
        stepstart += ServerInteractionScript.CurrentLevel.ContinueSteps;
    }

    /// <summary>
    /// Clears both end flags and sets step to the session's stored Steps, not to zero.
    /// </summary>
    public void Restart()
    {
        isWin = false;
        isDefeat = false;
        step = ServerInteractionScript.CurrentGameSession.Steps;
    }

    /// <summary>
    /// Runs the mode handlers only with fewer than two touches, and only when no modal window,
    /// training block or end state applies and steps remain. Two or more touches cancel a switch
    /// grab and send a sliding cell back. Then, every frame, it refreshes the step counter and
    /// starts the delayed loss check on the frame the budget runs out.
    /// </summary>
    void Update()
    {
        if (Input.touchCount < 2)
        {
            // Because of step != stepstart, input stops on the frame the last step is used, before
            // Lose fires.
            if (!ModalWindowsManager.isModalWindowActive && !TC.BloackMIC && CG != null && CG.StartGame && !isWin && !isDefeat && step != stepstart)
            {
                if (bChangeRotationMode)
                {
                    UseChangeRotationMode();
                }

                if (bSwitchMode)
                {
                    UseNewSwitch();
                }

                if (bBlackCellMode)
                {
                    if (blackCell == null)
                    {
                        blackCell = CG.blackObject;
                    }
                    UseSwype();
                }

                if (bPuzzleMode)
                {
                    UsePuzzleMode();
                }
            }
        }
        else
        {
            // A second finger ends a switch grab. In black-cell mode, the cell being slid is sent
            // back to its saved place.
            if (target != null)
            {
                blockMultySwype = false;
                target = null;
            }
            if (sTarget != null)
            {
                // The cell is locked with its collider off while IEMove animates it back at speed
                // 15. IEMove unlocks it on arrival.
                sTarget.GetComponent<CellOptions>().blockInput = true;
                sTarget.GetComponent<BoxCollider>().enabled = false;
                StartCoroutine(IEMove(sTarget, sTarget.GetComponent<CellOptions>().savePosition, 15));
                sTarget = null;
            }
        }
        // oldStep is a static on GameManagersScript. Comparing against it plays the counter
        // animation on any frame in which step changed, whichever handler changed it.
        if (GameManagersScript.oldStep - step != 0)
        {
            stepsPanelScript.PlayAnimation();
        }
        GameManagersScript.oldStep = step;
        // Shows the steps remaining, or 0 once step has gone past the budget.
        if (step <= stepstart)
        {
            int stepsLeft = stepstart - step;
            // stepsLeft cannot be negative in this branch, so the clamp leaves it unchanged.
            scoreComponentText.text = string.Format("{0}", Mathf.Clamp(stepsLeft, 0, stepsLeft));
        }
        else
        {
            scoreComponentText.text = string.Format("0");
        }
        // On the frame the budget is exactly used, CheckGameOwer runs first, so a winning last
        // move counts. IEWaitForLose then declares the loss after one second unless isWin was set
        // in the meantime.
        if (!isDefeat && !isWin && !bWaitForlose && step == stepstart)
        {
            bWaitForlose = true;
            CheckGameOwer();
            StartCoroutine(IEWaitForLose(1f));

        }

    }

	/// <summary>
	/// During the delay, a move animation that is still running can finish and call CheckGameOwer,
	/// which may set isWin before the check below.
	/// </summary>
	IEnumerator IEWaitForLose(float ping)
	{
		yield return new WaitForSeconds(ping);
		if (!isWin)
		{
			Lose ();
		}
		bWaitForlose = false;
	}

    /// <summary>
    /// Handles the jigsaw mode. A press picks a board piece, a panel piece or the panel itself.
    /// Holding carries the piece or scrolls the panel, and release passes the piece to PutPuzzle. A
    /// panel piece is not carried at once: its first drag direction decides between pulling it out
    /// and scrolling. The last block gives the panel inertia after a scroll ends.
    /// </summary>
    void UsePuzzleMode()
    {
        if (CG.pauseMove)
        {
            return;
        }

        if(blockPuzzle)
        {
            return;
        }

        // A press starts a gesture only when nothing is held and CG.fallCount is 0.
        if (Input.GetMouseButtonDown(0) && pTarget == null && CG.fallCount == 0)
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                if (Input.touchCount > 1)
                {
                    return;
                }

                // A board piece whose right edge reaches past the panel's left edge can overlap
                // the panel. If the press point itself lies over the panel, the press scrolls the
                // panel instead of picking up the piece. This needs more than three pieces in the
                // panel and no active training.
                if (hit.transform.gameObject.GetComponent<CellOptions>() != null && !CG.CellPanelList.Contains(hit.transform.gameObject))
                {
                    if (hit.transform.position.x + hit.transform.localScale.x / 2f > CG.CellPanel.transform.position.x - CG.CellPanel.transform.localScale.x / 2f &&
                        CG.CellPanelList.Count > 3 &&
                        !TC.isActive)
                    {
                        if (hit.point.x > CG.CellPanel.transform.position.x - CG.CellPanel.transform.localScale.x / 2f)
                        {
                            isMove = true;
                            movingCell = false;
                            pTarget = CG.CellPanel;
                            firstHit[4] = new Vector3(CellPanel.transform.position.x, hit.point.y, 0f);
                            panelTargetY = CellPanel.transform.position.y;
                            slip = 0f;
                            return;
                        }
                    }
                }

                CellOptions cellOptions = hit.transform.gameObject.GetComponent<CellOptions>();
                bool cellClicked = false;

                if(cellOptions != null)
                {
                    // A piece counts as clicked only from its own side: a board piece when the
                    // press is left of the panel's left edge, a panel piece when it is right of
                    // it. Any other press can fall through to the panel-scroll check further down.
                    if(hit.point.x < CG.CellPanel.transform.position.x - CG.CellPanel.transform.localScale.x / 2f && !CG.CellPanelList.Contains(hit.transform.gameObject) ||
                    (hit.point.x > CG.CellPanel.transform.position.x - CG.CellPanel.transform.localScale.x / 2f && CG.CellPanelList.Contains(hit.transform.gameObject)))
                    {
                        cellClicked = true;
                        // Blocked pieces are not picked up. A piece already in its solved place
                        // (GetStatus true) clears pTarget again and ends the press.
                        if(!cellOptions.blockInput && !cellOptions.blockCurrentCell)
                        {
                            pTarget = hit.transform.gameObject;
                            if (cellOptions.GetStatus())
                            {
                                pTarget = null;
                                return;
                            }
                            // ChangeStep compares the drop position with lastPosition, and refunds
                            // the step when the piece lands where it was.
                            cellOptions.lastPosition = pTarget.transform.position;
                            
                            cellOptions.SetSortingOrder(MAX_SORTING_ORDER);
                            limitRangeMaxX = limitRangeMinX = CG.CellSizeX / 2f;
                            limitRangeMaxY = limitRangeMinY = CG.CellSizeY / 2f;
                            // Friend cells are parented to the piece so they move with it, and
                            // their extreme positions give the group's bounding box for the clamp
                            // ranges. A lone piece keeps half a cell on each side.
                            if (cellOptions.friendCells.Count > 0)
                            {
                                float minFriendX, maxFriendX, minFriendY, maxFriendY;
                                minFriendX = maxFriendX = pTarget.transform.position.x;
                                minFriendY = maxFriendY = pTarget.transform.position.y;
                                for (int i = 0; i < cellOptions.friendCells.Count; i++)
                                {
                                    cellOptions.friendCells[i].GetComponent<CellOptions>().SetSortingOrder(MAX_SORTING_ORDER);
                                    cellOptions.friendCells[i].transform.parent = pTarget.transform;
                                    float x = cellOptions.friendCells[i].transform.position.x, y = cellOptions.friendCells[i].transform.position.y;
                                    if (x < minFriendX) { minFriendX = x; }
                                    if (x > maxFriendX) { maxFriendX = x; }
                                    if (y < minFriendY) { minFriendY = y; }
                                    if (y > maxFriendY) { maxFriendY = y; }
                                }
                                limitRangeMaxX = maxFriendX - pTarget.transform.position.x + CG.CellSizeX / 2;
                                limitRangeMinX = pTarget.transform.position.x - minFriendX + CG.CellSizeX / 2;
                                limitRangeMaxY = maxFriendY - pTarget.transform.position.y + CG.CellSizeY / 2;
                                limitRangeMinY = pTarget.transform.position.y - minFriendY + CG.CellSizeY / 2;
                            }
                            slip = 0f;
                            // firstHit[3] feeds the direction test for panel pieces, [5] the dead
                            // zone and tap test, [4] the scroll anchor, and [6] the return height
                            // used by RemovePositionPTarget.
                            firstHit[3] = new Vector3(hit.point.x, hit.point.y, 0f);
                            firstHit[4] = new Vector3(CellPanel.transform.position.x, hit.point.y, 0f);

                            firstHit[5] = new Vector3(hit.point.x, hit.point.y, 0f);
                            firstHit[6] = pTarget.transform.position;
                            clickOnPuzzle = pTarget.transform.position - hit.point;
                            panelTargetY = CellPanel.transform.position.y;
                            // A panel piece starts undecided and records its world scale for a
                            // return to the panel. A board piece is carried at once.
                            if (CG.CellPanelList.Contains(pTarget))
                            {
                                cellOptions.lastPosition = pTarget.transform.position;
                                originSize = pTarget.transform.lossyScale;
                            }
                            else
                            {
                                movingCell = true;
                            }
                            
                            ShadowControll(pTarget, true);
                        }
                    }
                }

                // A press on the panel body rather than on a piece scrolls the panel, when the
                // panel holds more than three pieces.
                if (!cellClicked &&
                     hit.transform.gameObject == CellPanel &&
                     CG.CellPanelList.Count > 3 &&
                     !TC.isActive)
                {
                    if (hit.point.x > CG.CellPanel.transform.position.x - CG.CellPanel.transform.localScale.x / 2f)
                    {
                        isMove = true;
                        movingCell = false;
                        pTarget = CG.CellPanel;
                        firstHit[4] = new Vector3(CellPanel.transform.position.x, hit.point.y, 0f);
                        panelTargetY = CellPanel.transform.position.y;
                        slip = 0f;
                    }
                }
            }
        }
        // Release. previousClick keeps the last pointer position of the hold, which PutPuzzle
        // compares with the press point to tell a tap from a drag. The piece's own position is
        // then passed as the drop point.
        if (Input.GetMouseButtonUp(0) && pTarget != null)
        {
            Vector3 previousClick = hit.point;
            Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit);
            hit.point = pTarget.transform.position;
            PutPuzzle(pTarget, hit.point, previousClick);

            hit.point = pTarget.transform.position;
            // Each drop takes the next sorting order, so the latest piece lies above earlier ones.
            // The exception is when CheckColliderZ has already given a piece near its solved place
            // order 1.
            if (pTarget.GetComponent<CellOptions>() != null && !blockChangeSortingOrder)
            {
                pTarget.GetComponent<CellOptions>().SetSortingOrder(lastSortingOrder += 1);
            }
            else
            {
                blockChangeSortingOrder = false;
            }

            // A solved piece and its friends go back to order 1, below the pieces still in play.
            if (pTarget.GetComponent<CellOptions>() != null && pTarget.GetComponent<CellOptions>().GetStatus())
            {
                pTarget.GetComponent<CellOptions>().SetSortingOrder(1);
                if (pTarget.GetComponent<CellOptions>().friendCells.Count > 0)
                {
                    for (int i = 0; i < pTarget.GetComponent<CellOptions>().friendCells.Count; i++)
                    {
                        pTarget.GetComponent<CellOptions>().friendCells[i].GetComponent<CellOptions>().SetSortingOrder(1);
                    }
                }
            }

            pTarget = null;
            currentCellMoved = false;

            // While CVM is active and its currentMode is false, the panel view toggle stays
            // visible only if the panel holds both border and inner pieces. If either kind is
            // missing, the toggle is hidden.
            if (CG.CellPanelList.Count != 0 && CVM.gameObject.activeSelf && !CVM.currentMode)
            {
                bool hasInnerPiece = false;
                bool hasBorderPiece = false;
                for (int i = 0; i < CG.CellPanelList.Count; i++)
                {
                    if (CG.CellPanelList[i].GetComponent<CellOptions>().IsBorder == false)
                    {
                        hasInnerPiece = true;
                    }
                    else if (CG.CellPanelList[i].GetComponent<CellOptions>().IsBorder == true)
                    {
                        hasBorderPiece = true;
                    }
                }
                if (hasInnerPiece == false || hasBorderPiece == false)
                {
                    CVM.gameObject.SetActive(false);
                }
            }
        }
        else if (Input.GetMouseButton(0) && pTarget != null)
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                Vector3 positionMouse = new Vector3(hit.point.x, hit.point.y, -1f);

                if(movingCell)
                {
                    positionMouse = new Vector3(hit.point.x + clickOnPuzzle.x, hit.point.y + clickOnPuzzle.y, -1f);
                }

                // For an undecided panel piece, the angle is the direction from the press point to
                // the pointer, from 0 to 360 degrees: 0 or 360 is right, 90 up, 180 left, 270
                // down. Example: a pointer straight left of the press gives vector (1,0), Atan2 0,
                // plus 180 = 180. Once more than 0.15 away, SelectPuzzleOrPanel reads that as
                // left.
                if (!isMove && !movingCell)
                {
                    float minDistance = 0.15f;
                    Vector3 vector = firstHit[3] - positionMouse;
                    float rotationAngle = Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;
                    rotationAngle += 180f;
                    SelectRotation rotation = SelectPuzzleOrPanel(positionMouse, minDistance, rotationAngle);
                    switch (rotation)
                    {
                        case (SelectRotation.left):
                            // Pulling left takes the piece out of the panel. Its collider is
                            // turned off, so the raycasts during the carry hit what lies under it.
                            pTarget.GetComponent<BoxCollider>().enabled = false;
                            movingCell = true;
                            isMove = false;
                            break;
                        case (SelectRotation.right):
                            break;
                        case (SelectRotation.down):
                            // Up or down becomes panel scrolling, unless the tutorial forbids it
                            // or the panel has three or fewer pieces. In those cases the piece
                            // stays undecided.
                            if (!TutorialBlockPuzzleController)
                            {
                                if (CG.CellPanelList.Count > 3)
                                {
                                    movingCell = false;
                                    isMove = true;
                                }
                            }
                            break;
                        case (SelectRotation.up):
                            if (!TutorialBlockPuzzleController)
                            {
                                if (CG.CellPanelList.Count > 3)
                                {
                                    movingCell = false;
                                    isMove = true;
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                // First frame of a carry, so the pick-up work runs once. A board piece takes
                // loadLossyScale as the size to return to, and a panel piece its current world
                // scale. Unparenting detaches the piece from the panel. blockCurrentCell stops it
                // being picked up again until RemoveBlockCurrent clears it after the drop.
                if (!lineActive && movingCell)
                {
                    lineActive = true;
                    lineBlock = false;
                    Background.GetComponent<LineController>().TransparencyMode(true);
                    SoundManagerScript.CreateSound(SoundEffect.PuzzleClassicUp);
                    soundUp = true;

                    if (movingCell)
                    {
                        positionMouse = new Vector3(hit.point.x + clickOnPuzzle.x, hit.point.y + clickOnPuzzle.y, -1f);
                    }

                    changeSize = true;

                    originSize = pTarget.transform.lossyScale;
                    if (!CG.CellPanelList.Contains(pTarget))
                    {
                        originSize = pTarget.GetComponent<CellOptions>().loadLossyScale;
                        firstChangeSize = true;
                    }

                    pTarget.transform.parent = null;
                    pTarget.transform.position = positionMouse;

                    originPosition = pTarget.GetComponent<CellOptions>().savePosition;
                    originRotation = pTarget.transform.localEulerAngles;

                    pTarget.GetComponent<CellOptions>().blockCurrentCell = true;
                }

                // Scrolling. slipDistance is the vertical pointer travel since the last frame,
                // because firstHit[4] is reset to the current pointer height at the end of each
                // step.
                if (isMove && CG.CellPanelList.Count > 0)
                {
                    float slipDistance = Vector3.Distance(new Vector3(firstHit[4].x, positionMouse.y, firstHit[4].z), firstHit[4]);
                    if (CG.CellPanelList.Count > 3)
                    {
                        slip = slipDistance;
                    }
                    else
                    {
                        slip = 0f;
                    }
                    if (positionMouse.y > firstHit[4].y)
                    {
                        panelTargetY = CellPanel.transform.position.y + slipDistance;
                        slipRotation = true;
                    }
                    else if (positionMouse.y < firstHit[4].y)
                    {
                        panelTargetY = CellPanel.transform.position.y - slipDistance;
                        slipRotation = false;
                    }
                    firstHit[4] = new Vector3(CellPanel.transform.position.x, positionMouse.y, 0f);
                    if (CellPanel.transform.position.y != panelTargetY)
                    {
                        // resultOffset is half the panel's length: the number of pieces times the
                        // cell height, plus the gaps between them, halved. Example: 5 pieces,
                        // height 1, gap 0.2 give (5 + 0.8) / 2 = 2.9. When moving down, the top
                        // must stay above the background's top edge; otherwise the panel is set
                        // with its top at half the background's height. Moving up mirrors this for
                        // the bottom.
                        float resultOffset = (CG.CellPanelList.Count * CG.globalCellSizeY + (CG.CellPanelList.Count - 1) * CG.distancebetween) / 2f;
                        if (!slipRotation)
                        {
                            if (panelTargetY + resultOffset > Background.transform.position.y + Background.transform.localScale.y / 2f)
                            {
                                CellPanel.transform.position = new Vector3(CellPanel.transform.position.x, panelTargetY, 0f);
                            }
                            else
                            {
                                panelTargetY = -(CG.CellPanelList.Count * CG.globalCellSizeY + (CG.CellPanelList.Count - 1) * CG.distancebetween) / 2f + Background.transform.localScale.y / 2f;
                                CellPanel.transform.position = new Vector3(CellPanel.transform.position.x, panelTargetY, 0f);
                            }
                        }
                        else if (slipRotation)
                        {
                            if (panelTargetY - resultOffset < Background.transform.position.y - Background.transform.localScale.y / 2f)
                            {
                                CellPanel.transform.position = new Vector3(CellPanel.transform.position.x, panelTargetY, 0f);
                            }
                            else
                            {
                                panelTargetY = (CG.CellPanelList.Count * CG.globalCellSizeY + (CG.CellPanelList.Count - 1) * CG.distancebetween) / 2f - Background.transform.localScale.y / 2f;
                                CellPanel.transform.position = new Vector3(CellPanel.transform.position.x, panelTargetY, 0f);
                            }
                        }
                    }
                }

                // Carrying a piece.
                if (movingCell && !isMove)
                {
                    // Once the piece has moved more than 0.1, currentCellMoved rules out the
                    // tap-to-rotate in PutPuzzle.
                    if (!currentCellMoved && Vector2.Distance(hit.point, firstHit[3]) > 0.1f)
                    {
                        currentCellMoved = true;
                    }
                    if (!magnitMove)
                    {
                        if (Vector3.Distance(new Vector3(hit.point.x, hit.point.y, 0f), new Vector3(firstHit[5].x, firstHit[5].y, 0f)) > 0.2f)
                        {
                            magnitMove = true;
                        }
                    }

                    // Size follows where the piece is. Over the board, a piece wider than 2.7
                    // shrinks toward 2.7; back over the panel, it grows toward originSize. Both
                    // change at CG.speedChangeSizeForPuzzle per second. There is no resizing while
                    // the piece is still exactly at its savePosition.
                    if (changeSize && pTarget.transform.position != pTarget.GetComponent<CellOptions>().savePosition)
                    {
                        if (pTarget.transform.localScale.x > 2.7f &&
                            pTarget.transform.position.x < CG.CellPanel.transform.position.x - (CG.CellPanel.transform.localScale.x / 2f))
                        {
                            pTarget.transform.localScale = Vector3.MoveTowards(pTarget.transform.localScale, new Vector3(2.7f, 2.7f, 0.1f), CG.speedChangeSizeForPuzzle * Time.deltaTime);
                            if (!firstChangeSize)
                            {
                                firstChangeSize = true;
                            }
                        }
                        else
                        if (pTarget.transform.localScale.x < originSize.x)
                        {
                            if (pTarget.transform.position.x > CG.CellPanel.transform.position.x - (CG.CellPanel.transform.localScale.x / 2f) && firstChangeSize)
                            {
                                pTarget.transform.localScale = Vector3.MoveTowards(pTarget.transform.localScale, originSize, CG.speedChangeSizeForPuzzle * Time.deltaTime);
                            }
                        }
                    }

                    // Clamps the group inside the background. The right edge is clamped only for
                    // grouped board pieces. A lone piece may cross it, and PutPuzzle treats that
                    // as a drop onto the panel.
                    if (magnitMove)
                    {
                        if(positionMouse.x + limitRangeMaxX > Background.transform.position.x + Background.transform.localScale.x / 2f &&
                        !CG.CellPanelList.Contains(pTarget) && pTarget.GetComponent<CellOptions>().friendCells.Count != 0)
                        {
                            positionMouse.x = Background.transform.position.x + Background.transform.localScale.x / 2f - limitRangeMaxX;
                        }
                        if (positionMouse.x - limitRangeMinX < Background.transform.position.x - Background.transform.localScale.x / 2f)
                        {
                            positionMouse.x = Background.transform.position.x - Background.transform.localScale.x / 2f + limitRangeMinX;
                        }
                        if (positionMouse.y + limitRangeMaxY > Background.transform.position.y + Background.transform.localScale.y / 2f)
                        {
                            positionMouse.y = Background.transform.position.y + Background.transform.localScale.y / 2f - limitRangeMaxY;
                        }
                        if (positionMouse.y - limitRangeMinY < Background.transform.position.y - Background.transform.localScale.y / 2f)
                        {
                            positionMouse.y = Background.transform.position.y - Background.transform.localScale.y / 2f + limitRangeMinY;
                        }
                        // During tutorial story 63 the piece does not follow the pointer.
                        if (GameManagersScript.EnableTutorial)
                        {
                            if (TC.currentStory != 63)
                            {
                                pTarget.transform.position = positionMouse;
                            }
                        }
                        else
                        {
                            pTarget.transform.position = positionMouse;
                        }
                        // While the camera is held (isDown), the piece leaves a box two cells left
                        // and right and one cell up and down around the camera, and the piece is
                        // left of panel x minus scale / 2.75, the camera target eases toward the
                        // piece, clamped to the camera bounds. Its step is the remaining distance
                        // times deltaTime, so it slows as it closes in.
                        if(coreCamera.isDown)
                        {
                            if(positionMouse.x < Camera.main.transform.position.x - CG.globalCellSizeY * 2 ||
                                positionMouse.x > Camera.main.transform.position.x + CG.globalCellSizeY * 2 ||
                                positionMouse.y < Camera.main.transform.position.y - CG.globalCellSizeY ||
                                positionMouse.y > Camera.main.transform.position.y + CG.globalCellSizeY)
                            {
                                if(positionMouse.x < CG.CellPanel.transform.position.x - CG.CellPanel.transform.localScale.x / 2.75f)
                                {

                                    Vector3 resultTarget = new Vector3(Mathf.Clamp(positionMouse.x, coreCamera.Camera_xMin, coreCamera.Camera_xMax),
                                        Mathf.Clamp(positionMouse.y, coreCamera.Camera_yMin, coreCamera.Camera_yMax), -10F);
                                    
                                    coreCamera.resultPositionForCamera = Vector3.MoveTowards(coreCamera.resultPositionForCamera, resultTarget,
                                        1f * Vector2.Distance(coreCamera.resultPositionForCamera, resultTarget) * Time.deltaTime);
                                }
                            }
                        }
                    }
                }
            }
        }
        // Panel inertia after release. It needs speed left over and more than three pieces. Each
        // frame the panel moves by slip in the last direction, unless that would pull an end
        // inside the background. In that case the panel is put at the limit and slip is zeroed
        // before the 0.1 decrease makes it negative.
        if (slip > 0 && !isMove && !movingCell && CG.CellPanelList.Count > 3)
        {
            float resultOffset = (CG.CellPanelList.Count * CG.globalCellSizeY + (CG.CellPanelList.Count - 1) * CG.distancebetween) / 2f;
            if (slipRotation)
            {
                if (CellPanel.transform.position.y + slip - resultOffset < Background.transform.position.y - Background.transform.localScale.y / 2f)
                {
                    CellPanel.transform.position += new Vector3(0f, slip, 0f);
                }
                else
                {
                    panelTargetY = (CG.CellPanelList.Count * CG.globalCellSizeY + (CG.CellPanelList.Count - 1) * CG.distancebetween) / 2f - Background.transform.localScale.y / 2f;
                    CellPanel.transform.position = new Vector3(CellPanel.transform.position.x, panelTargetY, 0f);
                    slip = 0f;
                }
                slip -= 0.1f;
            }
            else if (!slipRotation)
            {
                if (CellPanel.transform.position.y - slip + resultOffset > Background.transform.position.y + Background.transform.localScale.y / 2f)
                {
                    CellPanel.transform.position += new Vector3(0f, -slip, 0f);
                }
                else
                {
                    panelTargetY = -(CG.CellPanelList.Count * CG.globalCellSizeY + (CG.CellPanelList.Count - 1) * CG.distancebetween) / 2f + Background.transform.localScale.y / 2f;
                    CellPanel.transform.position = new Vector3(CellPanel.transform.position.x, panelTargetY, 0f);
                    slip = 0f;
                }
                slip -= 0.1f;
            }
        }
    }

    /// <summary>
    /// A direction is chosen only when the pointer is more than dis past the press point along that
    /// axis and the angle lies in that direction's 90-degree sector. A diagonal drag is therefore
    /// settled by the angle. Right is never returned, so a rightward drag leaves the piece
    /// undecided.
    /// </summary>
    SelectRotation SelectPuzzleOrPanel(Vector3 MousePosition, float dis, float _rotationAngle)
    {
        if (MousePosition.x < firstHit[3].x - dis && _rotationAngle >= 135 && _rotationAngle <= 225)
        {
            return SelectRotation.left;
        }
        if (MousePosition.y < firstHit[3].y - dis && _rotationAngle >= 225 && _rotationAngle <= 315)
        {
            return SelectRotation.down;
        }
        if (MousePosition.y > firstHit[3].y + dis && _rotationAngle >= 45 && _rotationAngle <= 135)
        {
            return SelectRotation.up;
        }
        return SelectRotation.none;
    }

    /// <summary>
    /// After ping seconds, moves CG.CellPanel down in decreasing steps 0.01 seconds apart: 0.55,
    /// 0.45, 0.35, 0.25, 0.15, 0.05, about 1.8 units in all. Each step starts a new coroutine.
    /// </summary>
    public IEnumerator IEStartSlipCellPanel(float ping)
    {
        yield return new WaitForSeconds(ping);
        StartCoroutine(IESlipCellPanel(0.55f));
    }

    IEnumerator IESlipCellPanel(float speed)
    {
        yield return new WaitForSeconds(0.01f);
        CG.CellPanel.transform.position += new Vector3(0f, -speed, 0f);
        speed -= 0.1f;
        if (speed > 0f)
        {
            StartCoroutine(IESlipCellPanel(speed));
        }
    }

    private void ShadowControll(GameObject obj, bool mode)
    {
        if (!movingCell)
        {
            return;
        }
    }

    /// <summary>
    /// Sets a dropped piece's z so that it lies in front of the pieces it overlaps. In normal mode,
    /// goalZ takes the smallest z among the other pieces within range (it starts at 0), and obj
    /// goes 0.1 in front of it. Example: overlapping pieces at -0.1 and -0.2 give obj z -0.3, and
    /// stackOffset 0.2. "check" mode runs normal mode only when another piece sits exactly at
    /// position. Every path returns false.
    /// </summary>
    private bool CheckColliderZ(GameObject obj, Vector3 position, string mode = "normal", float range = 1f)
    {
        if (mode == "normal")
        {
            Collider[] hitColliders = Physics.OverlapSphere(new Vector3(obj.transform.position.x, obj.transform.position.y, obj.transform.position.z), range, layerMask[0].value);
            float goalZ = 0f, stackOffset = 0f; bool onOccupiedSpot = false;
            for (int i = 0; i < hitColliders.Length; i++)
            {
                if (hitColliders[i].gameObject.GetComponent<CellOptions>() != null && hitColliders[i].gameObject != obj)
                {
                    if (hitColliders[i].transform.position.z < goalZ)
                    {
                        goalZ = hitColliders[i].transform.position.z;
                    }
                    // Pieces at z -0.1 (snapped) or -0.11 (placed freely) are resting pieces. If
                    // one sits exactly at the drop position and obj has no friends, the spot
                    // counts as occupied.
                    if (hitColliders[i].transform.position.z == -0.1f || hitColliders[i].transform.position.z == -0.11f)
                    {
                        if (hitColliders[i].transform.position == position && obj.GetComponent<CellOptions>().friendCells.Count == 0)
                        {
                            onOccupiedSpot = true;
                        }
                    }
                    // A piece within 1 of its solved place and not rotated goes to sorting order 1
                    // together with its friends. blockChangeSortingOrder then makes the release
                    // skip the usual bump.
                    if (Vector2.Distance(obj.GetComponent<CellOptions>().StatusOriginPosition, obj.transform.position) < 1f && obj.GetComponent<CellOptions>().rotation == 0)
                    {
                        obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, goalZ - 0.1f);

                        obj.transform.GetComponent<CellOptions>().SetSortingOrder(1);
                        for(int j = 0; j < obj.transform.GetComponent<CellOptions>().friendCells.Count; j++)
                        {
                            obj.transform.GetComponent<CellOptions>().friendCells[j].GetComponent<CellOptions>().SetSortingOrder(1);
                        }
                        blockChangeSortingOrder = true;
                    }
                    stackOffset += 0.1f;
                }
            }
            // On an occupied spot a lone piece is shifted diagonally by 0.1 for each overlapping
            // piece, so both stay visible. A group keeps its x and y.
            if (onOccupiedSpot)
            {
                if (obj.GetComponent<CellOptions>().friendCells.Count == 0)
                {
                    obj.transform.position = new Vector3(obj.transform.position.x + stackOffset, obj.transform.position.y + stackOffset, goalZ - 0.1f);
                }
                else
                {
                    obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, goalZ - 0.1f);
                }
            }
            else
            {
                obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, goalZ - 0.1f);
            }
        }
        else if (mode == "check")
        {
            Collider[] hitColliders = Physics.OverlapSphere(new Vector3(obj.transform.position.x, obj.transform.position.y, obj.transform.position.z), range, layerMask[0].value);
            bool resultFlag = false;
            for (int i = 0; i < hitColliders.Length; i++)
            {
                if (hitColliders[i].gameObject.GetComponent<CellOptions>() != null && hitColliders[i].gameObject != obj && hitColliders[i].transform.position == position)
                {
                    resultFlag = true;
                    break;
                }
            }
            if (resultFlag)
            {
                CheckColliderZ(obj, position);
            }
        }
        return false;
    }

    /// <summary>
    /// Counts one move and raises the step event. In puzzle modes, a carried piece dropped back at
    /// its lastPosition gets a refund first, so the net change is zero. The counter animation plays
    /// only once the game has started.
    /// </summary>
    public void ChangeStep()
    {
        if (bPuzzleMode || bPuzzleModeAndRotation)
        {
            if (movingCell && pTarget.transform.position == pTarget.GetComponent<CellOptions>().lastPosition)
            {
                step--;
            }
        }
        step += 1;
        EventManager.onStep.Call();
        if (CG.StartGame)
        {
            GameObject shoes = GameObject.Find("UICanvas/Steps/Shoes");
            shoes.GetComponent<Animator>().Play("steps");
            shoes.GetComponent<Animator>().speed = 1.5f;
        }
    }

    /// <summary>
    /// Exchanges the CellOrigin slots of two cells and places each one 0.2 in front of its new
    /// origin. For the same cell twice, or a missing origin, it sends pTarget back to the panel
    /// instead, which needs pTarget to be set.
    /// </summary>
    private void SwapCells(GameObject obj1, GameObject obj2)
    {
        if (obj1 == obj2 ||
            obj1.GetComponent<CellOptions>().CellOrigin == null ||
            obj2.GetComponent<CellOptions>().CellOrigin == null)
        {
            RemovePositionPTarget();
            return;
        }
        GameObject temp = obj1.GetComponent<CellOptions>().CellOrigin;
        obj1.GetComponent<CellOptions>().CellOrigin = obj2.GetComponent<CellOptions>().CellOrigin;
        obj2.GetComponent<CellOptions>().CellOrigin = temp;
        obj1.transform.position = obj1.GetComponent<CellOptions>().CellOrigin.transform.position + new Vector3(0f, 0f, -0.2f);
        obj2.transform.position = obj2.GetComponent<CellOptions>().CellOrigin.transform.position + new Vector3(0f, 0f, -0.2f);
    }

    /// <summary>
    /// Puts pTarget back into the side panel when it is not parented: at the panel's x, at the
    /// height and z it had at press (firstHit[6]), at originSize, as a child of the panel. Its
    /// blockCurrentCell clears 0.2 seconds later.
    /// </summary>
    private void RemovePositionPTarget()
    {
        StartCoroutine(RemoveBlockCurrent(pTarget, 0.2f));
        if (pTarget.transform.parent == null)
        {
            pTarget.transform.position = new Vector3(CG.CellPanel.transform.position.x, firstHit[6].y, firstHit[6].z);
            pTarget.transform.localScale = originSize;
            pTarget.transform.parent = CG.CellPanel.transform;
        }
        ShadowControll(pTarget, false);
    }

    /// <summary>
    /// The null check covers an object destroyed during the wait.
    /// </summary>
    IEnumerator RemoveBlockCurrent(GameObject obj, float ping)
    {
        yield return new WaitForSeconds(ping);
        if (obj != null)
        {
            obj.GetComponent<CellOptions>().blockCurrentCell = false;
        }
    }

    /// <summary>
    /// Black-cell slide. A press on a cell next to the black cell makes it sTarget and stores the
    /// grab offset. Holding moves it only along the axis toward the black cell. On release, if it
    /// is within globalCellSizeY / 1.5 of the black cell, or the release is exactly at the press
    /// point (a tap), it swaps with the black cell and a step counts; otherwise it slides back.
    /// </summary>
    void UseSwype()
    {
        if (Input.GetMouseButtonDown(0) && sTarget == null && Input.touchCount < 2)
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                if (Input.touchCount > 1)
                {
                    return;
                }
                // firstHit[2] is compared during the hold and on release, so an unmoved pointer
                // leaves the cell in place and reads as a tap.
                firstHit[2] = hit.point;
                if (hit.transform.gameObject.GetComponent<CellOptions>() != null && hit.transform.gameObject != blackCell && !hit.transform.GetComponent<CellOptions>().blockSwipe)
                {
                    rotationStr = IdentifyBlackCellPosition(hit.transform.gameObject);
                    if (rotationStr != "null")
                    {
                        sTarget = hit.transform.gameObject;
                        firstHit[3] = sTarget.transform.position - new Vector3(hit.point.x, hit.point.y, 0f);
                        slideDeltaTap = hit.point.x - sTarget.transform.position.x;
                    }
                }
            }
        }
        else if (Input.GetMouseButtonUp(0) && Input.touchCount < 2)
        {
            if (sTarget != null)
            {
                RaycastHit upHit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out upHit))
                {
                    // A tap or a slide that is nearly done commits the move. The tutorial hint is
                    // also switched off here.
                    if (Vector3.Distance(sTarget.transform.position, blackCell.transform.position) < (CG.globalCellSizeY / 1.5f) || firstHit[2] == upHit.point)
                    {
                        sTarget.GetComponent<CellOptions>().blockInput = true;
                        sTarget.GetComponent<BoxCollider>().enabled = false;
                        SwapOptions(sTarget, blackCell);
                        ChangeStep();
                        if (GameManagersScript.EnableTutorial)
                        {
                            GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().OFF(false);
                        }
                    }
                    else
                    {
                        sTarget.GetComponent<CellOptions>().blockInput = true;
                        sTarget.GetComponent<BoxCollider>().enabled = false;
                        StartCoroutine(IEMove(sTarget, sTarget.GetComponent<CellOptions>().savePosition, 15));
                    }
                    sTarget = null;
                    rotationStr = "null";
                }
            }
        }
        if (Input.GetMouseButton(0) && sTarget != null && Input.touchCount < 2)
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                if (Input.touchCount > 1)
                {
                    return;
                }
                if (hit.point != firstHit[2])
                {
                    Vector3 mousePosition = new Vector3(hit.point.x, hit.point.y, hit.point.z);
                    // For "x+" the cell can move from savePosition up to one cell width to the
                    // right, and values past either end snap to that end. Example: savePosition x
                    // 0, scale 2, pointer plus offset 2.6 gives 2, and -0.5 gives 0. The other
                    // three directions mirror this on their own axis and sign.
                    if (rotationStr == "x+")
                    {
                        range = CG.CellSizeX;
                        Vector3 result = new Vector3(mousePosition.x, sTarget.transform.position.y, -0.2f) + new Vector3(firstHit[3].x, 0f, 0f);
                        if (result.x < sTarget.GetComponent<CellOptions>().savePosition.x)
                        {
                            sTarget.transform.position = sTarget.GetComponent<CellOptions>().savePosition;
                        }
                        else if (result.x > sTarget.GetComponent<CellOptions>().savePosition.x + sTarget.transform.localScale.x)
                        {
                            sTarget.transform.position = sTarget.GetComponent<CellOptions>().savePosition + new Vector3(sTarget.transform.localScale.x, 0f, 0f);
                        }
                        else
                        {
                            sTarget.transform.position = result;
                        }
                    }
                    else if (rotationStr == "x-")
                    {
                        range = CG.CellSizeX;
                        Vector3 result = new Vector3(mousePosition.x, sTarget.transform.position.y, -0.2f) + new Vector3(firstHit[3].x, 0f, 0f);
                        if (result.x > sTarget.GetComponent<CellOptions>().savePosition.x)
                        {
                            sTarget.transform.position = sTarget.GetComponent<CellOptions>().savePosition;
                        }
                        else if (result.x < sTarget.GetComponent<CellOptions>().savePosition.x - sTarget.transform.localScale.x)
                        {
                            sTarget.transform.position = sTarget.GetComponent<CellOptions>().savePosition - new Vector3(sTarget.transform.localScale.x, 0f, 0f);
                        }
                        else
                        {
                            sTarget.transform.position = result;
                        }
                    }
                    else if (rotationStr == "y-")
                    {
                        range = CG.CellSizeX;
                        Vector3 result = new Vector3(sTarget.transform.position.x, mousePosition.y, -0.2f) + new Vector3(0f, firstHit[3].y, 0f);
                        if (result.y > sTarget.GetComponent<CellOptions>().savePosition.y)
                        {
                            sTarget.transform.position = sTarget.GetComponent<CellOptions>().savePosition;
                        }
                        else if (result.y < sTarget.GetComponent<CellOptions>().savePosition.y - sTarget.transform.localScale.y)
                        {
                            sTarget.transform.position = sTarget.GetComponent<CellOptions>().savePosition - new Vector3(0f, sTarget.transform.localScale.y, 0f);
                        }
                        else
                        {
                            sTarget.transform.position = result;
                        }
                    }
                    else if (rotationStr == "y+")
                    {
                        range = CG.CellSizeX;
                        Vector3 result = new Vector3(sTarget.transform.position.x, mousePosition.y, -0.2f) + new Vector3(0f, firstHit[3].y, 0f);
                        if (result.y < sTarget.GetComponent<CellOptions>().savePosition.y)
                        {
                            sTarget.transform.position = sTarget.GetComponent<CellOptions>().savePosition;
                        }
                        else if (result.y > sTarget.GetComponent<CellOptions>().savePosition.y + sTarget.transform.localScale.y)
                        {
                            sTarget.transform.position = sTarget.GetComponent<CellOptions>().savePosition + new Vector3(0f, sTarget.transform.localScale.y, 0f);
                        }
                        else
                        {
                            sTarget.transform.position = result;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Swap with a neighbour. A press on a cell that is not blockSwipe sets target and the anchors.
    /// Dragging more than 0.3 in a direction swaps the cell with its neighbour on that side through
    /// SwitchFindTarget. Releasing the button or adding a second touch drops target.
    /// </summary>
    void UseNewSwitch()
    {
        if (Input.GetMouseButtonUp(0) || Input.touchCount > 1)
        {
            if (target != null)
            {
                blockMultySwype = false;
                target = null;
            }
        }
        if (Input.GetMouseButtonDown(0) && target == null && !coreCamera.blockZoom && Input.touchCount < 2)
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                if (hit.transform.gameObject.GetComponent<CellOptions>() != null)
                {
                    if (!hit.transform.gameObject.GetComponent<CellOptions>().blockSwipe)
                    {
                        target = hit.transform.gameObject;
                        firstHit[0] = hit.point;
                        firstHit[1] = target.transform.position - hit.point;
                        firstHit[3] = new Vector3(hit.point.x, hit.point.y, target.transform.position.z);

                        if (Input.touchCount > 1)
                        {
                            target = null;
                        }
                    }
                }
                else
                {
                    target = null;
                }
            }
        }
        if (Input.GetMouseButton(0) && target != null && Input.touchCount < 2)
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                if (Input.touchCount > 1)
                {
                    return;
                }
                // While an exchange is animating, the anchor follows the target, so the next
                // direction is measured from where the cell now is.
                if (!swypeisMove)
                {
                    // After one attempt, staying over the target does nothing until release.
                    // Moving onto another cell tries again from the original anchor.
                    if (blockMultySwype && hit.transform.gameObject == target)
                    {
                        return;
                    }
                    float DistanceBetween = 0.3f;
                    Vector3 vector = firstHit[0] - hit.point;
                    float rotationAngle = Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;
                    rotationAngle += 180f;
                    SwitchFindTarget(DistanceBetween, rotationAngle);
                    blockMultySwype = true;
                }
                else
                {
                    firstHit[0] = target.transform.position;
                }
            }
        }
    }

    /// <summary>
    /// Ends or undoes a dragged exchange. If target is within half a cell of swypeTarget's saved
    /// place and mode is false, both take each other's saved places, a step counts and the win
    /// check runs. Otherwise both go back to their saved places. Either way both are unlocked and
    /// swypeTarget becomes null.
    /// </summary>
    void SwypeRealizationUp(bool mode = false)
    {
        if (swypeTarget != null)
        {
            if (Vector2.Distance(target.transform.position, swypeTarget.GetComponent<CellOptions>().savePosition) < (CG.globalCellSizeY / 2f) && !mode)
            {
                target.transform.position = swypeTarget.GetComponent<CellOptions>().savePosition;
                swypeTarget.transform.position = target.GetComponent<CellOptions>().savePosition;
                target.GetComponent<CellOptions>().lastPosition = target.transform.position;
                ChangeStep();
                if (BlockNewSwitchTutorial && GameManagersScript.EnableTutorial)
                {
                    BlockNewSwitchTutorial = false;
                    GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().OFF(false);
                    dropTargetforSwypeTutor = true;
                }

                FindObjectOfType<CoreTips>().TapTimerStart();

                SoundManagerScript.CreateSound(SoundEffect.Swap1);
                if (CG.StartGame)
                {
                    CheckGameOwer();
                }
            }
            else
            {
                target.transform.position = target.GetComponent<CellOptions>().savePosition;
                swypeTarget.transform.position = swypeTarget.GetComponent<CellOptions>().savePosition;
            }
            target.GetComponent<CellOptions>().blockInput = false;
            swypeTarget.gameObject.GetComponent<CellOptions>().blockInput = false;
            swypeTarget = null;
        }
        swypeisMove = false;
        if(dropTargetforSwypeTutor)
        {
            target = null;
            dropTargetforSwypeTutor = false;
        }
    }

    /// <summary>
    /// Starts an animated exchange with neighbour. It counts the step, plays the sound, stores both
    /// current positions as savePosition, locks both cells, and starts two IEMove moves at speed
    /// 20. Each move unlocks its cell and runs CheckGameOwer when it arrives.
    /// </summary>
    void NewSwitch(GameObject neighbour)
    {
        if (BlockNewSwitchTutorial && GameManagersScript.EnableTutorial)
        {
            BlockNewSwitchTutorial = false;
            GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().OFF(false);
            dropTargetforSwypeTutor = true;
        }
        ChangeStep();
        SoundManagerScript.CreateSound(SoundEffect.Swap1);
        swypeisMove = true;
        swypeTarget = neighbour;
        target.GetComponent<CellOptions>().savePosition = target.transform.position;
        neighbour.GetComponent<CellOptions>().savePosition = neighbour.transform.position;
        target.GetComponent<CellOptions>().blockInput = true;
        neighbour.gameObject.GetComponent<CellOptions>().blockInput = true;

        // target's start position is captured for neighbour, because the two moves head to each other's
        // places.
        Vector3 resultT = target.transform.position;

        StartCoroutine(IEMove(target, neighbour.gameObject.transform.position, 20f));
        StartCoroutine(IEMove(neighbour.gameObject, resultT, 20f));

        if(dropTargetforSwypeTutor)
        {
            target = null;
            dropTargetforSwypeTutor = false;
        }
    }

    /// <summary>
    /// Same angle sectors as SelectPuzzleOrPanel, plus right (0 to 45 or 315 to 360). The neighbour
    /// is the first unlocked CellOptions within 0.1 of a point one cell scale away in that
    /// direction; it is locked before NewSwitch runs. mode true skips the distance test but still
    /// needs the angle.
    /// </summary>
    private void SwitchFindTarget(float dis, float _rotationAngle, bool mode = false)
    {
        if ((hit.point.x > firstHit[0].x + dis || mode) && ((_rotationAngle <= 45 && _rotationAngle >= 0) || (_rotationAngle >= 315 && _rotationAngle <= 360)))
        {
            if(!TutorialBlockFirstSwitch && GameManagersScript.EnableTutorial)
            {
                return;
            }
            Collider[] hitColliders = Physics.OverlapSphere(target.transform.position + new Vector3(target.transform.localScale.x, 0, 0), 0.1f, layerMask[0].value);
            for (int i = 0; i < hitColliders.Length; i++)
            {
                if (hitColliders[i].GetComponent<CellOptions>() != null)
                {
                    if (!hitColliders[i].GetComponent<CellOptions>().blockInput)
                    {
                        hitColliders[i].GetComponent<CellOptions>().blockInput = true;
                        swypeRotation = "right";
                        NewSwitch(hitColliders[i].gameObject);
                        break;
                    }
                }
            }
        }
        else if ((hit.point.x < firstHit[0].x - dis || mode) && _rotationAngle >= 135 && _rotationAngle <= 225)
        {
            if (!TutorialBlockFirstSwitch && GameManagersScript.EnableTutorial)
            {
                return;
            }
            Collider[] hitColliders = Physics.OverlapSphere(target.transform.position + new Vector3(-target.transform.localScale.x, 0, 0), 0.1f, layerMask[0].value);
            for (int i = 0; i < hitColliders.Length; i++)
            {
                if (hitColliders[i].GetComponent<CellOptions>() != null)
                {
                    if (!hitColliders[i].GetComponent<CellOptions>().blockInput)
                    {
                        hitColliders[i].GetComponent<CellOptions>().blockInput = true;
                        swypeRotation = "left";
                        NewSwitch(hitColliders[i].gameObject);
                        break;
                    }
                }
            }
        }
        else if ((hit.point.y < firstHit[0].y - dis || mode) && _rotationAngle >= 225 && _rotationAngle <= 315)
        {
            // A downward swap is the one the tutorial allows first. It sets the flag, and the
            // other directions open after it.
            if (!TutorialBlockFirstSwitch && GameManagersScript.EnableTutorial)
            {
                TutorialBlockFirstSwitch = true;
            }
            Collider[] hitColliders = Physics.OverlapSphere(target.transform.position + new Vector3(0, -target.transform.localScale.y, 0), 0.1f, layerMask[0].value);
            for (int i = 0; i < hitColliders.Length; i++)
            {
                if (hitColliders[i].GetComponent<CellOptions>() != null)
                {
                    if (!hitColliders[i].GetComponent<CellOptions>().blockInput)
                    {
                        hitColliders[i].GetComponent<CellOptions>().blockInput = true;
                        swypeRotation = "down";
                        NewSwitch(hitColliders[i].gameObject);
                        break;
                    }
                }
            }
        }
        else if ((hit.point.y > firstHit[0].y + dis || mode) && _rotationAngle >= 45 && _rotationAngle <= 135)
        {
            if (!TutorialBlockFirstSwitch && GameManagersScript.EnableTutorial)
            {
                return;
            }
            Collider[] hitColliders = Physics.OverlapSphere(target.transform.position + new Vector3(0, target.transform.localScale.y, 0), 0.1f, layerMask[0].value);
            for (int i = 0; i < hitColliders.Length; i++)
            {
                if (hitColliders[i].GetComponent<CellOptions>() != null)
                {
                    if (!hitColliders[i].GetComponent<CellOptions>().blockInput)
                    {
                        hitColliders[i].GetComponent<CellOptions>().blockInput = true;
                        swypeRotation = "up";
                        NewSwitch(hitColliders[i].gameObject);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Drag-and-drop swap. After 0.3 of travel the cell is lifted: it is locked, its collider is
    /// turned off and it is moved 0.1 forward, all other cells are dimmed, and outside black-cell
    /// mode its four neighbours are undimmed. On release over an undimmed cell, or over the black
    /// cell in black-cell mode, the two cells swap.
    /// </summary>
    void UseSwitchMode()
    {
        if (Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
        {
            if (hit.transform.GetComponent<CellOptions>() != null)
            {
                if (target == null && hit.transform.gameObject != blackCell && !hit.transform.GetComponent<CellOptions>().blockInput)
                {
                    target = hit.transform.gameObject;

                    firstHit[0] = new Vector3(hit.point.x, hit.point.y, 0f);

                    isMove = false;
                }
            }
        }
        if (Input.GetMouseButtonUp(0) && target != null)
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                if (hit.transform.gameObject.GetComponent<CellOptions>() != null)
                {
                    // The test passes when the renderer colour equals CellOptions.color. Blackout
                    // hands every other cell half of that colour, and IdentifyPossibleMoves
                    // restores only the neighbours.
                    if (hit.transform.gameObject.GetComponent<CellOptions>().color == hit.transform.gameObject.GetComponent<Renderer>().material.color || (hit.transform.gameObject == blackCell && bBlackCellMode))
                    {
                        if (hit.transform.gameObject != target)
                        {
                            ChangeStep();
                        }
                        SwapOptions(target, hit.transform.gameObject);
                    }
                }
            }
            // On release the target always goes back to its savePosition and is unlocked. If a
            // swap was started, the IEMove from SwapOptions carries it on from there.
            target.transform.position = target.GetComponent<CellOptions>().savePosition;
            target.transform.GetComponent<CellOptions>().blockInput = false;
            target.GetComponent<BoxCollider>().enabled = true;
            target = null;
            Blackout(false);
        }
        if (Input.GetMouseButton(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
        {
            if (target != null)
            {
                if (Vector3.Distance(new Vector3(hit.point.x, hit.point.y, 0f), firstHit[0]) > 0.3f && !isMove)
                {
                    isMove = true;
                    target.GetComponent<CellOptions>().blockInput = true;
                    target.GetComponent<BoxCollider>().enabled = false;
                    target.GetComponent<CellOptions>().savePosition = new Vector3(target.transform.position.x, target.transform.position.y, -0.1f);
                    target.transform.position += new Vector3(0f, 0f, -0.1f);
                    Blackout(true);
                    if (!bBlackCellMode)
                    {
                        IdentifyPossibleMoves(target);
                    }
                }
                if (isMove)
                {
                    target.transform.position = new Vector3(hit.point.x, hit.point.y, -0.2f);
                }
            }
        }
    }

    /// <summary>
    /// Animates two cells into each other's saved places at speed 20, locking both and turning off
    /// their colliders until IEMove frees each. It does nothing when obj1 is the black cell. It
    /// counts no step; callers do that.
    /// </summary>
    void SwapOptions(GameObject obj1, GameObject obj2)
    {
        if (obj1 == blackCell)
        {
            return;
        }
        SoundManagerScript.CreateSound(SoundEffect.Swap1);
        obj1.GetComponent<CellOptions>().blockInput = true;
        obj1.GetComponent<BoxCollider>().enabled = false;

        obj2.GetComponent<CellOptions>().blockInput = true;
        obj2.GetComponent<BoxCollider>().enabled = false;

        Vector3 resultT = obj1.GetComponent<CellOptions>().savePosition;

        StartCoroutine(IEMove(obj1, obj2.GetComponent<CellOptions>().savePosition, 20f));
        StartCoroutine(IEMove(obj2, resultT, 20f));
    }

    /// <summary>
    /// Tap to rotate. If the camera is not held at press time, the cell rotates at once and a step
    /// counts. If it is held, the rotation waits for release, and happens only if the pointer moved
    /// less than 0.3, so a camera drag does not rotate the cell.
    /// </summary>
    void UseChangeRotationMode()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                if (Input.touchCount > 1)
                {
                    return;
                }
                rTarget = hit.transform.gameObject;
                firstHit[0] = new Vector3(hit.point.x, hit.point.y, 0f);
                // A press on something without CellOptions is dropped.
                if (rTarget.GetComponent<CellOptions>() == null)
                {
                    rTarget = null;
                    return;
                }
                if (!coreCamera.isDown)
                {
                    rTarget.GetComponent<CellOptions>().ChangeRotation();
                    rTarget = null;
                    ChangeStep();
                    CheckGameOwer();
                }
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            if (rTarget != null && coreCamera.isDown)
            {
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
                {
                    if (Vector3.Distance(new Vector3(hit.point.x, hit.point.y, 0f), firstHit[0]) < 0.3f)
                    {
                        rTarget.GetComponent<CellOptions>().ChangeRotation();
                        rTarget = null;
                        ChangeStep();
                        CheckGameOwer();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns early if the game has already ended or has not started. Otherwise it goes through
    /// every cell. In puzzle modes each solved cell loses its collider and is pinned at z -0.001.
    /// If no cell is unsolved the game is won, so an empty cellPack also counts as a win.
    /// </summary>
    private void CheckGameOwer()
    {
        if (isWin || isDefeat || !CG.StartGame)
        {
            return;
        }
        bool anyUnsolved = false;
        for (int i = 0; i < CG.cellPack.Count; i++)
        {
            CellOptions cellOptions = CG.cellPack[i].GetComponent<CellOptions>();
            if (cellOptions.GetStatus())
            {
                if (bPuzzleMode || bPuzzleModeAndRotation)
                {
                    cellOptions.gameObject.GetComponent<BoxCollider>().enabled = false;
                    cellOptions.gameObject.transform.position = new Vector3(cellOptions.gameObject.transform.position.x, cellOptions.gameObject.transform.position.y, -0.001f);
                }
            }
            else
            {
                anyUnsolved = true;
            }
        }
        if (anyUnsolved)
            return;
        else
        {
            Win();
            DgLog.Log("WinGame");
        }
    }

    /// <summary>
    /// With mode true, every cell except target and the black cell gets half of its stored colour;
    /// with mode false, each gets its colour restored.
    /// </summary>
    private void Blackout(bool mode)
    {
        for (int i = 0; i < CG.cellPack.Count; i++)
        {
            if (CG.cellPack[i] == target || CG.cellPack[i] == blackCell)
            {
                continue;
            }
            if (mode)
            {
                Color colorTemp = CG.cellPack[i].GetComponent<CellOptions>().color;
                CG.cellPack[i].GetComponent<CellOptions>().ChangeColor(new Color(colorTemp.r / 2f, colorTemp.g / 2f, colorTemp.b / 2f));
            }
            else
            {
                CG.cellPack[i].GetComponent<CellOptions>().RestoreColor();
            }
        }
    }

    /// <summary>
    /// Restores the colour of the first non-black cell found within 0.1 of each of the four points
    /// one cell scale away, so only the cells the lifted one can swap with stand out.
    /// </summary>
    private void IdentifyPossibleMoves(GameObject obj)
    {
        Collider[] hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(0f, obj.transform.localScale.y, 0f), 0.1f, layerMask[0].value);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            if (hitColliders[i].GetComponent<CellOptions>() != null && hitColliders[i].gameObject != blackCell)
            {
                hitColliders[i].GetComponent<CellOptions>().RestoreColor();
                break;
            }
        }
        hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(0f, -obj.transform.localScale.y, 0f), 0.1f, layerMask[0].value);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            if (hitColliders[i].GetComponent<CellOptions>() != null && hitColliders[i].gameObject != blackCell)
            {
                hitColliders[i].GetComponent<CellOptions>().RestoreColor();
                break;
            }
        }
        hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(obj.transform.localScale.x, 0f, 0f), 0.1f, layerMask[0].value);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            if (hitColliders[i].GetComponent<CellOptions>() != null && hitColliders[i].gameObject != blackCell)
            {
                hitColliders[i].GetComponent<CellOptions>().RestoreColor();
                break;
            }
        }
        hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(-obj.transform.localScale.x, 0f, 0f), 0.1f, layerMask[0].value);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            if (hitColliders[i].GetComponent<CellOptions>() != null && hitColliders[i].gameObject != blackCell)
            {
                hitColliders[i].GetComponent<CellOptions>().RestoreColor();
                break;
            }
        }
    }

    /// <summary>
    /// Checks up, down, right and left in that order, within 0.5 of a point one cell scale away,
    /// and returns on the first hit. It also records the span between the cell and the black cell
    /// on that axis in minX and maxX, or in minY and maxY.
    /// </summary>
    private string IdentifyBlackCellPosition(GameObject obj)
    {
        Collider[] hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(0f, obj.transform.localScale.y, 0f), 0.5f, layerMask[0].value);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            if (hitColliders[i].gameObject == blackCell)
            {
                minY = obj.transform.position.y;
                maxY = blackCell.transform.position.y;
                return ("y+");
            }
        }
        hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(0f, -obj.transform.localScale.y, 0f), 0.5f, layerMask[0].value);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            if (hitColliders[i].gameObject == blackCell)
            {
                minY = blackCell.transform.position.y;
                maxY = obj.transform.position.y;
                return ("y-");
            }
        }
        hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(obj.transform.localScale.x, 0f, 0f), 0.5f, layerMask[0].value);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            if (hitColliders[i].gameObject == blackCell)
            {
                minX = obj.transform.position.x;
                maxX = blackCell.transform.position.x;
                return ("x+");
            }
        }
        hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(-obj.transform.localScale.x, 0f, 0f), 0.5f, layerMask[0].value);
        for (int i = 0; i < hitColliders.Length; i++)
        {
            if (hitColliders[i].gameObject == blackCell)
            {
                minX = blackCell.transform.position.x;
                maxX = obj.transform.position.x;
                return ("x-");
            }
        }
        return "null";
    }

    /// <summary>
    /// Moves one step of (1 + speed) * deltaTime every 0.01 seconds, starting a new coroutine for
    /// each step. Example: speed 20 at 60 fps gives about 0.35 units a step. It finishes within 0.1
    /// in x and y: it snaps to pos including z, unlocks the cell, stores pos as savePosition and
    /// runs the win check. With slowdown, speed drops 0.1 a step, but the 1 + keeps it moving.
    /// </summary>
    IEnumerator IEMove(GameObject obj, Vector3 pos, float speed = 20f, bool slowdown = false)
    {
        yield return new WaitForSeconds(0.01f);
        obj.transform.position = Vector3.MoveTowards(obj.transform.position, pos, (1f + speed) * Time.deltaTime);
        if (slowdown)
        {
            if (speed > 0f)
            {
                speed -= 0.1f;
            }
        }
        if (Vector2.Distance(obj.transform.position, pos) > 0.1f)
        {
            StartCoroutine(IEMove(obj, pos, speed, slowdown));
        }
        else
        {
            // These two flags are shared, so any move that arrives clears the exchange state and
            // re-arms the one-attempt block for the swap mode.
            swypeisMove = false;
            blockMultySwype = true;
            obj.GetComponent<CellOptions>().blockInput = false;
            obj.GetComponent<BoxCollider>().enabled = true;
            obj.transform.position = pos;
            obj.GetComponent<CellOptions>().savePosition = pos;
            if (CG.StartGame)
            {
                CheckGameOwer();
            }
        }
    }

    /// <summary>
    /// Places the cell at once and unlocks it, then runs the win check, which returns early before
    /// the game starts.
    /// </summary>
    void FastMove(GameObject obj, Vector3 pos)
    {
        obj.GetComponent<CellOptions>().blockInput = false;
        obj.GetComponent<BoxCollider>().enabled = true;
        obj.transform.position = pos;
        CheckGameOwer();
    }

    /// <summary>
    /// Swaps two cells' positions at once and makes those positions their savePosition. No step,
    /// sound or animation.
    /// </summary>
    void FastSwap(GameObject obj1, GameObject obj2)
    {
        Vector3 resultT = obj1.transform.position;
        obj1.transform.position = obj2.transform.position;
        obj2.transform.position = resultT;
        obj1.GetComponent<CellOptions>().savePosition = obj1.transform.position;
        obj2.GetComponent<CellOptions>().savePosition = obj2.transform.position;
    }

    /// <summary>
    /// Shuffle entry. In switch mode it runs random neighbour swaps, or the scripted tutorial swaps
    /// when the tutorial is on (obj and steps are not used then). In black-cell mode it walks obj
    /// through steps swaps at once. The other modes start no shuffle here. Each branch ends in
    /// PingStart.
    /// </summary>
    public void RandomIESwap(GameObject obj, int steps, float speed, float ping)
    {
        if (bSwitchMode)
        {
            if (!GameManagersScript.EnableTutorial)
            {
                StartCoroutine(IENewFastSwap(obj, steps));
            }
            else
            {
                StartCoroutine(TutorialIEFastSwap(10));
            }
            return;
        }
        else if (bBlackCellMode)
        {
            BlackSwapFast(obj, steps, speed, ping, 0, GameManagersScript.EnableTutorial);
        }
    }

    /// <summary>
    /// Nine scripted swaps for the tutorial: entries at the same index form one pair of cellPack
    /// indices.
    /// </summary>
    int[] Tutorialindex1 = new int[] { 0, 0, 0, 0, 0, 0, 0, 0, 14 };
    int[] Tutorialindex2 = new int[] { 5, 6, 11, 12, 13, 8, 3, 2, 9 };

    /// <summary>
    /// Scripted direction codes for the training shuffle, read in order: 0 up, 1 down, 2 right, 3
    /// left.
    /// </summary>
    int[] trainingSwaps = new int[]{ 0, 0, 3, 3, 3, 1, 2, 2, 0, 3 };

    /// <summary>
    /// Makes one scripted swap every 0.1 seconds. Called with 10, it stops after 9 swaps, because
    /// Tutorialindex reaches 9 while count is still 1, and then calls PingStart.
    /// </summary>
    IEnumerator TutorialIEFastSwap(int count)
    {
        yield return new WaitForSeconds(0.1f);
        count--;
        FastSwap(CG.cellPack[Tutorialindex1[Tutorialindex]], CG.cellPack[Tutorialindex2[Tutorialindex]]);
        Tutorialindex++;
        if (count > 0 && Tutorialindex < 9)
        {
            StartCoroutine(TutorialIEFastSwap(count));
        }
        else
        {
            StartCoroutine(PingStart(1f));
        }
    }

    /// <summary>
    /// One random neighbour swap per call after ping seconds, then a random next cell, going on
    /// through a new coroutine. steps is decremented first, so steps n gives n swaps. The loop only
    /// ends after a swap, so each chosen cell needs a neighbour within reach.
    /// </summary>
    IEnumerator IEFastSwap(GameObject obj, int steps, float ping = 0.01f)
    {
        yield return new WaitForSeconds(ping);
        int count = 0;
        steps--;
        while (true)
        {
            Collider[] hitColliders;
            switch (Random.Range(0, 4))
            {
                case (0):
                    hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(0f, obj.transform.localScale.y, 0f), 0.5f, layerMask[0].value);
                    count = 0;
                    for (int i = 0; i < hitColliders.Length; i++)
                    {
                        if (hitColliders[i].GetComponent<CellOptions>() != null)
                        {
                            count++;
                            FastSwap(obj, hitColliders[i].transform.gameObject);
                            break;
                        }
                    }
                    break;
                case (1):
                    hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(0f, -obj.transform.localScale.y, 0f), 0.5f, layerMask[0].value);
                    count = 0;
                    for (int i = 0; i < hitColliders.Length; i++)
                    {
                        if (hitColliders[i].GetComponent<CellOptions>() != null)
                        {
                            count++;
                            FastSwap(obj, hitColliders[i].transform.gameObject);
                            break;
                        }
                    }
                    break;
                case (2):
                    hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(obj.transform.localScale.x, 0f, 0f), 0.5f, layerMask[0].value);
                    count = 0;
                    for (int i = 0; i < hitColliders.Length; i++)
                    {
                        if (hitColliders[i].GetComponent<CellOptions>() != null)
                        {
                            count++;
                            FastSwap(obj, hitColliders[i].transform.gameObject);
                            break;
                        }
                    }
                    break;
                case (3):
                    hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(-obj.transform.localScale.x, 0f, 0f), 0.5f, layerMask[0].value);
                    count = 0;
                    for (int i = 0; i < hitColliders.Length; i++)
                    {
                        if (hitColliders[i].GetComponent<CellOptions>() != null)
                        {
                            count++;
                            FastSwap(obj, hitColliders[i].transform.gameObject);
                            break;
                        }
                    }
                    break;
            }
            if (count > 0)
            {
                break;
            }
        }
        obj = CG.cellPack[Random.Range(0, CG.cellPack.Count - 1)];
        if (steps > 0)
        {
            StartCoroutine(IEFastSwap(obj, steps, ping));
        }
        else
        {
            StartCoroutine(PingStart(1f));
        }
    }

    /// <summary>
    /// After 0.1 seconds, makes all shift swaps in one frame, each with a random direction from the
    /// current cell and then a jump to a random cell, and then starts the game. Each chosen cell
    /// needs a neighbour in reach for its loop to end.
    /// </summary>
    IEnumerator IENewFastSwap(GameObject obj, int shift)
    {
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < shift; i++)
        {
            Collider[] hitColliders;
            int count = 0;
            while (true)
            {
                switch (Random.Range(0, 4))
                {
                    case (0):
                        hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(0f, obj.transform.localScale.y, 0f), 0.5f, layerMask[0].value);
                        count = 0;
                        for (int j = 0; j < hitColliders.Length; j++)
                        {
                            if (hitColliders[j].GetComponent<CellOptions>() != null)
                            {
                                count++;
                                FastSwap(obj, hitColliders[j].transform.gameObject);
                                break;
                            }
                        }
                        break;
                    case (1):
                        hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(0f, -obj.transform.localScale.y, 0f), 0.5f, layerMask[0].value);
                        count = 0;
                        for (int j = 0; j < hitColliders.Length; j++)
                        {
                            if (hitColliders[j].GetComponent<CellOptions>() != null)
                            {
                                count++;
                                FastSwap(obj, hitColliders[j].transform.gameObject);
                                break;
                            }
                        }
                        break;
                    case (2):
                        hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(obj.transform.localScale.x, 0f, 0f), 0.5f, layerMask[0].value);
                        count = 0;
                        for (int j = 0; j < hitColliders.Length; j++)
                        {
                            if (hitColliders[j].GetComponent<CellOptions>() != null)
                            {
                                count++;
                                FastSwap(obj, hitColliders[j].transform.gameObject);
                                break;
                            }
                        }
                        break;
                    case (3):
                        hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(-obj.transform.localScale.x, 0f, 0f), 0.5f, layerMask[0].value);
                        count = 0;
                        for (int j = 0; j < hitColliders.Length; j++)
                        {
                            if (hitColliders[j].GetComponent<CellOptions>() != null)
                            {
                                count++;
                                FastSwap(obj, hitColliders[j].transform.gameObject);
                                break;
                            }
                        }
                        break;
                }
                if (count > 0) { break; }
            }
            obj = CG.cellPack[Random.Range(0, CG.cellPack.Count - 1)];
        }
        StartCoroutine(PingStart(1f));
    }

    /// <summary>
    /// Walks obj, which stays the same object, through steps swaps in one call chain. Each swap
    /// exchanges obj with a neighbour other than previousObject and stores both positions.
    /// Direction codes 0 to 3 are up, down, right and left; a random 4 matches no case, so the loop
    /// draws again. In training, the codes come from trainingSwaps and recursion stops once five
    /// codes have been used.
    /// </summary>
    void BlackSwapFast(GameObject obj, int steps, float speed, float ping, int training = 0, bool trainingActive = false)
    {
        Collider[] hitColliders;
        int count = 0;
        steps--;
        while (true)
        {
            int rand = 0;
            if (trainingActive)
            {
                rand = trainingSwaps[training];
                training++;
            }
            else
            {
                rand = Random.Range(0, 5);
            }
            switch (rand)
            {
                case (0):
                    hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(0f, obj.transform.localScale.y, 0f), 0.5f, layerMask[0].value);
                    count = 0;
                    for (int i = 0; i < hitColliders.Length; i++)
                    {
                        if (hitColliders[i].GetComponent<CellOptions>() != null)
                        {
                            if (previousObject == hitColliders[i].gameObject)
                            {
                                continue;
                            }
                            count++;
                            previousObject = hitColliders[i].gameObject;

                            Vector3 resultT = obj.transform.position;

                            obj.GetComponent<CellOptions>().blockInput = false;
                            obj.GetComponent<BoxCollider>().enabled = true;
                            obj.transform.position = hitColliders[i].transform.position;
                            obj.GetComponent<CellOptions>().savePosition = hitColliders[i].transform.position;

                            hitColliders[i].gameObject.GetComponent<CellOptions>().blockInput = false;
                            hitColliders[i].gameObject.GetComponent<BoxCollider>().enabled = true;
                            hitColliders[i].gameObject.transform.position = resultT;
                            hitColliders[i].gameObject.GetComponent<CellOptions>().savePosition = resultT;
                            break;
                        }
                    }
                    break;
                case (1):
                    hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(0f, -obj.transform.localScale.y, 0f), 0.5f, layerMask[0].value);
                    count = 0;
                    for (int i = 0; i < hitColliders.Length; i++)
                    {
                        if (hitColliders[i].GetComponent<CellOptions>() != null)
                        {
                            if (previousObject == hitColliders[i].gameObject)
                            {
                                continue;
                            }
                            count++;
                            previousObject = hitColliders[i].gameObject;

                            Vector3 resultT = obj.transform.position;

                            obj.GetComponent<CellOptions>().blockInput = false;
                            obj.GetComponent<BoxCollider>().enabled = true;
                            obj.transform.position = hitColliders[i].transform.position;
                            obj.GetComponent<CellOptions>().savePosition = hitColliders[i].transform.position;

                            hitColliders[i].gameObject.GetComponent<CellOptions>().blockInput = false;
                            hitColliders[i].gameObject.GetComponent<BoxCollider>().enabled = true;
                            hitColliders[i].gameObject.transform.position = resultT;
                            hitColliders[i].gameObject.GetComponent<CellOptions>().savePosition = resultT;
                            break;
                        }
                    }
                    break;
                case (2):
                    hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(obj.transform.localScale.x, 0f, 0f), 0.5f, layerMask[0].value);
                    count = 0;
                    for (int i = 0; i < hitColliders.Length; i++)
                    {
                        if (hitColliders[i].GetComponent<CellOptions>() != null)
                        {
                            if (previousObject == hitColliders[i].gameObject)
                            {
                                continue;
                            }
                            count++;
                            previousObject = hitColliders[i].gameObject;

                            Vector3 resultT = obj.transform.position;

                            obj.GetComponent<CellOptions>().blockInput = false;
                            obj.GetComponent<BoxCollider>().enabled = true;
                            obj.transform.position = hitColliders[i].transform.position;
                            obj.GetComponent<CellOptions>().savePosition = hitColliders[i].transform.position;

                            hitColliders[i].gameObject.GetComponent<CellOptions>().blockInput = false;
                            hitColliders[i].gameObject.GetComponent<BoxCollider>().enabled = true;
                            hitColliders[i].gameObject.transform.position = resultT;
                            hitColliders[i].gameObject.GetComponent<CellOptions>().savePosition = resultT;
                            break;
                        }
                    }
                    break;
                case (3):
                    hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(-obj.transform.localScale.x, 0f, 0f), 0.5f, layerMask[0].value);
                    count = 0;
                    for (int i = 0; i < hitColliders.Length; i++)
                    {
                        if (hitColliders[i].GetComponent<CellOptions>() != null)
                        {
                            if (previousObject == hitColliders[i].gameObject)
                            {
                                continue;
                            }
                            count++;
                            previousObject = hitColliders[i].gameObject;

                            Vector3 resultT = obj.transform.position;

                            obj.GetComponent<CellOptions>().blockInput = false;
                            obj.GetComponent<BoxCollider>().enabled = true;
                            obj.transform.position = hitColliders[i].transform.position;
                            obj.GetComponent<CellOptions>().savePosition = hitColliders[i].transform.position;

                            hitColliders[i].gameObject.GetComponent<CellOptions>().blockInput = false;
                            hitColliders[i].gameObject.GetComponent<BoxCollider>().enabled = true;
                            hitColliders[i].gameObject.transform.position = resultT;
                            hitColliders[i].gameObject.GetComponent<CellOptions>().savePosition = resultT;
                            break;
                        }
                    }
                    break;
            }
            if (count > 0)
            {
                break;
            }
        }
        if (steps > 0 && training < 5)
        {
            BlackSwapFast(obj, steps, speed, ping, training, trainingActive);
        }
        else
        {
            StartCoroutine(PingStart(1f));
        }
    }

    /// <summary>
    /// Animated form of BlackSwapFast: one swap every ping seconds, with both cells moved by IEMove
    /// at speed, going on through a new coroutine. The same previousObject exclusion and training
    /// limit apply.
    /// </summary>
    IEnumerator IESwap(GameObject obj, int steps, float speed, float ping, int training = 0, bool trainingActive = false)
    {
        yield return new WaitForSeconds(ping);
        int count = 0;
        steps--;
        while (true)
        {
            int rand = 0;
            if(trainingActive)
            {
                rand = trainingSwaps[training];
                training++;
            }
            else
            {
                rand = Random.Range(0, 5);
            }
            Collider[] hitColliders;
            switch (rand)
            {
                case (0):
                    hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(0f, obj.transform.localScale.y, 0f), 0.5f, layerMask[0].value);
                    count = 0;
                    for (int i = 0; i < hitColliders.Length; i++)
                    {
                        if (hitColliders[i].GetComponent<CellOptions>() != null)
                        {
                            if (previousObject == hitColliders[i].gameObject)
                            {
                                continue;
                            }
                            count++;
                            previousObject = hitColliders[i].gameObject;
                            Vector3 resultT = obj.transform.position;
                            StartCoroutine(IEMove(obj, hitColliders[i].transform.position, speed));
                            StartCoroutine(IEMove(hitColliders[i].gameObject, resultT, speed));
                            break;
                        }
                    }
                    break;
                case (1):
                    hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(0f, -obj.transform.localScale.y, 0f), 0.5f, layerMask[0].value);
                    count = 0;
                    for (int i = 0; i < hitColliders.Length; i++)
                    {
                        if (hitColliders[i].GetComponent<CellOptions>() != null)
                        {
                            if (previousObject == hitColliders[i].gameObject)
                            {
                                continue;
                            }
                            count++;
                            previousObject = hitColliders[i].gameObject;
                            Vector3 resultT = obj.transform.position;
                            StartCoroutine(IEMove(obj, hitColliders[i].transform.position, speed));
                            StartCoroutine(IEMove(hitColliders[i].gameObject, resultT, speed));
                            break;
                        }
                    }
                    break;
                case (2):
                    hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(obj.transform.localScale.x, 0f, 0f), 0.5f, layerMask[0].value);
                    count = 0;
                    for (int i = 0; i < hitColliders.Length; i++)
                    {
                        if (hitColliders[i].GetComponent<CellOptions>() != null)
                        {
                            if (previousObject == hitColliders[i].gameObject)
                            {
                                continue;
                            }
                            count++;
                            previousObject = hitColliders[i].gameObject;
                            Vector3 resultT = obj.transform.position;
                            StartCoroutine(IEMove(obj, hitColliders[i].transform.position, speed));
                            StartCoroutine(IEMove(hitColliders[i].gameObject, resultT, speed));
                            break;
                        }
                    }
                    break;
                case (3):
                    hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(-obj.transform.localScale.x, 0f, 0f), 0.5f, layerMask[0].value);
                    count = 0;
                    for (int i = 0; i < hitColliders.Length; i++)
                    {
                        if (hitColliders[i].GetComponent<CellOptions>() != null)
                        {
                            if (previousObject == hitColliders[i].gameObject)
                            {
                                continue;
                            }
                            count++;
                            previousObject = hitColliders[i].gameObject;
                            Vector3 resultT = obj.transform.position;
                            StartCoroutine(IEMove(obj, hitColliders[i].transform.position, speed));
                            StartCoroutine(IEMove(hitColliders[i].gameObject, resultT, speed));
                            break;
                        }
                    }
                    break;
            }
            if (count > 0)
            {
                break;
            }
        }
        if (steps > 0 && training < 5)
        {
            StartCoroutine(IESwap(obj, steps, speed, ping, training, trainingActive));
        }
        else
        {
            StartCoroutine(PingStart(1f));
        }
    }

    /// <summary>
    /// Makes range swaps of obj with random neighbours at once, never with previousObject. A pass
    /// that made no swap is repeated by stepping i back.
    /// </summary>
    public void RandomSwap(GameObject obj, int range)
    {
        Collider[] hitColliders;
        int count = 0;
        for (int i = 0; i < range; i++)
        {
            switch (Random.Range(0, 5))
            {
                case (0):
                    hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(0f, obj.transform.localScale.y, 0f), 0.5f, layerMask[0].value);
                    count = 0;
                    for (int j = 0; j < hitColliders.Length; j++)
                    {
                        if (hitColliders[j].GetComponent<CellOptions>() != null)
                        {
                            if (previousObject == hitColliders[j].gameObject)
                            {
                                continue;
                            }
                            count++;
                            previousObject = hitColliders[j].gameObject;
                            FastSwap(obj, hitColliders[j].gameObject);
                            break;
                        }
                    }
                    break;
                case (1):
                    hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(0f, -obj.transform.localScale.y, 0f), 0.5f, layerMask[0].value);
                    count = 0;
                    for (int j = 0; j < hitColliders.Length; j++)
                    {
                        if (hitColliders[j].GetComponent<CellOptions>() != null)
                        {
                            if (previousObject == hitColliders[j].gameObject)
                            {
                                continue;
                            }
                            count++;
                            previousObject = hitColliders[j].gameObject;
                            FastSwap(obj, hitColliders[j].gameObject);
                            break;
                        }
                    }
                    break;
                case (2):
                    hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(obj.transform.localScale.x, 0f, 0f), 0.5f, layerMask[0].value);
                    count = 0;
                    for (int j = 0; j < hitColliders.Length; j++)
                    {
                        if (hitColliders[j].GetComponent<CellOptions>() != null)
                        {
                            if (previousObject == hitColliders[j].gameObject)
                            {
                                continue;
                            }
                            count++;
                            previousObject = hitColliders[j].gameObject;
                            FastSwap(obj, hitColliders[j].gameObject);
                            break;
                        }
                    }
                    break;
                case (3):
                    hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(-obj.transform.localScale.x, 0f, 0f), 0.5f, layerMask[0].value);
                    count = 0;
                    for (int j = 0; j < hitColliders.Length; j++)
                    {
                        if (hitColliders[j].GetComponent<CellOptions>() != null)
                        {
                            if (previousObject == hitColliders[j].gameObject)
                            {
                                continue;
                            }
                            count++;
                            previousObject = hitColliders[j].gameObject;
                            FastSwap(obj, hitColliders[j].gameObject);
                            break;
                        }
                    }
                    break;
            }
            if (count == 0)
            {
                i--;
            }
        }
    }

    /// <summary>
    /// After time seconds, records every cell's rotation, and outside puzzle modes its position, as
    /// its load state, then sets CG.StartGame, which opens input in Update. Only for non-classic,
    /// non-switch levels that need random piece rotation does it start tutorial story -1 when the
    /// tutorial is on.
    /// </summary>
    public IEnumerator PingStart(float time)
    {
        yield return new WaitForSeconds(time);
        for (int i = 0; i < CG.cellPack.Count; i++)
        {
            if (!bPuzzleMode && !bPuzzleModeAndRotation)
            {
                CG.cellPack[i].GetComponent<CellOptions>().loadPos = CG.cellPack[i].transform.position;
            }
            CG.cellPack[i].GetComponent<CellOptions>().loadRot = CG.cellPack[i].transform.localEulerAngles;
        }
        CG.StartGame = true;
        FindObjectOfType<CoreTips>().TapTimerStart();
        if(GameManagersScript.EnableTutorial && 
            ServerInteractionScript.CurrentLevel.Type != LevelType.CLASSIC &&
            ServerInteractionScript.CurrentLevel.Type != LevelType.CLASSIC_WITHOUT_ROTATE &&
            ServerInteractionScript.CurrentLevel.Type != LevelType.SWITCH &&
            CG.NeedRandomRotationPuzzle)
        {
            GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().PlayStory(-1);
        }
    }

    /// <summary>
    /// Removes a piece from the panel lists if it is there. With more than three pieces left,
    /// CG.Fall closes the gap at the scroll anchor height. Otherwise the panel is recentred, and a
    /// disabled CVM is enabled just for that call.
    /// </summary>
    private void RemoveFromPanel(GameObject puzzle)
    {
        if (!CG.CellPanelList.Contains(puzzle))
        {
            return;
        }
        CG.CellPanelList.Remove(puzzle);
        CG.CellPanelListBorder.Remove(puzzle);
        if (CG.CellPanelList.Count > 3)
        {
            CG.Fall(firstHit[4].y);

            CG.panelMoveON = true;
        }
        else
        {
            if (!CVM.enabled)
            {
                CVM.enabled = true;

                CVM.SetCentering();

                CVM.enabled = false;
            }
            else
            {
                CVM.SetCentering();
            }
        }
    }

    /// <summary>
    /// Resolves a drop. A carried piece released over the panel while it still belongs to the panel
    /// goes back. Otherwise it is clamped into the background, snapped to the grid when close,
    /// stacked in z, and counted as a move. A lone board piece pushed past the right edge is
    /// inserted into the panel instead. Then, for any carried piece, it handles tap-to-rotate,
    /// regroups friends, plays the sound and resets the gesture flags.
    /// </summary>
    private void PutPuzzle(GameObject puzzle, Vector3 position, Vector3 previousClick)
    {
        if (movingCell && new Vector3(position.x, position.y, 0f) != firstHit[5])
        {
            if(position.x > CG.CellPanel.transform.position.x - CG.CellPanel.transform.localScale.x / 2f && CG.CellPanelList.Contains(pTarget))
            {
                RemovePositionPTarget();
            }
            else
            {
                puzzle.transform.parent = null;

                puzzle.GetComponent<CellOptions>().blockRotation = false;
                
                Vector3 result = position;

                bool needAddToCellPanel = false;

                // Past the background's right edge, a lone piece that is not from the panel is
                // marked for the panel and moved to the panel's x.
                if (result.x > Background.transform.position.x  + Background.transform.localScale.x / 2f)
                {
                    result.x = Background.transform.position.x + Background.transform.localScale.x / 2f - limitRangeMaxX;

                    if(!CG.CellPanelList.Contains(pTarget) && pTarget.GetComponent<CellOptions>().friendCells.Count == 0)
                    {
                        result.x = CG.CellPanel.transform.position.x;
                        needAddToCellPanel = true;
                    }
                }
                if (result.x - pTarget.transform.lossyScale.x < Background.transform.position.x - Background.transform.localScale.x / 2f)
                {
                    result.x = Background.transform.position.x - Background.transform.localScale.x / 2f + limitRangeMinX;
                }
                if (result.y + pTarget.transform.lossyScale.y > Background.transform.position.y + Background.transform.localScale.y / 2f)
                {
                    result.y = Background.transform.position.y + Background.transform.localScale.y / 2f - limitRangeMaxY;
                }
                if (result.y - pTarget.transform.lossyScale.y < Background.transform.position.y - Background.transform.localScale.y / 2f)
                {
                    result.y = Background.transform.position.y - Background.transform.localScale.y / 2f + limitRangeMinY;
                }

                position = result;

                float delta = 1.2f;

                // Cells of an even-sized grid are centred half a cell off the origin, so the half
                // cell is removed before rounding and added back after. Example: cell 2, x 3.4:
                // even gives round(1.2) * 2 + 1 = 3, odd gives round(1.7) * 2 = 4.
                if (CG.sizeX % 2 == 0)
                {
                    resultPosition.x = Mathf.Round((position.x - CG.CellSizeX / 2f) / (CG.CellSizeX)) * (CG.CellSizeX) + (CG.CellSizeX / 2f);
                }
                else
                {
                    resultPosition.x = Mathf.Round((position.x) / (CG.CellSizeX)) * (CG.CellSizeX);
                }

                if (CG.sizeY % 2 == 0)
                {
                    resultPosition.y = Mathf.Round((position.y - CG.CellSizeY / 2f) / (CG.CellSizeY)) * (CG.CellSizeY) + (CG.CellSizeY / 2f);
                }
                else
                {
                    resultPosition.y = Mathf.Round(position.y / CG.CellSizeY) * CG.CellSizeY;
                }
                
                resultPosition.z = -0.1f;

                if (GameManagersScript.EnableTutorial)
                {
                    // In tutorial story 63, a drop more than 1.2 from the solved place sends the
                    // piece back. A closer drop is placed like a normal one.
                    if (TC.currentStory == 63)
                    {
                        if (Vector3.Distance(new Vector3(position.x, position.y, -0.1f), puzzle.GetComponent<CellOptions>().StatusOriginPosition) > delta)
                        {
                            if (movingCell)
                            {
                                RemovePositionPTarget();
                            }
                        }
                        else
                        {
                            // Within 1.2 of the grid point, the piece snaps to it at z -0.1.
                            // Otherwise it stays where it was dropped at z -0.11, and
                            // CheckColliderZ stacks it.
                            if (Vector3.Distance(new Vector3(position.x, position.y, -0.1f), resultPosition) < delta)
                            {
                                puzzle.transform.position = resultPosition;
                                CheckColliderZ(puzzle, resultPosition, "check");
                                puzzle.transform.localScale = new Vector3(2.7f, 2.7f, 0.1f);
                                if (needAddToCellPanel)
                                {
                                    puzzle.transform.parent = CG.CellPanel.transform;
                                }
                            }
                            else
                            {
                                puzzle.transform.position = new Vector3(position.x, position.y, -0.11f);
                                CheckColliderZ(puzzle, resultPosition);
                                puzzle.transform.localScale = new Vector3(2.7f, 2.7f, 0.1f);
                                if (needAddToCellPanel)
                                {
                                    puzzle.transform.parent = CG.CellPanel.transform;
                                }
                            }
                            if (!TC.firstUpPuzzleRotate && TC.currentStory == 62)
                            {
                                TC.firstUpPuzzleRotate = true;
                                TC.BloackMIC = true;
                            }
                        }
                    }
                    else
                    {
                        if (Vector3.Distance(new Vector3(position.x, position.y, -0.1f), resultPosition) < delta)
                        {
                            puzzle.transform.position = resultPosition;
                            CheckColliderZ(puzzle, resultPosition, "check");
                            puzzle.transform.localScale = new Vector3(2.7f, 2.7f, 0.1f);
                            if (needAddToCellPanel)
                            {
                                puzzle.transform.parent = CG.CellPanel.transform;
                            }
                        }
                        else
                        {
                            puzzle.transform.position = new Vector3(position.x, position.y, -0.11f);
                            CheckColliderZ(puzzle, resultPosition);
                            puzzle.transform.localScale = new Vector3(2.7f, 2.7f, 0.1f);
                            if (needAddToCellPanel)
                            {
                                puzzle.transform.parent = CG.CellPanel.transform;
                            }
                        }
                    }
                }
                else
                {
                    if (Vector3.Distance(new Vector3(position.x, position.y, -0.1f), resultPosition) < delta)
                    {
                        puzzle.transform.position = resultPosition;
                        CheckColliderZ(puzzle, resultPosition, "check");
                        puzzle.transform.localScale = new Vector3(2.7f, 2.7f, 0.1f);
                        if (needAddToCellPanel)
                        {
                            puzzle.transform.parent = CG.CellPanel.transform;
                        }
                    }
                    else
                    {
                        puzzle.transform.position = new Vector3(position.x, position.y, -0.11f);
                        CheckColliderZ(puzzle, resultPosition);
                        puzzle.transform.localScale = new Vector3(2.7f, 2.7f, 0.1f);
                        if (needAddToCellPanel)
                        {
                            puzzle.transform.parent = CG.CellPanel.transform;
                        }
                    }
                }
                // With the tutorial puzzle gate active, only an exact landing on the solved place
                // is accepted and ends the gate. Any other drop is sent back with no step counted.
                bool needAccept = true;
                if (GameManagersScript.EnableTutorial && TutorialPuzzleActive && !TutorialBlockPuzzle)
                {
                    Vector3 originPosition = puzzle.GetComponent<CellOptions>().StatusOriginPosition;
                    if (new Vector3(originPosition.x, originPosition.y, 0) == new Vector3(puzzle.transform.position.x, puzzle.transform.position.y, 0))
                    {
                        TutorialBlockPuzzle = true;
                        FindObjectOfType<TrainingController>().OFF(false);
                    }
                    else
                    {
                        RemovePositionPTarget();
                        needAccept = false;
                    }
                }
                if(needAccept)
                {
                    RemoveFromPanel(puzzle);
                    ChangeStep();
                }
                // Inserts the piece into the panel next to the nearest panel piece. It goes half a
                // spacing above or below that piece, depending on which side it was dropped.
                // Example: nearest piece at y 1, height 1, gap 0.2, dropped above: y 1.6.
                if (needAddToCellPanel)
                {
                    if (CG.CellPanelList.Count > 0)
                    {
                        float goalDistance = 30000f;
                        int goalID = -1;

                        puzzle.transform.localScale = puzzle.GetComponent<CellOptions>().loadScale;

                        for (int i = 0; i < CG.CellPanelList.Count; i++)
                        {
                            float distanceTemp = Vector2.Distance(CG.CellPanelList[i].transform.position, pTarget.transform.position);
                            if (distanceTemp < goalDistance)
                            {
                                goalDistance = distanceTemp;
                                goalID = i;
                            }
                        }

                        // The piece takes back the rotation it had when loaded into the panel.
                        pTarget.GetComponent<CellOptions>().SetRotation(pTarget.GetComponent<CellOptions>().loadRotationInt);

                        if (pTarget.transform.position.y > CG.CellPanelList[goalID].transform.position.y)
                        {
                            pTarget.transform.position = new Vector3(CG.CellPanelList[goalID].transform.position.x, CG.CellPanelList[goalID].transform.position.y + (CG.globalCellSizeY + CG.distancebetween) / 2f, CG.CellPanelList[goalID].transform.position.z);
                        }
                        else
                        {
                            pTarget.transform.position = new Vector3(CG.CellPanelList[goalID].transform.position.x, CG.CellPanelList[goalID].transform.position.y - (CG.globalCellSizeY + CG.distancebetween) / 2f, CG.CellPanelList[goalID].transform.position.z);
                        }

                        // With more than four pieces, CG.Fall makes room around the new piece.
                        // Otherwise the piece is added to the lists directly and the panel is
                        // recentred.
                        if (CG.CellPanelList.Count > 4)
                        {
                            CG.Fall(pTarget.transform.position.y, true, pTarget);
                            CG.panelMoveON = true;
                        }
                        else
                        {
                            CG.CellPanelList.Add(puzzle);
                            if (puzzle.GetComponent<CellOptions>().IsBorder)
                            {
                                CG.CellPanelListBorder.Add(puzzle);
                            }

                            if (!CVM.enabled)
                            {
                                CVM.enabled = true;

                                CVM.SetCentering();

                                CVM.enabled = false;
                            }
                            else
                            {
                                CVM.SetCentering();
                            }
                        }

                        // The view toggle returns once the panel holds both border and inner
                        // pieces, showing the image for the current mode.
                        if(!CVM.gameObject.activeSelf)
                        {
                            bool hasInnerPiece = false;
                            bool hasBorderPiece = false;
                            for (int i = 0; i < CG.CellPanelList.Count; i++)
                            {
                                if (CG.CellPanelList[i].GetComponent<CellOptions>().IsBorder == false)
                                {
                                    hasInnerPiece = true;
                                }
                                else if (CG.CellPanelList[i].GetComponent<CellOptions>().IsBorder == true)
                                {
                                    hasBorderPiece = true;
                                }
                            }
                            if (hasInnerPiece && hasBorderPiece)
                            {
                                CVM.gameObject.SetActive(true);
                                if (CVM.currentMode)
                                {
                                    CVM.Image1.gameObject.SetActive(true);
                                    CVM.Image2.gameObject.SetActive(false);
                                }
                                else
                                {
                                    CVM.Image1.gameObject.SetActive(false);
                                    CVM.Image2.gameObject.SetActive(true);
                                }
                            }
                        }
                    }
                    else
                    {
                        CG.CellPanelList.Add(puzzle);
                        if (puzzle.GetComponent<CellOptions>().IsBorder)
                        {
                            CG.CellPanelListBorder.Add(puzzle);
                        }

                        if (!CVM.enabled)
                        {
                            CVM.enabled = true;

                            CVM.SetCentering();

                            CVM.enabled = false;
                        }
                        else
                        {
                            CVM.SetCentering();
                        }
                    }
                }
            }
        }
        // The collider is turned back on here, after being off during the carry.
        puzzle.GetComponent<BoxCollider>().enabled = true;

        if (movingCell)
        {
            if (puzzle.GetComponent<CellOptions>() != null && !CG.CellPanelList.Contains(puzzle))
            {
                if (!blockChangeSortingOrder)
                {
                    puzzle.GetComponent<CellOptions>().SetSortingOrder(lastSortingOrder += 1);
                }

                // Tap to rotate in rotation mode: the press point and the last hold point are less
                // than a tenth of a cell apart, the piece has no friends, it never moved and it is
                // unsolved. step++ makes the rotation count even when ChangeStep refunds its own
                // increment because the piece is at lastPosition.
                if (bPuzzleModeAndRotation && !puzzle.GetComponent<CellOptions>().blockInput &&
                    Vector2.Distance(new Vector2(previousClick.x, previousClick.y), new Vector2(firstHit[5].x, firstHit[5].y)) < CG.globalCellSizeY / 10 &&
                    puzzle.GetComponent<CellOptions>().friendCells.Count == 0 && !currentCellMoved && !puzzle.GetComponent<CellOptions>().GetStatus())
                {
                    puzzle.GetComponent<CellOptions>().ChangeRotation();
                    step++;
                    ChangeStep();
                }
                ShadowControll(puzzle, false);
            }
            // Friends are found again at the new spot and unparented at their current world
            // positions, so the group splits back into single pieces before the friend lists are
            // synced and each friend is stacked in z.
            Background.GetComponent<LineController>().TransparencyMode(false);
            puzzle.GetComponent<CellOptions>().IdentifyFriends();
            for (int i = 0; i < puzzle.GetComponent<CellOptions>().friendCells.Count; i++)
            {
                if(!blockChangeSortingOrder)
                {
                    puzzle.GetComponent<CellOptions>().friendCells[i].GetComponent<CellOptions>().SetSortingOrder(lastSortingOrder);
                }
                Vector3 resultTemp = puzzle.GetComponent<CellOptions>().friendCells[i].transform.position;
                puzzle.GetComponent<CellOptions>().friendCells[i].transform.parent = null;
                puzzle.GetComponent<CellOptions>().friendCells[i].transform.position = resultTemp;
                puzzle.GetComponent<CellOptions>().friendCells[i].GetComponent<CellOptions>().IdentifyFriends();
            }
            puzzle.GetComponent<CellOptions>().SyncingFriends();
            for (int i = 0; i < puzzle.GetComponent<CellOptions>().friendCells.Count; i++)
            {
                CheckColliderZ(puzzle.GetComponent<CellOptions>().friendCells[i], puzzle.GetComponent<CellOptions>().friendCells[i].transform.position);
            }
        }
        if (soundUp)
        {
            if (puzzle.GetComponent<CellOptions>().GetStatus())
            {
                SoundManagerScript.CreateSound(SoundEffect.CellStatusTrue);
            }
            else
            {
                SoundManagerScript.CreateSound(SoundEffect.PuzzleClassicDown);
            }
            soundUp = false;
        }
        if (movingCell)
        {
            StartCoroutine(RemoveBlockCurrent(puzzle, 0.1f));
        }
        // When no border pieces are left in the panel, the view toggle switches mode and hides.
        if(CVM != null)
        {
            if (CG.CellPanelListBorder.Count == 0 && CVM.gameObject.activeSelf)
            {
                CVM.ChangeMode(true);
                CVM.gameObject.SetActive(false);
            }
        }
        CellOptions cO = puzzle.GetComponent<CellOptions>();
        if (cO != null)
        {
            cO.Bake();
        }
        // Gesture flags are reset so that the next press starts a fresh pick-up, and the win check
        // runs after every drop.
        isMove = false;
        movingCell = false;
        magnitMove = false;
        lineActive = false;
        firstChangeSize = false;
        CheckGameOwer();
    }

    /// <summary>
    /// Eases obj toward position every ping seconds, with each step proportional to the remaining
    /// distance, so it slows as it arrives. Under 0.1 away it snaps, and with needCheck it runs
    /// CheckColliderZ in check mode.
    /// </summary>
    IEnumerator puzzleMoveTo(GameObject obj, Vector3 position, bool needCheck, float speed = 2f, float ping = 0.1f)
    {
        yield return new WaitForSeconds(ping);
        obj.transform.position = Vector3.MoveTowards(obj.transform.position, position, speed * Vector3.Distance(obj.transform.position, position) * Time.deltaTime);
        if (Vector3.Distance(obj.transform.position, position) < 0.1f)
        {
            obj.transform.position = position;
            if (needCheck)
            {
                CheckColliderZ(obj, position, "check");
            }
        }
        else
        {
            StartCoroutine(puzzleMoveTo(obj, position, needCheck, speed, ping));
        }
    }
}
