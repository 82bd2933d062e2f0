using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// State of one puzzle cell (the CellSprite and ClassicCell prefabs): where it belongs in the solved
/// picture, how it is turned, the locks the input controller and the tutorial put on it, the
/// positions a restart returns it to, and, for the jigsaw kinds, the pieces joined to it.
/// </summary>
public class CellOptions : MonoBehaviour
{
    /// <summary>
    /// Cells turn in quarter turns.
    /// </summary>
    private const int QUARTER_TURN = 90;

    /// <summary>
    /// Degrees an animated random turn advances per frame.
    /// </summary>
    private const int ROTATION_STEP = 15;

    /// <summary>
    /// Largest x/y distance at which two positions count as the same grid spot. Snapped and moved
    /// cells land on computed grid centres, so only float drift has to be absorbed.
    /// </summary>
    private const float POSITION_TOLERANCE = 0.1f;

    // Column (x) and row (y) of the cell in the solved grid, counted from the bottom-left.
    public Vector2Int coords;

    // Solved place of the cell; the cell is in place when it lies here (x and y).
    public Vector3 StatusOriginPosition;

    // Place the cell goes back to when a move is undone (slot on the board or in the panel).
    public Vector3 savePosition;

    // Place where the current drag started.
    public Vector3 lastPosition;

    // Scale the cell was created with.
    public Vector3 originSize;

    // Position, scale, world scale and rotation a restart gives back.
    public Vector3 loadPos;
    public Vector3 loadScale;
    public Vector3 loadLossyScale;
    public Vector3 loadRot;

    // Rotation (degrees) the cell got from its random start turn; a piece put back into the panel
    // and a restart return to it.
    public int loadRotationInt;

    // Current rotation in degrees: 0, 90, 180 or 270. 0 is upright.
    public int rotation;

    // Board slot a piece belongs to when two pieces swap slots.
    public GameObject CellOrigin;

    // Input locks: any input, the cell held right now, switch/slide moves, and turning.
    public bool blockInput;
    public bool blockCurrentCell;
    public bool blockSwipe;
    public bool blockRotation;

    // Jigsaw piece with an edge of the picture.
    public bool IsBorder;

    // Set once an animated random turn has finished.
    public bool animationEnd;

    // Tutorial piece laid on its solved place in advance.
    public bool isHelpTutorPuzzle;

    // Set while the panel moves this piece up or down.
    public bool fall;

    // Index of the cell in the grid (row-major from the bottom row), its row and its column.
    public int cellMagnitIndex;
    public int cellMagnitIndexLine;
    public int cellMagnitIndexCol;

    // Original tint of the cell, for RestoreColor.
    public Color color;

    // Jigsaw pieces joined to this one; they are carried along when it is dragged.
    public List<GameObject> friendCells = new List<GameObject>();

    // The whole joined group this piece belongs to, itself included, as SyncingFriends collected it.
    public List<GameObject> syncingFriendsPack = new List<GameObject>();

    private CellGeneration generation;

    private void Awake()
    {
        Renderer cellRenderer = GetComponent<Renderer>();
        if (cellRenderer != null)
        {
            color = cellRenderer.material.color;
        }
    }

    /// <summary>
    /// Whether the cell is solved, by the rule of the level's kind: ROTATE only turns cells, so only
    /// the rotation counts; SWITCH, SLIDE and CLASSIC_WITHOUT_ROTATE only move them, so only the
    /// position counts; CLASSIC moves and turns them, so both count. Positions are compared in x and
    /// y only, because placed and stacked pieces change their z.
    /// </summary>
    public bool GetStatus()
    {
        bool inPlace = Vector2.Distance(transform.position, StatusOriginPosition) < POSITION_TOLERANCE;
        bool upright = rotation == 0;

        if (ServerInteractionScript.CurrentLevel == null)
        {
            return inPlace && upright;
        }

        switch (ServerInteractionScript.CurrentLevel.Type)
        {
            case LevelType.ROTATE:
                return upright;
            case LevelType.SWITCH:
            case LevelType.SLIDE:
            case LevelType.CLASSIC_WITHOUT_ROTATE:
                return inPlace;
            default:
                return inPlace && upright;
        }
    }

