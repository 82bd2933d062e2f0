/*
 * Draws a travel path as two lines that meet at the current progress point: a solid part from the
 * start and a half-transparent part to the end. Init must run first to create both renderers.
 * DrawLine updates them when progress changes, and ClearLines destroys them.
 */
using UnityEngine;

public class PathLineDraw : MonoBehaviour
{
	Vector3 cityPointerOffcet;
	public Vector3 startPos, endPos;
	public GameObject LinePrefab;
	LineRenderer doneLineObject, undoneLineObject;

	// Use this for initialization
	void Start ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

	public void Init(Vector3 newStartPos, Vector3 newEndPos)
	{
		startPos = newStartPos + cityPointerOffcet;
		endPos = newEndPos + cityPointerOffcet;

		// Both lines are created without a parent and stay in the scene until ClearLines.
		doneLineObject = Instantiate(LinePrefab).GetComponent<LineRenderer>();
		undoneLineObject = Instantiate(LinePrefab).GetComponent<LineRenderer>();
        undoneLineObject.startColor = new Color(Color.white.r, Color.white.g, Color.white.b, 0.5f);
        undoneLineObject.endColor = new Color(Color.white.r, Color.white.g, Color.white.b, 0.5f);
    }

    public void ClearLines()
    {
        Destroy(doneLineObject.gameObject);
        Destroy(undoneLineObject.gameObject);
    }

    public void DrawLine (float procentComplete)
    {
        Vector3 currentPoint = TravelManagerScript.ProcentVector(startPos, endPos, procentComplete);
        // Position 0 of each line is always the end with the larger x, and when the x values are
        // equal the else branch is taken.
        if (startPos.x < currentPoint.x)
        {
            doneLineObject.SetPosition(1, startPos);
            doneLineObject.SetPosition(0, currentPoint);
        }
        else
        {
            doneLineObject.SetPosition(0, startPos);
            doneLineObject.SetPosition(1, currentPoint);
        }

        if (currentPoint.x < endPos.x)
        {
            undoneLineObject.SetPosition(1, currentPoint);
            undoneLineObject.SetPosition(0, endPos);
        }
        else
        {
            undoneLineObject.SetPosition(0, currentPoint);
            undoneLineObject.SetPosition(1, endPos);
        }
    }
}
