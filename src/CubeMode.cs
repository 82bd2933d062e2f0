/*
 * Builds a grid of picture tiles and finds which row or column a drag selects. Initialization, run
 * once from Start, lays out a 7 by 4 grid of 2.7-unit cells centred on this object, each showing
 * its slice of sourceTex under a border child. In Update, a press on a CellOptions collider stores
 * target and the press point. Once the drag goes far enough along one axis, DetermineDirection
 * calls FindFriends, which gathers the target's contiguous row or column into friends. isActive
 * allows only one selection per press, and releasing the button clears target, friends and
 * isActive.
 */
using System.Collections.Generic;
using UnityEngine;

public class CubeMode : MonoBehaviour
{
    [SerializeField] Texture2D sourceTex;
    Rect sourceRect;
    CellGeneration CG;
    MouseInputController MIC;

    GameObject cellPref;
    GameObject cellBorderPref;

    Vector2 cellSize;
    [SerializeField] Vector2 size;

    enum Direction { Horizontal, Vertical };

    [Space]
    [Header("Gameplay Variables")]
    [SerializeField] GameObject target;
    /// <summary>
    /// Only layerMask[0] is used, as the layer filter for the neighbour probes.
    /// </summary>
    [SerializeField] LayerMask[] layerMask;

    List<GameObject> cellPack = new List<GameObject>();
    /// <summary>
    /// Cells selected by the current drag, with target first; the list is cleared on release.
    /// </summary>
    [SerializeField] List<GameObject> friends = new List<GameObject>();
    RaycastHit hit;
    Vector3 lastPosition;

    [Space]
    [SerializeField] bool isActive = false;

    private void Awake()
    {
        CG = FindObjectOfType<CellGeneration>();
        MIC = FindObjectOfType<MouseInputController>();

        cellPref = Resources.Load("Prefabs/Gameplay/CellSprite") as GameObject;
        cellBorderPref = Resources.Load("Prefabs/Gameplay/CellBlackBorder") as GameObject;
    }

    private void Start()
    {
        Initialization(7, 4, 10);
    }

    void Initialization(int sX, int sY, int shift)
    {
        size.x = sX;
        size.y = sY;
        
        cellSize.x = 2.7f;
        cellSize.y = 2.7f;

        // lettPoint is the grid's lower-left corner, which keeps the grid centred on this
        // transform; for 7 by 4 cells of 2.7 it lies 9.45 to the left of and 5.4 below the centre.
        Vector3 lettPoint = new Vector3(transform.position.x - (cellSize.x * size.x) / 2, transform.position.y - (cellSize.y * size.y) / 2, 0);
        // Pixel size of one texture slice, floored; for example, a 700 by 400 texture gives 100 by
        // 100 pixels per cell.
        Vector2 scaledCell = new Vector2(Mathf.FloorToInt(sourceTex.width / size.x), Mathf.FloorToInt(sourceTex.height / size.y));

        int count = 0;

        for (int y = 0; y < size.y; y++)
        {
            for (int x = 0; x < size.x; x++)
            {
                GameObject cell = Instantiate(cellPref);
                cell.transform.localScale = new Vector3(cellSize.x, cellSize.y, 0.1f);
                // Each cell is placed at its centre, half a cell in from its corner, at z -0.1;
                // cell (0,0) sits at lettPoint plus (1.35, 1.35, -0.1).
                cell.transform.position = lettPoint + new Vector3(cell.transform.localScale.x * x + (cell.transform.localScale.x / 2), cell.transform.localScale.y * y + (cell.transform.localScale.y / 2), -0.1f);

                CellOptions cellOptions = cell.GetComponent<CellOptions>();
                cellOptions.StatusOriginPosition = cell.transform.position;

                cellPack.Add(cell);

                GameObject border = Instantiate(cellBorderPref);
                border.transform.localScale = new Vector3(cellSize.x, cellSize.y, 0.1f);
                border.transform.SetParent(cell.transform);
                border.transform.position = cell.transform.position;
                // The border is parented to the cell so it follows it, and it is sorted one level
                // higher so it draws on top.
                border.GetComponent<SpriteRenderer>().sortingOrder = cell.GetComponent<SpriteRenderer>().sortingOrder + 1;

                // Row y takes the y-th slice up from the texture's bottom edge, matching rows
                // placed upward from lettPoint, so the picture is not flipped; the slices are
                // offset by sourceRect's x and y.
                int posX = Mathf.FloorToInt(sourceRect.x + scaledCell.x * x);
                int posY = Mathf.FloorToInt(sourceRect.y + scaledCell.y * y);
                cell.GetComponent<SpriteRenderer>().sprite = Sprite.Create(sourceTex, new Rect(posX, posY, Mathf.FloorToInt(scaledCell.x), Mathf.FloorToInt(scaledCell.y)), Vector2.one / 2);

                cell.name = cell.name + " " + (count++);
            }
        }
    }