    /// <summary>
    /// Turns the cell to the given angle at once. The angle is kept in quarter turns within
    /// 0..270, so an angle read back from the transform a hair under its quarter (89.99 cast to
    /// 89) still gives 90.
    /// </summary>
    public void SetRotation(int angle)
    {
        int quarters = Mathf.RoundToInt(angle / (float)QUARTER_TURN);
        rotation = ((quarters * QUARTER_TURN) % 360 + 360) % 360;
        Vector3 euler = transform.localEulerAngles;
        transform.localEulerAngles = new Vector3(euler.x, euler.y, rotation);
    }

    /// <summary>
    /// Turns the cell by a quarter turn, unless turning is blocked for it.
    /// </summary>
    public void ChangeRotation()
    {
        if (blockRotation)
        {
            return;
        }
        SetRotation(rotation + QUARTER_TURN);
        // A tutorial story that points at this piece (ROTATE's "tap this piece", CLASSIC's "now turn
        // it" on the tutorial's puzzle target) ends once the piece is upright; the other kinds end
        // theirs from the input controller's moves.
        TrainingController training = FindObjectOfType<TrainingController>();
        if (GameManagersScript.EnableTutorial && rotation == 0 && training != null && training.isActive && !training.clickOFF
            && (GetComponent<TrainingMember>() != null || FindObjectOfType<CellGeneration>().TutorialPuzzleTarget == gameObject))
        {
            training.OFF(false);
        }
    }

    /// <summary>
    /// Gives the cell a random start turn at once and keeps it as the turn to return to.
    /// </summary>
    public void InstanceRandomRotation()
    {
        SetRotation(Random.Range(0, 4) * QUARTER_TURN);
        loadRotationInt = rotation;
        animationEnd = true;
    }

    /// <summary>
    /// Turns the cell to a random start turn over a few frames; animationEnd is set when it has
    /// arrived.
    /// </summary>
    public void RandomRotation()
    {
        animationEnd = false;
        StartCoroutine(IERandomRotation(Random.Range(0, 4) * QUARTER_TURN));
    }

    private IEnumerator IERandomRotation(int target)
    {
        int remaining = ((target - rotation) % 360 + 360) % 360;
        float angle = rotation;
        while (remaining > 0)
        {
            int turn = Mathf.Min(ROTATION_STEP, remaining);
            angle += turn;
            remaining -= turn;
            Vector3 euler = transform.localEulerAngles;
            transform.localEulerAngles = new Vector3(euler.x, euler.y, angle);
            yield return null;
        }
        SetRotation(target);
        loadRotationInt = rotation;
        animationEnd = true;
    }

