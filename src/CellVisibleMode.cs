/*
 * Toggles the side cell panel between showing only the panels listed in CG.CellPanelListBorder and
 * showing all panels, then restacks the visible ones vertically in shuffled order. ChangeMode
 * hides unlisted panels by deactivating them and moving them from CG.CellPanelList into
 * saveObjects. Toggling back returns and reactivates them. RefreshPositions fills positions and
 * needMove, which ChangeMode and SetCentering read in list order and then clear.
 * RefreshCellPanelListBorder rebuilds CG's border list from the copy taken in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CellVisibleMode : MonoBehaviour {
    private CellGeneration CG;
    private MouseInputController MIC;

    /// <summary>
    /// True while only panels from CG.CellPanelListBorder are shown.
    /// </summary>
    public bool currentMode;
    /// <summary>
    /// One flag per grid cell (sizeX*sizeY), indexed like CG.CellPanelList; true where
    /// RefreshPositions gave that entry a slot in positions.
    /// </summary>
    private bool[] needMove;

    [SerializeField] public GameObject Image1;
    [SerializeField] public GameObject Image2;

    /// <summary>
    /// Panels hidden by the border-only mode, kept so they can be put back into CG.CellPanelList;
    /// entries already present are not added twice.
    /// </summary>
    private List<GameObject> saveObjects = new List<GameObject>();
    private List<Vector3> positions = new List<Vector3>();

    /// <summary>
    /// Snapshot of CG.CellPanelListBorder taken in Start; a separate list, so clearing CG's list
    /// does not empty it.
    /// </summary>
    private List<GameObject> SaveBorderObjects = new List<GameObject>();

    private void Start() {
        CG = FindObjectOfType<CellGeneration>();
        MIC = FindObjectOfType<MouseInputController>();

        needMove = new bool [(CG.sizeX * CG.sizeY)];

        for (int i = 0; i < CG.CellPanelListBorder.Count; i++) {
            SaveBorderObjects.Add(CG.CellPanelListBorder[i]);
        }
        // ROTATE, SWITCH and SLIDE levels hide and disable this button, and ChangeMode then
        // returns at its Button check.
        switch (ServerInteractionScript.CurrentLevel.Type) {
            case LevelType.ROTATE:
                GetComponent<Image>().enabled = false;
                GetComponent<Button>().enabled = false;
                break;
            case LevelType.SWITCH:
                GetComponent<Image>().enabled = false;
                GetComponent<Button>().enabled = false;
                break;
            case LevelType.SLIDE:
                GetComponent<Image>().enabled = false;
                GetComponent<Button>().enabled = false;
                break;
        }
    }

    /// <summary>
    /// Also reactivates every entry of CG.cellPack before refilling the list.
    /// </summary>
    public void RefreshCellPanelListBorder() { //Восстановление списка CellPanelListBorder
        CG.CellPanelListBorder.Clear();
        for (int i = 0; i < CG.cellPack.Count; i++) {
            CG.cellPack[i].gameObject.SetActive(true);
        }
        for (int i = 0; i < SaveBorderObjects.Count; i++) {
            CG.CellPanelListBorder.Add(SaveBorderObjects[i]);
        }
    }

    public void ChangeMode(bool checkStartGame = true) {

        // Before the game starts the sound plays, even when the checkStartGame guard below then
        // returns.
        if (!CG.StartGame) {
            SoundManagerScript.CreateSound(SoundEffect.CellStatusTrue);
        }

        // Exceptions are caught and only logged, so steps that already ran stay applied.
        try {
            if (GameManagersScript.EnableTutorial) {
                if (GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().blockvisiblecellbutton) {
                    return;
                }
            }

            if (CG.fallCount != 0) {
                return;
            }

            // Passing checkStartGame = false lets a caller toggle before CG.StartGame is set.
            if (checkStartGame && !CG.StartGame) {
                return;
            }

            if (!GetComponent<Button>().enabled) {
                return;
            }

            if (MIC.bPuzzleMode || MIC.bPuzzleModeAndRotation) {

                // With an empty border list the call only proceeds to switch back to all panels;
                // if that mode is already on, there is nothing to do.
                if ((CG.CellPanelListBorder.Count == 0) && currentMode == false) { return; }

                if (CG.CellPanelListBorder.Count > 0) {
                    currentMode = !currentMode;
                }
                else {
                    currentMode = false;
                }

                MIC.slip = 0;

                if (currentMode) {

                    Image1.gameObject.SetActive(true);
                    Image2.gameObject.SetActive(false);

                    List<GameObject> deleteObjectsInList = new List<GameObject>();

                    // Removals are collected first because removing from CG.CellPanelList while
                    // indexing it would skip entries.
                    for (int i = 0; i < CG.CellPanelList.Count; i++) {
                        if (!CG.CellPanelListBorder.Contains(CG.CellPanelList[i])) {
                            if (!saveObjects.Contains(CG.CellPanelList[i])) {
                                saveObjects.Add(CG.CellPanelList[i]);
                            }
                            CG.CellPanelList[i].SetActive(false);

                            if (!deleteObjectsInList.Contains(CG.CellPanelList[i])) {
                                deleteObjectsInList.Add(CG.CellPanelList[i]);
                            }
                        }
                    }

                    for (int i = 0; i < deleteObjectsInList.Count; i++) {
                        CG.CellPanelList.Remove(deleteObjectsInList[i]);
                    }
                }
                else if (!currentMode) {

                    Image1.gameObject.SetActive(false);
                    Image2.gameObject.SetActive(true);

                    // Returned panels are appended at the end, so after a round trip the list
                    // order differs from before.
                    for (int i = 0; i < saveObjects.Count; i++) {
                        if (!CG.CellPanelList.Contains(saveObjects[i])) {
                            CG.CellPanelList.Add(saveObjects[i]);
                        }
                    }
                    saveObjects.Clear();

                    for (int i = 0; i < CG.CellPanelList.Count; i++) {
                        CG.CellPanelList[i].SetActive(true);
                    }
                }

                // Panels are detached before being placed and re-parented to CG.CellPanel below;
                // hidden panels in saveObjects are detached but not re-parented.
                for (int i = 0; i < CG.CellPanelList.Count; i++) {
                    CG.CellPanelList[i].transform.SetParent(null);
                }
                for (int i = 0; i < saveObjects.Count; i++) {
                    saveObjects[i].transform.SetParent(null);
                }

                RefreshPositions();

                int pIndex = 0;
                // i walks the list while pIndex walks positions, advancing only for entries
                // flagged in needMove, so inactive entries keep their place.
                for (int i = 0; i < CG.CellPanelList.Count; i++) {
                    if (!needMove[i]) { continue; }
                    CG.CellPanelList[i].transform.position = positions[pIndex];
                    CG.CellPanelList[i].GetComponent<CellOptions>().lastPosition = positions[pIndex];
                    pIndex++;
                }

                for (int i = 0; i < CG.CellPanelList.Count; i++) {
                    CG.CellPanelList[i].transform.SetParent(CG.CellPanel.transform);
                }
                positions.Clear();

                // Children are parented first, so moving the panel to y 0 carries the whole stack
                // with it.
                CG.CellPanel.transform.position = new Vector3(CG.CellPanel.transform.position.x, 0, CG.CellPanel.transform.position.z);
            }
        }

        catch {
            Debug.Log("ERROR!");
        }

    }

    /// <summary>
    /// Appends one slot per active panel, top to bottom at the panel's x, and flags in needMove
    /// which entries got one. Callers must clear positions after use.
    /// </summary>
    private void RefreshPositions() {
        int index = 0;
        for (int i = 0; i < CG.CellPanelList.Count; i++) {
            if (CG.CellPanelList[i].activeSelf == false) {
                needMove[i] = false;
                continue;
            }
            // With s = globalCellSizeY + distancebetween and N = CellPanelList.Count, slot k has y
            // = panelY + s*(N/2 - k - 1/2); e.g. N = 3, s = 2 gives panelY+2, panelY, panelY-2,
            // centred on the panel when all N are active.
            positions.Add(new Vector3(CG.CellPanel.transform.position.x,
                CG.CellPanel.transform.position.y + (CG.CellPanelList.Count * (CG.globalCellSizeY + CG.distancebetween) / 2) - (CG.globalCellSizeY + CG.distancebetween) * (index + 1) + CG.globalCellSizeY / 2 + CG.distancebetween / 2,
                CG.CellPanel.transform.position.z - CG.distancebetween / 2));
            index++;
            needMove[i] = true;
        }

        // Swaps each slot with a random one (the int upper bound of Random.Range is exclusive), so
        // panels land in a random vertical order.
        for (int i = 0; i < positions.Count; i++) {
            int random = Random.Range(0, positions.Count);
            Vector3 tmp = positions[random];
            positions[random] = positions[i];
            positions[i] = tmp;
        }
    }

    /// <summary>
    /// Runs the shuffled vertical layout on the current list and parents the panels to
    /// CG.CellPanel, without ChangeMode's guards or toggle.
    /// </summary>
    public void SetCentering() {
        RefreshPositions();
        int pIndex = 0;
        for (int i = 0; i < CG.CellPanelList.Count; i++) {
            if (!needMove[i]) { continue; }
            CG.CellPanelList[i].transform.position = positions[pIndex];
            CG.CellPanelList[i].GetComponent<CellOptions>().lastPosition = positions[pIndex];
            pIndex++;
        }

        for (int i = 0; i < CG.CellPanelList.Count; i++) {
            CG.CellPanelList[i].transform.SetParent(CG.CellPanel.transform);
        }
        positions.Clear();

        CG.CellPanel.transform.position = new Vector3(CG.CellPanel.transform.position.x, 0, CG.CellPanel.transform.position.z);
    }
}