    void Update()
    {
        // A new target is taken only when none is held, and only if the ray hits an object with
        // CellOptions.
        if (Input.GetMouseButtonDown(0) && target == null)
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
            {
                if (hit.transform.gameObject.GetComponent<CellOptions>() != null)
                {
                    target = hit.transform.gameObject;
                    lastPosition = hit.point;
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            target = null;
            friends.Clear();
            isActive = false;
        }

        if (Input.GetMouseButton(0) && target != null && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit) && isActive == false)
        {
            Vector3 pos = lastPosition - hit.point;
            // pos points from the current hit back to the press point, so adding 180 to its angle
            // gives the drag direction in the range 0 to 360; for example, dragging straight right
            // gives atan2(0,-1) = 180, and adding 180 makes it 360.
            float rotationAngle = (Mathf.Atan2(pos.y, pos.x) * 180 / Mathf.PI) + 180;

            DetermineDirection(0.3f, rotationAngle);
        }
    }

    void DetermineDirection(float dis, float rotationAngle)
    {
        // A direction needs both a move of more than dis (0.3) along its axis and an angle in its
        // quarter; at shared borders such as 45, the earlier test wins. Left and right both select
        // the row, and up and down both select the column.
        if (hit.point.x > lastPosition.x + dis && (rotationAngle <= 45 && rotationAngle >= 0 || rotationAngle >= 315 && rotationAngle <= 360))// вправо
        {
            FindFriends(Direction.Horizontal);
        }
        else if (hit.point.x < lastPosition.x - dis && rotationAngle >= 135 && rotationAngle <= 225)// влевл
        {
            FindFriends(Direction.Horizontal);
        }
        else if (hit.point.y < lastPosition.y - dis && rotationAngle >= 225 && rotationAngle <= 315)// вниз
        {
            FindFriends(Direction.Vertical);
        }
        else if (hit.point.y > lastPosition.y + dis && rotationAngle >= 45 && rotationAngle <= 135)// вверх
        {
            FindFriends(Direction.Vertical);
        }
    }

    void FindFriends(Direction dir)
    {
        // The target is added before the search so the probes never pick it up again.
        friends.Add(target);
        FindRecursion(target, dir);

        isActive = true;
    }

    /// <summary>
    /// Walks the line depth-first: from each cell it probes one localScale step ahead in both
    /// directions, adds the first new CellOptions collider it finds and recurses into it. The
    /// friends.Contains check stops the walk from turning back, so it ends at the first gap.
    /// Horizontal probes use radius 0.5 and vertical ones 0.1.
    /// </summary>
    void FindRecursion(GameObject obj, Direction dir)
    {
        if (dir == Direction.Horizontal)
        {
            Collider[] hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(obj.transform.localScale.x, 0, 0), 0.5f, layerMask[0].value);
            for (int i = 0; i < hitColliders.Length; i++)
            {
                if (hitColliders[i].GetComponent<CellOptions>() != null && friends.Contains(hitColliders[i].gameObject) == false)
                {
                    friends.Add(hitColliders[i].gameObject);
                    FindRecursion(hitColliders[i].gameObject, dir);
                    break;
                }
            }

            hitColliders = Physics.OverlapSphere(obj.transform.position - new Vector3(obj.transform.localScale.x, 0, 0), 0.5f, layerMask[0].value);
            for (int i = 0; i < hitColliders.Length; i++)
            {
                if (hitColliders[i].GetComponent<CellOptions>() != null && friends.Contains(hitColliders[i].gameObject) == false)
                {
                    friends.Add(hitColliders[i].gameObject);
                    FindRecursion(hitColliders[i].gameObject, dir);
                    break;
                }
            }
        }
        else if (dir == Direction.Vertical)
        {
            Collider[] hitColliders = Physics.OverlapSphere(obj.transform.position + new Vector3(0, obj.transform.localScale.y, 0), 0.1f, layerMask[0].value);
            for (int i = 0; i < hitColliders.Length; i++)
            {
                if (hitColliders[i].GetComponent<CellOptions>() != null && friends.Contains(hitColliders[i].gameObject) == false)
                {
                    friends.Add(hitColliders[i].gameObject);
                    FindRecursion(hitColliders[i].gameObject, dir);
                    break;
                }
            }

            hitColliders = Physics.OverlapSphere(obj.transform.position - new Vector3(0, obj.transform.localScale.y, 0), 0.1f, layerMask[0].value);
            for (int i = 0; i < hitColliders.Length; i++)
            {
                if (hitColliders[i].GetComponent<CellOptions>() != null && friends.Contains(hitColliders[i].gameObject) == false)
                {
                    friends.Add(hitColliders[i].gameObject);
                    FindRecursion(hitColliders[i].gameObject, dir);
                    break;
                }
            }
        }
    }
}