    /// <summary>
    /// Draws the cell at the given sorting order: every sprite of it (for a jigsaw piece the picture
    /// and the edge outlines too), and its tab/slot masks act on exactly that order, so the masks
    /// of one piece never cut into another.
    /// </summary>
    public void SetSortingOrder(int order)
    {
        foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer>(true))
        {
            spriteRenderer.sortingOrder = order;
        }
        foreach (SpriteMask mask in GetComponentsInChildren<SpriteMask>(true))
        {
            mask.isCustomRangeActive = true;
            mask.frontSortingOrder = order;
            mask.backSortingOrder = order - 1;
        }
    }

    /// <summary>
    /// Tints the cell; color keeps the original.
    /// </summary>
    public void ChangeColor(Color newColor)
    {
        GetComponent<Renderer>().material.color = newColor;
    }

    /// <summary>
    /// Gives the cell its original tint back.
    /// </summary>
    public void RestoreColor()
    {
        GetComponent<Renderer>().material.color = color;
    }

    /// <summary>
    /// Adds to friendCells the grid neighbours (one column or one row away) that lie on the board
    /// exactly where they belong relative to this piece: turned the same way, and offset by their
    /// solved offset turned by that rotation. Joined pieces then move together. Friends already
    /// joined stay: a group is never split (only a restart clears it), and the input controller
    /// unparents every friend listed here after a drag. A piece in the panel joins nothing.
    /// </summary>
    public void IdentifyFriends()
    {
        CellGeneration cells = GetGeneration();
        if (cells == null || cells.CellPanelList.Contains(gameObject))
        {
            return;
        }

        Quaternion turn = Quaternion.Euler(0f, 0f, rotation);
        for (int i = 0; i < cells.cellPack.Count; i++)
        {
            GameObject other = cells.cellPack[i];
            if (other == null || other == gameObject || !other.activeSelf || cells.CellPanelList.Contains(other) || friendCells.Contains(other))
            {
                continue;
            }

            CellOptions otherOptions = other.GetComponent<CellOptions>();
            Vector2Int step = otherOptions.coords - coords;
            if (Mathf.Abs(step.x) + Mathf.Abs(step.y) != 1 || otherOptions.rotation != rotation)
            {
                continue;
            }

            Vector3 expected = turn * (otherOptions.StatusOriginPosition - StatusOriginPosition);
            Vector3 actual = other.transform.position - transform.position;
            if (Vector2.Distance(expected, actual) < POSITION_TOLERANCE)
            {
                friendCells.Add(other);
            }
        }
    }

    /// <summary>
    /// Gathers the whole group joined to this piece, through the friends of its friends, and gives
    /// every member the same group: syncingFriendsPack holds all of it, friendCells all but the
    /// member itself. Picking up any member then carries the whole group.
    /// </summary>
    public void SyncingFriends()
    {
        List<GameObject> pack = new List<GameObject> { gameObject };
        for (int i = 0; i < pack.Count; i++)
        {
            List<GameObject> friends = pack[i].GetComponent<CellOptions>().friendCells;
            for (int j = 0; j < friends.Count; j++)
            {
                if (friends[j] != null && !pack.Contains(friends[j]))
                {
                    pack.Add(friends[j]);
                }
            }
        }

        for (int i = 0; i < pack.Count; i++)
        {
            CellOptions member = pack[i].GetComponent<CellOptions>();
            member.syncingFriendsPack = new List<GameObject>(pack);
            member.friendCells = new List<GameObject>(pack);
            member.friendCells.Remove(pack[i]);
        }
    }

    /// <summary>
    /// Fixes a piece that has been put on its solved place, together with the pieces joined to it:
    /// each is set exactly onto its solved x and y and its input is locked. A piece that is not in
    /// place is left as it is.
    /// </summary>
    public void Bake()
    {
        if (!GetStatus())
        {
            return;
        }
        Fix();
        for (int i = 0; i < friendCells.Count; i++)
        {
            friendCells[i].GetComponent<CellOptions>().Fix();
        }
        DgLog.Log("[Cell] " + name + " baked at " + coords);
    }

    /// <summary>
    /// Releases what Bake fixed, for this piece and the pieces joined to it: input and the collider
    /// are on again.
    /// </summary>
    public void Unbake()
    {
        Release();
        for (int i = 0; i < friendCells.Count; i++)
        {
            friendCells[i].GetComponent<CellOptions>().Release();
        }
    }

    private void Fix()
    {
        transform.position = new Vector3(StatusOriginPosition.x, StatusOriginPosition.y, transform.position.z);
        blockInput = true;
    }

    private void Release()
    {
        blockInput = false;
        BoxCollider cellCollider = GetComponent<BoxCollider>();
        if (cellCollider != null)
        {
            cellCollider.enabled = true;
        }
    }

    private CellGeneration GetGeneration()
    {
        if (generation == null)
        {
            generation = FindObjectOfType<CellGeneration>();
        }
        return generation;
    }
}
