/*
 * Builds a grid of line objects over this object's world-space rectangle, one prefab instance per
 * grid line, and keeps them in a shared list. TransparencyMode then plays an animation on each
 * stored line, so it only affects lines that CreateLine has already made. Calling CreateLine again
 * adds another set to the same list.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineController : MonoBehaviour
{
    /// <summary>
    /// Every line instance made by CreateLine, which TransparencyMode later walks.
    /// </summary>
    private List<GameObject> linePack = new List<GameObject>();

    #region CreateLine
    /// <summary>
    /// Создать саму линию (рамку)
    /// </summary>
    public void CreateLine(int sizeX, int sizeY)
    {
        GameObject linePref = Resources.Load("Prefabs/Gameplay/LinePref") as GameObject;

        // Top-left corner: half the lossy width to the left of centre and half the height up.
        Vector3 startPos = transform.position + new Vector3(-(transform.lossyScale.x / 2),
                                                                      transform.lossyScale.y / 2, 0);

        float fullLengthX = transform.lossyScale.x;
        // For example, a width of 4 and sizeX of 8 gives 0.5 between columns. The row loop below
        // also uses this step.
        float serifStep = fullLengthX / sizeX;
        GameObject inst;
        Vector3 first;
        Vector3 second;
        float zPos = -0.3f;
        float lineWidth = 0.05f;
        // Any other complexity keeps the default 0.05 width.
        switch (ServerInteractionScript.CurrentLevel.Complexity)
        {
            case LevelComplexity.EASY:
                lineWidth = 0.05f;
                break;
            case LevelComplexity.MIDDLE:
                lineWidth = 0.06f;
                break;
            case LevelComplexity.HARD:
                lineWidth = 0.08f;
                break;
        }

        // Runs sizeX + 1 times so both outer edges are drawn; sizeX 3 gives vertical lines at 0,
        // 1, 2 and 3 steps.
        for (int i = 0; i < sizeX + 1; i++)
        {
            first = startPos + new Vector3(serifStep * i, 0, zPos);
            second = startPos + new Vector3(serifStep * i, -transform.lossyScale.y, zPos);

            inst = Instantiate(linePref);
            // Only the start width is set; the end width comes from the prefab.
            inst.GetComponent<LineRenderer>().startWidth = lineWidth;

            inst.GetComponent<LineRenderer>().SetPosition(0, first);
            inst.GetComponent<LineRenderer>().SetPosition(1, second);

            linePack.Add(inst);
        }

        for (int j = 0; j < sizeY + 1; j++)
        {
            first = startPos + new Vector3(0, -(serifStep * j), zPos);
            second = startPos + new Vector3(transform.lossyScale.x, -(serifStep * j), zPos);

            inst = Instantiate(linePref);
            inst.GetComponent<LineRenderer>().startWidth = lineWidth;

            inst.GetComponent<LineRenderer>().SetPosition(0, first);
            inst.GetComponent<LineRenderer>().SetPosition(1, second);

            linePack.Add(inst);
        }
    }
    #endregion

    #region TransparencyMode
    /// <summary>
    /// Прозрачность линии
    /// </summary>
    /// <param name="mode">True - с прозрачностью</param>
    public void TransparencyMode(bool mode)
    {
        if (mode)
        {
            foreach (var item in linePack)
            {
                // Each instance needs an Animator with this state name.
                item.GetComponent<Animator>().Play("TransparencyON");
            }
        }
        else if(!mode)
        {
            foreach (var item in linePack)
            {
                item.GetComponent<Animator>().Play("TransparencyOFF");
            }
        }
    }
    #endregion
}
